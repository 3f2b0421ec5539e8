// Stand-in for the ad network's interstitial ads: no ad is ever available here.
public static class HZInterstitialAd
{
    public static bool isAvailable(string tag)
    {
        return false;
    }
}
