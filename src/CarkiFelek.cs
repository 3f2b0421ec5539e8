/*
 * Runs a prize wheel: CarkManualAnimation turns a drag's spin into extra turns and a direction,
 * and CarkAnimation picks a weighted segment, eases the wheel onto it and shows and pays the
 * matching popup. The wheel is kinematic from the spin until Close, and carkPlaying blocks a
 * second spin meanwhile. Segment 1 unlocks a car, segment 2 pays only through PlayAfterVideo, and
 * the rest pay tickets or coins from prizes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CarkiFelek : MonoBehaviour {

    public UIController uiController;
    public GameObject cark;
    public UITexture popup;
    public Color[] popupColors;

    public bool carkPlaying = false;
    public bool carkOpen = false;
    int target;

    /// <summary>
    /// Two candidate stop angles per segment, indexed by segment; one of each pair is picked at
    /// random.
    /// </summary>
    List<int[]> carkAngles = new List<int[]>
    { 
        new int[]{ 8, -27 },
        new int[]{ -36, -56 }, 
        new int[]{ -65, -117}, 
        new int[]{ -127, -161 },
        new int[]{ -172, 154 }, 
        new int[]{ 144, 125 }, 
        new int[]{ 115, 65 }, 
        new int[]{ 54, 18 } 
    };

    /// <summary>
    /// Amount paid per segment: tickets for segment 0, coins for the others that pay.
    /// </summary>
    int[] prizes = new int[] { 2, 0, 300, 250, 150, 1000, 100, 200 };

    /// <summary>
    /// Gift order: the first still-locked car is given.
    /// </summary>
    string[] gift_cars = new string[] { "sedan", "station", "orange", "ute", "mail" };

    void Start () 
    {
	
	}
	
	float relativeRotation;
	bool reverse;
    public void CarkManualAnimation(float torque)
    {
        if (torque > 0)
        {
			// Each full 3 of torque adds one turn, capped at three: 7.5 gives 720 degrees, 12
			// gives 1080; torque of 0 or less spins backward.
			relativeRotation = 360 * (int)Mathf.Abs(torque / 3.0f);
			relativeRotation = Mathf.Min(relativeRotation, 360 * 3);
			
			reverse = false;
			StartCoroutine(CarkAnimation());
        }
        else
        {
			relativeRotation = 360 * (int)Mathf.Abs(torque / 3.0f);
			relativeRotation = Mathf.Min(relativeRotation, 360 * 3);
			
			reverse = true;
			StartCoroutine(CarkAnimation());
        }
    }

    public IEnumerator CarkAnimation(bool fromButton=false)
    {
        if (!carkPlaying)
        {
            if (carkOpen)
            {
                // Hides the previous result, still held in target.
                popup.transform.Find(target.ToString()).gameObject.SetActive(false);
                popup.gameObject.GetComponent<TweenScale>().PlayReverse();
                carkOpen = false;

                yield return new WaitForSeconds(0.5f);
            }

            carkPlaying = true;
            target = CalculateCarkTarget();
            // Re-rolls while the pick is 2 and no default interstitial is available.
            while (target == 2 && !HZInterstitialAd.isAvailable("default"))
            {
                target = CalculateCarkTarget();
            }

            int targetValue = carkAngles[target][UnityEngine.Random.Range(0, 2)];
			if (reverse)
			{
				targetValue = 360 - targetValue;
			}
			
            float t = 0;
            float currentRotation = cark.transform.localRotation.eulerAngles.z;
            // Forward, adding 360 − start lands on targetValue: from 90 with 720 and 100 it turns
            // 1090 to 1180, which is 100; backward with 260 it turns −1070 to −980, also 100.
            float targetRotation = relativeRotation + targetValue + (fromButton ? 720 : 0);
            if (reverse)
            {
                // Turning back by the start angle as well brings the wheel to the segment's angle.
                targetRotation += currentRotation;
				targetRotation *= -1;
            }
            else
            {
                targetRotation += (360 - currentRotation);
            }

            cark.rigidbody.isKinematic = true;

            SoundManager.PlaySound("cark_button", 1.0f);
            SoundManager.PlaySound("cark", 1.0f);

            // Six seconds of an eight-second quintic curve cover about 99.9% of targetRotation;
            // pitch falls by 0.2 per second.
            while (t <= 6)
            {
                SoundManager.SetPitch("cark", 1 - (t / 5));
                float rotation = Ease(t, currentRotation, targetRotation, 8);
                t += Time.smoothDeltaTime;
                cark.transform.localRotation = Quaternion.Euler(0, 0, rotation);
                yield return new WaitForEndOfFrame();
            }


            // CalculateCarkTarget returns 1 only while a gift car is locked, so i stops before 5.
            if (target == 1)
            {
                int i = 0;
                while (i < 5 && !CarManager.IsCarLocked(gift_cars[i]))
                {
                    i++;
                }

                CarManager.selectedCarInMenu = gift_cars[i];
                CarManager.UnlockCar(gift_cars[i]);

                popup.transform.Find(target.ToString() + "/" + gift_cars[i]).gameObject.SetActive(true);
            }

            popup.color = popupColors[target];
            popup.transform.Find(target.ToString()).gameObject.SetActive(true);

            popup.gameObject.GetComponent<TweenScale>().PlayForward();
            carkOpen = true;

            yield return new WaitForSeconds(0.75f);

            if (target == 0)
            {
                SoundManager.PlaySound("win2", 1.0f);
                uiController.IncreaseTicketAnimation(prizes[target]);
            }
            else if (target == 1)
            {
                SoundManager.PlaySound("win3", 1.0f);
            }
            else if (target == 2)
            {
            }
            else
            {
                SoundManager.PlaySound("win2", 1.0f);
                uiController.IncreaseCoinAnimation(prizes[target]);
            }

            yield return new WaitForSeconds(2.0f);

            // Car and video results stay open; other popups close after the pay-out.
            if (target != 1 && target != 2)
            {
                Close();
            }

            carkPlaying = false;
        }
    }

    /// <summary>
    /// Pays the segment 2 reward and hides its popup 2 seconds later.
    /// </summary>
    public void PlayAfterVideo()
    {
        popup.transform.Find("2/CoinParticle").particleSystem.Play();
        SoundManager.PlaySound("win2", 1.0f);
        uiController.IncreaseCoinAnimation(prizes[target]);

        StartCoroutine(HideAfterVideo());
    }

    IEnumerator HideAfterVideo()
    {
        yield return new WaitForSeconds(2.0f);
        popup.transform.Find("2").gameObject.SetActive(false);
        popup.gameObject.GetComponent<TweenScale>().PlayReverse();
        carkOpen = false;
    }

    int CalculateCarkTarget()
    {
        // Segments 0, 1, 3, 4, 5, 6 and 7 take 20, 5, 12, 13, 5, 30 and 15 of the 100 rolls;
        // TotalGameCount 4 always gives 5 and 9 gives 0.
        int roll = UnityEngine.Random.Range(0, 100);

        if (UIController.TotalGameCount == 4)
        {
            roll = 50;
        }
        else if (UIController.TotalGameCount == 9)
        {
            roll = 10;
        }


        if (roll >= 0 && roll < 20)
        {
            return 0;
        }
        else if (roll >= 20 && roll < 25)
        {
            int i = 0;
            while (i < 5 && !CarManager.IsCarLocked(gift_cars[i]))
            {
                i++;
            }

            // With every gift car owned, the gift slot falls back to segment 3.
            if (i == 5)
            {
                return 3;
            }

            return 1;
        }
        else if (roll >= 25 && roll < 37)
        {
            return 3;
        }
        else if (roll >= 37 && roll < 50)
        {
            return 4;
        }
        else if (roll >= 50 && roll < 55)
        {
            return 5;
        }
        else if (roll >= 55 && roll < 85)
        {
            return 6;
        }
        else
        {
            return 7;
        }
    }

    public void Close()
    {
        cark.rigidbody.isKinematic = false;
        popup.transform.Find(target.ToString()).gameObject.SetActive(false);
        if (target == 1)
        {
            popup.transform.Find(target.ToString() + "/" + CarManager.CurrentCar).gameObject.SetActive(false);
        }
        popup.gameObject.GetComponent<TweenScale>().PlayReverse();
        carkOpen = false;
    }


    /// <summary>
    /// Quintic ease-out from b to b + c over d, unclamped past d.
    /// </summary>
    public static float Ease(float t, float b, float c, float d)
    {
        float s = c;

        t = t/d - 1;
        return s*(t*t*t*t*t + 1) + b;
    }
}
