/*
 * Drives the player's car in an endless three-lane runner: it moves the car forward each frame,
 * turns distance into score, reads keys and taps to switch lanes, and handles pickups and crashes
 * from trigger hits. GameStart or GameRestart must run before play, since they set startZ, reset
 * score and timers, cap TrafficManager.Difficulty and start the ten-second IncreaseDiff chain.
 * Lane moves run as the SmoothChange and LaneChangeRotation coroutines, restarted by name so a new
 * press cancels the old one. die ends a run, updates UIController's totals and records, and stops
 * every coroutine and pending IncreaseDiff call.
 */
using UnityEngine;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class CarScript : MonoBehaviour {

    /// <summary>
    /// Local x of each lane, indexed by currentLane; ChangeLane keeps the index in 0 to 2, so at
    /// least three entries are needed.
    /// </summary>
    public float[] lanes;
	/// <summary>
	/// z of the car when the run began; Update's score is the distance from here divided by 20.
	/// </summary>
	private ObscuredFloat startZ;
    public float laneChangeTime;
    public float startSpeed;
    public float verticalMinSpeed;
    public float verticalMaxSpeed;
    /// <summary>
    /// Seconds over which Linear ramps the speed from verticalMinSpeed up to verticalMinSpeed +
    /// verticalMaxSpeed.
    /// </summary>
    public float speedMaximizeTime;
    public float currentSpeed;
    public float rotationAngle;
    public GameObject carContainer;
    public GameObject carMesh;
    public bool isDead;
    public GameObject whiteScreen;
    public FollowCar cam;
    public float shake1;
    public float shake2;
    public GameObject shield;
    public ObscuredInt score;
    /// <summary>
    /// Time fed to the speed ramp; it stops growing during a power-up, so the ramp resumes where it
    /// paused.
    /// </summary>
    public float speedTime;
    /// <summary>
    /// Seconds of play in this run; die lowers the difficulty when a crash comes before 10.
    /// </summary>
    public float gameTime;
    bool powerUp;
    public float powerUpSpeed;
    public float powerupTime;
    public bool isGameStarted;
    public UIController uiController;
    public GameObject HighScorePosition;
    public GameObject AverageScorePosition;
    public GameObject DailyRecordPosition;
    public TrafficManager trafficManager;

    /// <summary>
    /// Starts in the middle lane; SmoothChange sets it as soon as a move begins, not when it ends.
    /// </summary>
    int currentLane = 1;

    bool laneChanging;

    /// <summary>
    /// Cleared by MoveScorePointers and set the first time the score beats the high score, so the
    /// celebration plays once per run.
    /// </summary>
    public static bool highscorePassed = false;

    /// <summary>
    /// Stays true for 0.5 seconds after powerUp ends; the first crash in that window is absorbed
    /// and clears it.
    /// </summary>
    bool postPowerUp;

    float powerUpDeltaTime;

    void Awake()
    {
        currentSpeed = verticalMinSpeed;
    }

	void Start ()
	{
	}

    public int GetCurrentLane()
    {
        return currentLane;
    }

    public void PreGameState()
    {
        isDead = false;
        isGameStarted = false;
        // Returns to the middle lane in one animated step: from lane 0 by +1, from lane 2 by −1.
        if (currentLane != 1)
        {
            ChangeLane(currentLane == 0 ? 1 : -1);
        }

        if (carMesh.animation != null)
        {
            carMesh.animation.Play("caranimation");
        }
    }

    public void GameStart()
    {
        speedTime = 0;
        gameTime = 0;
        score = 0;
        UIController.ChangeScore(score);
        // Set before MoveScorePointers, which places the markers relative to the same z.
        startZ = transform.position.z;

        // Integer Random.Range excludes the upper bound, so this picks 0 to 5 and resets
        // difficulty with a chance of 1 in 6; otherwise it is capped at 2, and any lower value is
        // kept.
        bool resetDifficulty = UnityEngine.Random.Range(0, 6) == 5;
        TrafficManager.Difficulty = Mathf.Min(resetDifficulty ? 0 : 2, TrafficManager.Difficulty);


        TrafficManager.TrafficCount = 0;

        TrafficManager.nextPowerupCycle = 0;

        // IncreaseDiff schedules itself again every 10 seconds until die cancels it.
        Invoke("IncreaseDiff", 10.0f);

        MoveScorePointers();

        RoadManager.ChangeTheme(false, 0);

        SoundManager.PlaySound("engine", 1.0f);
        SoundManager.PlaySound("ambiance", 0.35f);
    }

    public void GameRestart()
    {
        if (carMesh.animation != null)
        {
            carMesh.animation.Play("caranimation");
        }

        speedTime = 0;
        gameTime = 0;
        score = 0;
        UIController.ChangeScore(score);
        startZ = transform.position.z;
        isDead = false;

        bool resetDifficulty = UnityEngine.Random.Range(0, 6) == 5;
        TrafficManager.Difficulty = Mathf.Min(resetDifficulty ? 0 : 2, TrafficManager.Difficulty);

        

        TrafficManager.TrafficCount = 0;

        TrafficManager.nextPowerupCycle = 0;

        Invoke("IncreaseDiff", 10.0f);

        // Snaps the car body onto its lane's x, since die's StopAllCoroutines can halt
        // SmoothChange partway.
        carContainer.transform.localPosition = new Vector3(lanes[currentLane], carContainer.transform.localPosition.y, carContainer.transform.localPosition.z);

        MoveScorePointers();

        RoadManager.ChangeTheme(true, 0);

        SoundManager.PlaySound("engine", 1.0f);
        SoundManager.PlaySound("ambiance", 0.35f);
    }

    /// <summary>
    /// Puts each record marker where the score first exceeds that record: with a high score of 5 it
    /// sits (5 + 1) × 20 = 120 units ahead, where the score turns 6. A marker moves only if its
    /// record is non-zero and differs from the ones already placed.
    /// </summary>
    void MoveScorePointers()
    {
        highscorePassed = false;
        if (UIController.HighScore > 0)
        {
            HighScorePosition.transform.position = new Vector3(0, 0.1f, transform.position.z + (UIController.HighScore + 1) * 20);
        }


        if (UIController.HighScore != UIController.DailyRecord && UIController.DailyRecord != 0)
        {
            DailyRecordPosition.transform.position = new Vector3(0, 0.1f, transform.position.z + (UIController.DailyRecord + 1) * 20);
        }




        if (UIController.HighScore != UIController.AverageScore && UIController.DailyRecord != UIController.AverageScore && UIController.AverageScore != 0)
        {
            AverageScorePosition.transform.position = new Vector3(0, 0.1f, transform.position.z + (UIController.AverageScore + 1) * 20);
        }
    }

    void IncreaseDiff()
    {
        if (isDead)
            return;

        TrafficManager.Difficulty++;
        Invoke("IncreaseDiff", 10.0f);
    }

	void Update ()
	{
        // Before the run starts the car cruises at startSpeed with no scoring or input.
        if (!isGameStarted && !isDead)
        {
            transform.Translate(Vector3.forward * startSpeed * Time.smoothDeltaTime);
            return;
        }

        if (isDead)
            return;

        gameTime += Time.smoothDeltaTime;

		// The cast truncates, so 39 units travelled still scores 1.
		score = (int)((transform.position.z - startZ) / 20.0f);
        if (!highscorePassed && score > UIController.HighScore)
        {
            highscorePassed = true;
            SoundManager.PlaySound("explosion", 1.0f);

            foreach (ParticleSystem item in HighScorePosition.gameObject.GetComponentsInChildren<ParticleSystem>())
            {
                item.Play();
            }
        }
        UIController.ChangeScore(score);

        if (!powerUp)
        {
            speedTime += Time.smoothDeltaTime;
            // With min 10, max 30 and a 60 second ramp, speed is 25 at 30 seconds and stays 40
            // from 60 seconds on.
            currentSpeed = Linear(speedTime, verticalMinSpeed, verticalMaxSpeed, speedMaximizeTime);
            // Pitch runs from 0.25 at the start speed to 1.25 at the top of the ramp.
            SoundManager.SetPitch("engine", 0.25f + (currentSpeed - verticalMinSpeed) / verticalMaxSpeed);
        }
        else
        {
            powerUpDeltaTime += Time.smoothDeltaTime;
            // The Linear term is the speed held when the power-up began; EaseCircIn keeps the
            // subtraction near 0 at first and brings it to that full amount at powerupTime, when
            // the coroutine ends the power-up.
            currentSpeed = powerUpSpeed - EaseCircIn(powerUpDeltaTime, 0, Linear(speedTime, verticalMinSpeed, verticalMaxSpeed, speedMaximizeTime), powerupTime);
        }

		transform.Translate(Vector3.forward * currentSpeed * Time.smoothDeltaTime);
		// The else-if lets keys move at most one lane per frame.
		if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            ChangeLane(1);
		}
		else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            ChangeLane(-1);
		}

        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    // Each new touch picks a side by screen half; a touch exactly on the centre
                    // line is ignored.
                    if (Input.GetTouch(i).position.x > Screen.width/2)
                    {
                        ChangeLane(1);
                    }
                    else if (Input.GetTouch(i).position.x < Screen.width/2)
                    {
                        ChangeLane(-1);
                    }
                }
            }
        }
	}

	IEnumerator Blink()
	{
		whiteScreen.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		whiteScreen.SetActive(false);
	}


	/// <summary>
	/// Pickups are told apart by the other object's name; any other trigger goes to die.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
        if (col.gameObject.name == "powerUp")
        {
            col.gameObject.GetComponent<PowerUpScript>().PowerUpTriggered();
            // Stopping first restarts the timer, so a second pickup gives a full powerupTime.
            StopCoroutine("powerUpTaken");
            StartCoroutine("powerUpTaken");
            return;
        }
        else if (col.gameObject.name == "COIN")
        {
            CoinTrigger(col);
            return;
        }

		die(col);
	}

    /// <summary>
    /// Credits one coin, or two while CarManager.isX2coinEnabled is set, to both the run total and
    /// the balance.
    /// </summary>
    void CoinTrigger(Collider col)
    {
        if (CarManager.isX2coinEnabled)
        {
            UIController.TotalCoinCollected += 2;
            UIController.Coin += 2;
        }
        else
        {
            UIController.TotalCoinCollected ++;
            UIController.Coin ++;
        }

        col.gameObject.GetComponent<CoinScript>().CoinTriggered();

        SoundManager.PlaySound("coin", 1.0f);
    }

    /// <summary>
    /// powerUp lasts powerupTime seconds while the shield fades from 0.4 alpha to 0, then
    /// postPowerUp adds 0.5 seconds of grace.
    /// </summary>
    IEnumerator powerUpTaken()
    {
        SoundManager.PowerUpSound();
        powerUp = true;
        postPowerUp = true;
        shield.SetActive(true);
        shield.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
        TweenAlpha.Begin(shield, powerupTime, 0.0f).method = UITweener.Method.EaseIn;

        powerUpDeltaTime = 0;
        yield return new WaitForSeconds(powerupTime);
        powerUp = false;
        shield.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        postPowerUp = false;
    }


	/// <summary>
	/// Power-up and grace hits knock the traffic car aside, drop a coin at its spot, credit it at
	/// once and return without ending the run.
	/// </summary>
	void die(Collider col)
	{
        if (powerUp)
        {
            int side = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
            TweenPosition.Begin(col.gameObject, 0.5f, transform.position + Vector3.up * 10.0f + Vector3.right * 10.0f * side);
            TweenRotation.Begin(col.gameObject, 0.5f, Quaternion.Euler(0, 180, 180));
            col.gameObject.GetComponent<TrafficCar>().isDead = true;
            GameObject coin = trafficManager.SpawnCoin();
            coin.transform.position = col.transform.position;
            CoinTrigger(coin.collider);

            // Range(1, 4) gives 1 to 3, picking one of three hit sounds.
            SoundManager.PlaySound("hit" + UnityEngine.Random.Range(1, 4).ToString(), 1.0f);

            return;
        }

        if (postPowerUp)
        {
            int side = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
            TweenPosition.Begin(col.gameObject, 1.0f, transform.position + Vector3.up * 20.0f + Vector3.right * 20.0f * side);
            TweenRotation.Begin(col.gameObject, 0.5f, Quaternion.Euler(0, 180, 180));
            col.gameObject.GetComponent<TrafficCar>().isDead = true;
            GameObject coin = trafficManager.SpawnCoin();
            coin.transform.position = col.transform.position;
            CoinTrigger(coin.collider);

            SoundManager.PlaySound("hit" + UnityEngine.Random.Range(1, 4).ToString(), 1.0f);

            postPowerUp = false;

            return;
        }

        // Keeps a second collision from counting the same run twice.
        if (isDead)
            return;

        if (gameTime < 10)
        {
            TrafficManager.Difficulty--;
        }


        // The count and sum rise before dividing, so the average includes this run.
        UIController.TotalGameCount += 1;
        UIController.TotalGameScore += score;

        UIController.AverageScore = UIController.TotalGameScore / UIController.TotalGameCount;

        UIController.SetScore(score);

        var time = System.DateTime.Now;
        // The day is kept with its year, so the same calendar day one year later resets the daily
        // record.
        int day = time.Year * 1000 + time.DayOfYear;
        // DayOfYear is at most 366, so the keys never collide; on a new day the record starts from
        // this run's score, however low.
        if (day != UIController.DayOfRecord)
        {
            UIController.DailyRecord = score;
            UIController.DayOfRecord = day;
        }
        else
        {
            if (score > UIController.DailyRecord)
            {
                UIController.DailyRecord = score;
            }
        }

        // Blink and the camera shake start after this, so they are not cancelled.
        StopAllCoroutines();
        CancelInvoke("IncreaseDiff");
        StartCoroutine(Blink());

        isDead = true;

        SoundManager.StopSound("engine");
        SoundManager.StopSound("ambiance");
        if (carMesh.animation != null)
        {
            carMesh.animation.Play("crash");
        }

        SoundManager.PlaySound("crash", 1.0f);

        col.gameObject.GetComponent<TrafficCar>().isDead = true;
        // Stops the same car triggering again during the crash tweens.
        col.enabled = false;

        if (col.gameObject.name == "blocker")
        {

        }
        else if (laneChanging)
        {
            // Over 0.5 seconds the player moves currentSpeed × 0.3 and the other car × 0.4: at
            // speed 30, 9 and 12 units, so they end apart.
            TweenPosition.Begin(gameObject, 0.5f, transform.position + Vector3.forward * currentSpeed * 0.3f).method = UITweener.Method.EaseOut;
            TweenPosition.Begin(col.gameObject, 0.5f, col.transform.position + Vector3.forward * currentSpeed * 0.4f).method = UITweener.Method.EaseOut;
        }
        else
        {
            TweenPosition.Begin(gameObject, 0.5f, transform.position + Vector3.forward * currentSpeed * 0.3f).method = UITweener.Method.EaseOut;
            TweenPosition.Begin(col.gameObject, 0.5f, col.transform.position + Vector3.forward * currentSpeed * 0.4f).method = UITweener.Method.EaseOut;
        }

        StartCoroutine(cam.Shake(shake1, shake2));

        uiController.GameOver();
	}

	public void RestartGame()
	{
        Application.LoadLevel(Application.loadedLevel);
	}


	/// <summary>
	/// Because SmoothChange sets currentLane at once, a second press mid-move counts from the new
	/// lane, so two quick presses go from lane 0 to 2.
	/// </summary>
	void ChangeLane (int increase)
	{
        if ((currentLane == 2 && increase == 1) || (currentLane == 0 && increase == -1))
        {
            return;
        }

        StopCoroutine("SmoothChange");
        StartCoroutine("SmoothChange", currentLane + increase);
	}

	IEnumerator SmoothChange(int targetLane)
	{
        laneChanging = true;

        StopCoroutine("LaneChangeRotation");
        // The sign is taken before currentLane changes below; afterwards the difference would be 0
        // and the tilt would always go left.
        StartCoroutine("LaneChangeRotation", targetLane - currentLane);

        SoundManager.PlaySound("change_lane", 0.225f);

        // Starts from the body's actual x, so an interrupted move continues from where it is.
        float current = carContainer.transform.localPosition.x;

		float target = lanes[targetLane] - current;

		float t = 0;

        // At verticalMinSpeed a 0.2 second base becomes 0.2 × 1.35 = 0.27 seconds; at the top of
        // the ramp it stays 0.2.
        float relativelaneChangeTime = laneChangeTime + (laneChangeTime * 0.35f * (1 - ((currentSpeed - verticalMinSpeed) / verticalMaxSpeed)));

        currentLane = targetLane;
		while (t <= relativelaneChangeTime)
		{
			float position = Ease(t, current, target, relativelaneChangeTime);
			t += Time.smoothDeltaTime;
			carContainer.transform.localPosition = new Vector3(position, carContainer.transform.localPosition.y, carContainer.transform.localPosition.z);
			yield return new WaitForEndOfFrame();
		}

        laneChanging = false;
	}

    /// <summary>
    /// Tilts to ±rotationAngle over 40% of the lane time, holds for 40%, then eases back to 0 over
    /// 60%.
    /// </summary>
    IEnumerator LaneChangeRotation(int ToTheRight)
    {
        float t = 0;
        float currentRotation = 0;
        float targetRotation = rotationAngle * (ToTheRight > 0 ? 1 : -1);

        float relativelaneChangeTime = laneChangeTime + (laneChangeTime * 0.35f * (1 - ((currentSpeed - verticalMinSpeed) / verticalMaxSpeed)));
        while (t <= relativelaneChangeTime * 0.4f)
        {
            float rotation = Ease(t, currentRotation, targetRotation, relativelaneChangeTime * 0.4f);
            t += Time.smoothDeltaTime;
            carMesh.transform.localRotation = Quaternion.Euler(0, 180, rotation);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(relativelaneChangeTime * 0.4f);


        t = 0;
        currentRotation = 0;
        while (t <= relativelaneChangeTime * 0.6f)
        {
            // Subtracting turns the same curve into a return from targetRotation to 0.
            float rotation = targetRotation - Ease(t, currentRotation, targetRotation, relativelaneChangeTime * 0.6f);
            t += Time.smoothDeltaTime;
            carMesh.transform.localRotation = Quaternion.Euler(0, 180, rotation);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Back-style ease-out from b to b + c: with u = t/d − 1 going from −1 to 0 the factor goes
    /// from 0 to 1 but passes it, about 1.03 at u = −0.2, so the car overshoots slightly.
    /// </summary>
    public static float Ease(float t, float b, float c, float d)
    {
        // The result is clamped to b + c, the end position, once t reaches d.
        if (t >= d)
            return b + c;

        float s = c;
        t = t/d - 1;
        return s*(t*t*(2.20158f*t + 1.20158f) + 1) + b;
    }

    public float Linear(float t, float b, float c, float d)
    {

        if (t >= d)
        {
            return c + b;
        }
        return c * t / d + b;
    }

    /// <summary>
    /// Exponential ease-in, unclamped: about b + c/1024 just after 0, b + c/32 at half time, b + c
    /// at t = d.
    /// </summary>
    public float EaseCircIn(float t, float b, float c, float d)
    {
        return t == 0 ? b : c * Mathf.Pow(2, 10 * (t / d - 1)) + b;
    }
}
