// Stand-in for the in-app store: no store is reachable here, so it is never ready and has no prices.
using System.Collections.Generic;

public static class IAPManager
{
    public static bool IAPReady = false;
    public static Dictionary<string, string> prices = new Dictionary<string, string>();
}
