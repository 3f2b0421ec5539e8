using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// PlayerPrefs is cleared first so that the unlocks written after it survive. Random is seeded
    /// before Scene.Load so that a scene's random draws repeat for the same seed, which GiftSeed
    /// relies on. Each name in unlocked is stored as name + "-locked" = 0, the key ProgressIsKept
    /// reads back for a bought car. GameCountInSession and fromTargetCar are static and would
    /// otherwise carry over from the previous test.
    /// </summary>
    static Scene Fresh(int seed = 1, params string[] unlocked)
    {
        PlayerPrefs.DeleteAll();
        foreach (string name in unlocked)
        {
            PlayerPrefs.SetInt(name + "-locked", 0);
        }
        UnityEngine.Random.seed = seed;
        UIController.GameCountInSession = 0;
        CarGrid.fromTargetCar = false;
        return Scene.Load();
    }

    /// <summary>
    /// The car's grandparent is used as the scene root, and SoundManager and TreeManager are looked
    /// up under it.
    /// </summary>
    static Transform Root(Scene scene)
    {
        return scene.car.transform.parent.parent;
    }

    /// <summary>
    /// Each sound is a child of SoundManager under its own name, such as engine, crash or
    /// explosion.
    /// </summary>
    static AudioSource Sound(Scene scene, string name)
    {
        return Root(scene).Find("SoundManager/" + name).GetComponent<AudioSource>();
    }

    // Starts a run on an empty road, so that only what a test puts there meets the car.
    static Scene EmptyRun(int seed = 1)
    {
        Scene scene = Fresh(seed);
        scene.ui.Play();
        // Play sets isGamePlaying, so it must be cleared after Play, not before. The car still
        // drives, which the speed, crash and steering tests rely on.
        scene.traffic.isGamePlaying = false;
        return scene;
    }

    // Puts a pooled object in the car's path, just ahead of it, and runs the frame that meets it.
    static GameObject Hit(Scene scene, GameObject go, float height = 0)
    {
        // The object goes two units ahead on z at the given height: coins are met at 2 and
        // power-ups at 2.5, the height at which AfterAGame finds a power-up. The single Frame lets
        // that frame's overlap check see the object, and the caller reads the result at once.
        go.transform.position = scene.car.transform.position + new Vector3(0, height, 2);
        EngineHost.Frame();
        return go;
    }

    /// <summary>
    /// Pooled objects out of play sit at z beyond 1e9, as the pool tests check, and
    /// GetComponentsInChildren also returns those parked ones, so only nearer objects are kept.
    /// </summary>
    static T[] InPlay<T>(Component manager) where T : Component
    {
        return manager.gameObject.GetComponentsInChildren<T>().Where(c => c.transform.position.z < 1e9f).ToArray();
    }

    /// <summary>
    /// BuyCar and DriveCar act on the car centred this way, as the buying test shows.
    /// </summary>
    static void Show(Scene scene, string car)
    {
        scene.garage.GetComponent<UICenterOnChild>().CenterOn(scene.garage.transform.Find(car));
    }

    [Fact]
    public void BeforeARunTheCarCruisesAtStartSpeed()
    {
        Scene scene = Fresh();
        float z = scene.car.transform.position.z;
        EngineHost.Run(1);
        // One simulated second before Play moves the car by startSpeed, so startSpeed is distance
        // per second; the last argument compares to one decimal place.
        Assert.Equal(z + scene.car.startSpeed, scene.car.transform.position.z, 1);
        Assert.False(scene.car.isGameStarted);
        Assert.False(scene.traffic.isGamePlaying);
    }

    [Fact]
    public void PlayStartsARunWithARowOfTwoLanesAhead()
    {
        Scene scene = Fresh();
        scene.ui.Play();
        EngineHost.Frame();
        Assert.True(scene.car.isGameStarted);
        Assert.True(scene.traffic.isGamePlaying);
        Assert.True(Sound(scene, "engine").isPlaying);
        // Below difficulty 2 a row fills two lanes: a car pulled back at 1.75 times speed, and a car with a coin.
        TrafficCar[] cars = InPlay<TrafficCar>(scene.traffic);
        Assert.Equal(new[] { 10f, 17.5f }, cars.Select(c => c.speed).OrderBy(s => s));
        // Two distinct x positions mean the two cars are in different lanes.
        Assert.Equal(2, cars.Select(c => c.transform.position.x).Distinct().Count());
        Assert.Single(InPlay<CoinScript>(scene.traffic));
    }

    [Fact]
    public void SteeringEasesBetweenLanesAndIgnoresMovesPastTheEdges()
    {
        Scene scene = EmptyRun();
        Transform container = scene.car.carContainer.transform;
        EngineHost.PressKey(KeyCode.RightArrow);
        EngineHost.Run(0.1f);
        // Lane 2 is reached within 0.1 s while the mesh is still tilted, shown by its nonzero z
        // rotation.
        Assert.Equal(2, scene.car.GetCurrentLane());
        Assert.NotEqual(0, scene.car.carMesh.transform.localRotation.z);
        EngineHost.Run(1);
        // After a second the container settles at x = 3 for lane 2. With lane 0 at -3 below, lanes
        // are 3 units apart around 0.
        Assert.Equal(3, container.localPosition.x, 2);
        EngineHost.PressKey(KeyCode.D);
        EngineHost.Frame();
        // D asks for a lane right of 2 and is ignored, so 2 is the rightmost lane.
        Assert.Equal(2, scene.car.GetCurrentLane());
        EngineHost.TouchAt(100);
        EngineHost.Frame();
        EngineHost.PressKey(KeyCode.A);
        EngineHost.Frame();
        EngineHost.PressKey(KeyCode.LeftArrow);
        // From lane 2, the touch, A and LeftArrow can move the car at most two lanes left, so one
        // of the three is a move past an edge. Ending on lane 0 at x = -3 shows that move was
        // ignored.
        EngineHost.Run(1);
        Assert.Equal(0, scene.car.GetCurrentLane());
        Assert.Equal(-3, container.localPosition.x, 2);
    }

    [Fact]
    public void SpeedAndScoreClimbAndBeatingTheHighScoreFiresItsMarker()
    {
        Scene scene = Fresh();
        // With HighScore 2 the marker stands at start + (2 + 1) × 20 = 60 (see ScoreMarkers), and
        // the test expects the 4-second run to pass it.
        UIController.HighScore = 2;
        float start = scene.car.transform.position.z;
        scene.ui.Play();
        scene.traffic.isGamePlaying = false;
        EngineHost.Run(4);
        Assert.True(scene.car.currentSpeed > scene.car.verticalMinSpeed);
        // The score is whole units of 20 travelled since the start, so 130 units read as "6".
        Assert.Equal(((int)((scene.car.transform.position.z - start) / 20)).ToString(), scene.ui.scoreLabel.text);
        Assert.True(Sound(scene, "engine").pitch > 0.25f);
        Assert.True(scene.car.HighScorePosition.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(Sound(scene, "explosion").isPlaying);
    }

    [Fact]
    public void DifficultyIsClampedCappedAtTheStartAndRisesEveryTenSeconds()
    {
        Scene scene = Fresh();
        // The setter clamps to 0..5: 9 gives 5 and -1 gives 0.
        TrafficManager.Difficulty = 9;
        Assert.Equal(5, TrafficManager.Difficulty);
        TrafficManager.Difficulty = -1;
        Assert.Equal(0, TrafficManager.Difficulty);
        TrafficManager.Difficulty = 5;
        scene.ui.Play();
        scene.traffic.isGamePlaying = false;
        // Play lowers a stored 5 to 2 or less for the start of a run. After that, 10.1 s adds
        // exactly one step, even with traffic spawning turned off.
        int start = TrafficManager.Difficulty;
        Assert.True(start <= 2);
        EngineHost.Run(10.1f);
        Assert.Equal(start + 1, TrafficManager.Difficulty);
    }

    [Fact]
    public void RowsAtHighDifficultyBringThreeLanesForwardCarsAndBlockers()
    {
        Scene scene = Fresh();
        // Difficulty is set without Play, so the start-of-run cap does not apply. Rows are random,
        // so 20 are built to find the widest.
        TrafficManager.Difficulty = 5;
        int most = 0;
        for (int i = 0; i < 20; i++)
        {
            scene.traffic.DeSpawnAll();
            scene.traffic.createTraffic();
            most = Math.Max(most, InPlay<TrafficCar>(scene.traffic).Count(c => c.name != "blocker"));
            Assert.All(InPlay<TrafficCar>(scene.traffic).Where(c => c.name == "blocker"), b => Assert.Equal(0, b.speed));
        }
        Assert.Equal(3, most);
        // This also counts cars out of play, so a blocker from any of the 20 rows is found even if
        // the last row had none.
        Assert.Contains(scene.traffic.gameObject.GetComponentsInChildren<TrafficCar>(), c => c.name == "blocker");
    }

    [Fact]
    public void AfterAGameInTheSessionTheFirstRowHoldsAPowerUp()
    {
        Scene scene = Fresh();
        UIController.GameCountInSession = 1;
        scene.ui.Play();
        EngineHost.Frame();
        PowerUpScript powerUp = Assert.Single(InPlay<PowerUpScript>(scene.traffic));
        // The power-up floats at y = 2.5, the height Hit uses for power-ups below.
        Assert.Equal(2.5f, powerUp.transform.position.y);
    }

    [Fact]
    public void EmptyPoolsGrowAndLeftBehindObjectsGoBack()
    {
        Scene scene = Fresh();
        // Spawning one more than the pool size gives all distinct objects, so an empty pool makes
        // a new object instead of reusing one in play.
        GameObject[] cars = Enumerable.Range(0, scene.traffic.carStackSize + 1).Select(i => scene.traffic.SpawnCar()).ToArray();
        Assert.Equal(cars.Length, cars.Distinct().Count());
        GameObject[] coins = Enumerable.Range(0, scene.traffic.coinStackSize + 1).Select(i => scene.traffic.SpawnCoin()).ToArray();
        // The last car and coin were made when their pools were empty; left behind, they go back.
        cars[cars.Length - 1].transform.position = scene.car.transform.position + Vector3.back * 50;
        coins[coins.Length - 1].transform.position = scene.car.transform.position + Vector3.back * 50;
        EngineHost.Frame();
        Assert.True(cars[cars.Length - 1].transform.position.z > 1e9f);
        Assert.True(coins[coins.Length - 1].transform.position.z > 1e9f);
        // The coin just returned is the next one handed out.
        Assert.Same(coins[coins.Length - 1], scene.traffic.SpawnCoin());
    }

    [Fact]
    public void ACoinPaysOneOrTwoWithAnX2CarThenFliesUpFadesAndReturns()
    {
        Scene scene = Fresh();
        // The default car pays one coin, so Coin and TotalCoinCollected both go from 0 to 1.
        GameObject coin = Hit(scene, scene.traffic.SpawnCoin(), 2);
        Assert.Equal(1, UIController.Coin);
        Assert.Equal(1, UIController.TotalCoinCollected);
        Assert.Equal("1", scene.ui.coinLabel.text);
        EngineHost.Run(1);
        // Within a second a taken coin rises above y = 10 and fades to alpha 0. By 2.1 s it is
        // back in its pool with alpha reset to 1, so a reused coin is visible again.
        Assert.True(coin.transform.position.y > 10);
        Assert.Equal(0, coin.renderer.material.color.a, 2);
        EngineHost.Run(1.1f);
        Assert.True(coin.transform.position.z > 1e9f);
        Assert.Equal(1, coin.renderer.material.color.a);

        CarManager.selectedCarInMenu = "forklift";
        CarManager.UnlockCar("forklift");
        Hit(scene, scene.traffic.SpawnCoin(), 2);
        // With the forklift, which the garage shows with the x2 coin icon, a coin pays 2, giving 1
        // + 2 = 3.
        Assert.Equal(3, UIController.Coin);
        Assert.Equal(3, UIController.TotalCoinCollected);

        // Emptying the pools while a taken coin flies away returns it to its pool once.
        scene.traffic.DeSpawnAll();
        EngineHost.Run(2.1f);
        // A coin in the pool twice would be handed out twice here, and all coinStackSize + 1 coins
        // being distinct rules that out.
        GameObject[] coins = Enumerable.Range(0, scene.traffic.coinStackSize + 1).Select(i => scene.traffic.SpawnCoin()).ToArray();
        Assert.Equal(coins.Length, coins.Distinct().Count());
    }

    [Fact]
    public void TheShieldKnocksCarsAwayForCoinsAndItsGraceAbsorbsOneMoreHit()
    {
        Scene scene = EmptyRun();
        // A power-up met at 2.5 turns on the shield, and half a second later speed is above
        // verticalMinSpeed + verticalMaxSpeed.
        Hit(scene, scene.traffic.SpawnPowerUp(), 2.5f);
        Assert.True(scene.car.shield.activeSelf);
        EngineHost.Run(0.5f);
        Assert.True(scene.car.currentSpeed > scene.car.verticalMinSpeed + scene.car.verticalMaxSpeed);
        GameObject knocked = Hit(scene, scene.traffic.SpawnCar());
        Assert.True(knocked.GetComponent<TrafficCar>().isDead);
        Assert.False(scene.car.isDead);
        Assert.Equal(1, UIController.Coin);
        // About 3.1 s after the power-up the shield is off, yet the next car still only pays a
        // coin (1 to 2). The car after that ends the run.
        EngineHost.Run(2.6f);
        Assert.False(scene.car.shield.activeSelf);
        Hit(scene, scene.traffic.SpawnCar());
        Assert.False(scene.car.isDead);
        Assert.Equal(2, UIController.Coin);
        Hit(scene, scene.traffic.SpawnCar());
        Assert.True(scene.car.isDead);
    }

    [Fact]
    public void ACrashEndsTheRunAndSavesTheStats()
    {
        Scene scene = EmptyRun();
        UIController.TotalGameCount = 3;
        UIController.TotalGameScore = 50;
        int difficulty = TrafficManager.Difficulty;
        // Two seconds of driving plus the crash frame give (int)score = 3, that is 60 to 79 units
        // at 20 per point.
        EngineHost.Run(2);
        Vector3 offset = scene.car.cam.transform.position - scene.car.transform.position;
        Hit(scene, scene.traffic.SpawnCar());
        Assert.True(scene.car.isDead);
        Assert.True(scene.ui.gameOverPanel.activeSelf);
        Assert.True(scene.car.whiteScreen.activeSelf);
        Assert.True(scene.car.carMesh.animation.IsPlaying("crash"));
        Assert.True(Sound(scene, "crash").isPlaying);
        Assert.False(Sound(scene, "engine").isPlaying);
        Assert.Equal(3, (int)scene.car.score);
        // Totals after the crash: games 3 + 1 = 4 and score 50 + 3 = 53. The average 53 / 4 =
        // 13.25 is kept as 13. With no earlier records, the high score and daily record become 3.
        Assert.Equal(4, UIController.TotalGameCount);
        Assert.Equal(53, UIController.TotalGameScore);
        Assert.Equal(13, UIController.AverageScore);
        Assert.Equal(3, UIController.HighScore);
        Assert.Equal(3, UIController.DailyRecord);
        // The day is stored as Year × 1000 + DayOfYear, so day 45 of year Y reads Y045.
        // GameCountInSession rises to 1, and difficulty drops by one but not below 0.
        Assert.Equal(DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear, UIController.DayOfRecord);
        Assert.Equal(1, UIController.GameCountInSession);
        Assert.Equal(Math.Max(difficulty - 1, 0), TrafficManager.Difficulty);
        EngineHost.Frame();
        // A frame after the crash the camera no longer keeps its offset from the car, and the
        // white screen is gone within 0.2 s.
        Assert.NotEqual(offset, scene.car.cam.transform.position - scene.car.transform.position);
        EngineHost.Run(0.2f);
        Assert.False(scene.car.whiteScreen.activeSelf);
    }

    [Fact]
    public void TheDailyRecordKeepsTodaysBestAndStartsAgainOnAnotherDay()
    {
        Scene scene = EmptyRun();
        UIController.DayOfRecord = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
        UIController.DailyRecord = 100;
        Hit(scene, scene.traffic.SpawnCar());
        Assert.Equal(100, UIController.DailyRecord);
        // DayOfYear % 365 + 1 is at most 365 and never equals Year × 1000 + DayOfYear, so the
        // stored day is always another day; day 365 gives 1.
        UIController.DayOfRecord = DateTime.Now.DayOfYear % 365 + 1;
        scene.ui.Play();
        scene.traffic.isGamePlaying = false;
        EngineHost.Run(1.5f);
        Hit(scene, scene.traffic.SpawnCar());
        // On a new day the record is replaced by this run's score even though it is below 100, and
        // the stored day becomes today.
        Assert.Equal((int)scene.car.score, UIController.DailyRecord);
        Assert.Equal(DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear, UIController.DayOfRecord);
    }

    [Fact]
    public void RetryEmptiesThePoolsAndHomeReloadsTheLevel()
    {
        Scene scene = Fresh();
        scene.ui.Play();
        EngineHost.Run(0.5f);
        Hit(scene, scene.traffic.SpawnCar());
        // Play after a crash is the retry. It revives the car, hides the game-over panel, resets
        // the score label to 0 and clears traffic, which comes back within a second.
        scene.ui.Play();
        Assert.False(scene.car.isDead);
        Assert.False(scene.ui.gameOverPanel.activeSelf);
        Assert.Equal("0", scene.ui.scoreLabel.text);
        Assert.Empty(InPlay<TrafficCar>(scene.traffic));
        EngineHost.Run(1);
        Assert.NotEmpty(InPlay<TrafficCar>(scene.traffic));

        scene.car.RestartGame();
        // RestartGame reloads the level, which the stub does at the end of a frame, so a new
        // Scene.current exists after 0.1 s. TotalGameCount still counts the one crashed run.
        EngineHost.Run(0.1f);
        Assert.NotSame(scene, Scene.current);
        Assert.False(Scene.current.car.isGameStarted);
        Assert.Equal(1, UIController.TotalGameCount);
    }

    [Fact]
    public void ScoreMarkersStandWhereEachRecordIsBeatenAndOverlapsAreSkipped()
    {
        Scene scene = Fresh();
        UIController.HighScore = 5;
        UIController.DailyRecord = 3;
        UIController.AverageScore = 2;
        float start = scene.car.transform.position.z;
        scene.ui.Play();
        // Each marker stands at start + (record + 1) × 20: high score 5 gives 120, daily record 3
        // gives 80, and average 2 gives 60.
        Assert.Equal(start + 120, scene.car.HighScorePosition.transform.position.z, 3);
        Assert.Equal(start + 80, scene.car.DailyRecordPosition.transform.position.z, 3);
        Assert.Equal(start + 60, scene.car.AverageScorePosition.transform.position.z, 3);

        scene = Fresh();
        UIController.HighScore = 4;
        UIController.DailyRecord = 4;
        UIController.AverageScore = 4;
        scene.ui.Play();
        // With all three records at 4, the daily and average markers would share the high-score
        // spot, so they stay at z = 0.
        Assert.Equal(0, scene.car.DailyRecordPosition.transform.position.z);
        Assert.Equal(0, scene.car.AverageScorePosition.transform.position.z);
    }

    [Fact]
    public void TheGarageShowsEachCarsButtonPricesAndIcons()
    {
        Scene scene = Fresh();
        scene.ui.OpenGarage(false);
        EngineHost.Run(0.2f);
        // Opened without the target flag, the garage selects the current car, 4x4 in a fresh
        // scene, which is unlocked and shows Play.
        Assert.Equal("4x4", CarManager.selectedCarInMenu);
        Assert.True(scene.garage.playButton.activeSelf);
        // A locked car's body takes lockedCarMaterial, but its shadow child keeps its own
        // material.
        Assert.Same(scene.garage.lockedCarMaterial, scene.garage.transform.Find("sedan").renderer.material);
        Assert.NotSame(scene.garage.lockedCarMaterial, scene.garage.transform.Find("sedan/shadow").renderer.material);
        Show(scene, "sedan");
        Assert.True(scene.garage.onlyCoinButton.activeSelf);
        // Sedan is sold for 100 coins only. Forklift has a real price of 40 and a coin price of
        // 22500, with the x2 coin and no-ads icons.
        Assert.Equal("100", scene.garage.coinPriceOnly.text);
        Show(scene, "forklift");
        Assert.True(scene.garage.realButton.activeSelf);
        Assert.Equal("40", scene.garage.realPrice.text);
        Assert.Equal("22500", scene.garage.coinPrice.text);
        Assert.True(scene.garage.x2coinicon.activeSelf && scene.garage.noadsicon.activeSelf);

        scene.garage.gameObject.SetActive(false);
        scene.ui.OpenGarage(true);
        EngineHost.Run(0.2f);
        // With the target flag the garage selects the target car, which is sedan when nothing is
        // unlocked, and CarGrid.fromTargetCar is cleared.
        Assert.Equal("sedan", CarManager.selectedCarInMenu);
        Assert.False(CarGrid.fromTargetCar);
    }

    [Fact]
    public void BuyingTakesCoinsAndUnlocksWhileTooFewCoinsChangeNothingAndAnUnlockedCarCanBeDriven()
    {
        Scene scene = Fresh();
        UIController.Coin = 150;
        scene.ui.OpenGarage(false);
        EngineHost.Run(0.2f);
        Show(scene, "orange");
        scene.ui.BuyCar();
        // Orange costs more than 150 coins, so buying it changes neither the coins nor the lock.
        Assert.Equal(150, UIController.Coin);
        Assert.True(CarManager.IsCarLocked("orange"));
        Show(scene, "sedan");
        scene.ui.BuyCar();
        // Sedan costs 100, leaving 150 - 100 = 50. Buying also makes it the current car, counts
        // one unlock and swaps out the locked material.
        Assert.Equal(50, UIController.Coin);
        Assert.False(CarManager.IsCarLocked("sedan"));
        Assert.Equal("sedan", CarManager.CurrentCar);
        Assert.Equal(1, UIController.TotalCarsUnlocked);
        Assert.True(scene.garage.playButton.activeSelf);
        Assert.NotSame(scene.garage.lockedCarMaterial, scene.garage.transform.Find("sedan").renderer.material);

        Show(scene, "4x4");
        scene.ui.DriveCar();
        // DriveCar on the shown 4x4 makes it current, closes the garage, points carMesh at the
        // 4x4's mesh and hides the other cars.
        Assert.Equal("4x4", CarManager.CurrentCar);
        Assert.False(scene.garage.gameObject.activeSelf);
        Assert.Same(scene.car.transform.Find("playerCarList/4x4/carMesh").gameObject, scene.car.carMesh);
        Assert.False(scene.car.transform.Find("playerCarList/sedan").gameObject.activeSelf);
    }

    [Fact]
    public void ProgressIsKeptUnderItsPlayerPrefsKeysAcrossAReload()
    {
        Scene scene = Fresh();
        UIController.Coin = 120;
        CarManager.selectedCarInMenu = "sedan";
        scene.ui.BuyCar();
        TrafficManager.Difficulty = 3;
        scene.car.RestartGame();
        EngineHost.Run(0.1f);
        Assert.Equal(0, PlayerPrefs.GetInt("sedan-locked"));
        Assert.Equal("sedan", PlayerPrefs.GetString("currentCar"));
        Assert.False(CarManager.IsCarLocked("sedan"));
        // After the reload the coins show 120 - 100 = 20 and the sedan is driven. The keys checked
        // are sedan-locked, currentCar and Difficulty.
        Assert.Equal("20", Scene.current.ui.coinLabel.text);
        Assert.Equal(3, PlayerPrefs.GetInt("Difficulty"));
        Assert.Same(Scene.current.car.transform.Find("playerCarList/sedan/carMesh").gameObject, Scene.current.car.carMesh);
    }

    [Fact]
    public void TheWheelPaysItsForcedPrizeAfterTheFourthGameThenCloses()
    {
        Scene scene = Fresh();
        UIController.TotalGameCount = 4;
        // With TotalGameCount 4 the wheel gives segment 5, worth 1000 coins. It is shown by 7 s
        // and paid by 8 s, and by 10.1 s the wheel is closed with its popup hidden and its body no
        // longer kinematic.
        scene.ui.Spin();
        EngineHost.Run(7);
        Assert.True(scene.wheel.carkOpen);
        Assert.True(scene.wheel.popup.transform.Find("5").gameObject.activeSelf);
        EngineHost.Run(1);
        Assert.Equal(1000, UIController.Coin);
        EngineHost.Run(2.1f);
        Assert.False(scene.wheel.carkOpen);
        Assert.False(scene.wheel.popup.transform.Find("5").gameObject.activeSelf);
        Assert.False(scene.cark.rigidbody.isKinematic);

        // A second spin turns on from where the wheel rests.
        float rest = WheelAngle(scene);
        scene.ui.Spin();
        EngineHost.Frame();
        Assert.True(Apart(WheelAngle(scene), rest) < 30);
    }

    static float WheelAngle(Scene scene)
    {
        return scene.cark.transform.localRotation.eulerAngles.z;
    }

    /// <summary>
    /// Gives the shortest angle between two headings in 0..360: 10 and 350 give |(10 - 350 + 540) %
    /// 360 - 180| = |200 - 180| = 20. Adding 540 keeps the left side of % positive for any a - b
    /// above -540.
    /// </summary>
    static float Apart(float a, float b)
    {
        return Math.Abs((a - b + 540) % 360 - 180);
    }

    [Fact]
    public void DraggingTheWheelHardEnoughSpinsIt()
    {
        Scene scene = Fresh();
        // A drag of 2 is too weak to spin the wheel, while one of 40 starts it, and the wheel's
        // body is kinematic while it plays.
        Program.Drag(0, 2);
        EngineHost.Frame();
        Assert.False(scene.wheel.carkPlaying);
        Program.Drag(0, 40);
        EngineHost.Frame();
        Assert.True(scene.wheel.carkPlaying);
        Assert.True(scene.cark.rigidbody.isKinematic);

        // A drag the other way from where the wheel rests lands on the forced prize's segment.
        UIController.TotalGameCount = 4;
        EngineHost.Run(10);
        Program.Drag(0, -40);
        EngineHost.Run(7);
        Assert.True(scene.wheel.popup.transform.Find("5").gameObject.activeSelf);
        Assert.True(Math.Min(Apart(WheelAngle(scene), 144), Apart(WheelAngle(scene), 125)) < 3);

        // After a drag on the wheel, a drag pressed on another collider leaves the wheel alone.
        EngineHost.Run(3);
        Program.Drag(0, 2);
        EngineHost.Frame();
        GameObject button = new GameObject("button");
        // On the stub's 800 × 480 screen, a press at (700, 240) maps to a ray 300 right of the
        // camera and level with it, along +z. The button sits at x = 300 to lie under that press.
        button.transform.position = new Vector3(300, -1000, 10);
        button.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
        for (int i = 0; i <= 4; i++)
        {
            // The press moves up 10 pixels a frame, 40 in all, and is then released.
            EngineHost.SetMouse(true, new Vector3(700, 240 + 10 * i, 0));
            EngineHost.Frame();
        }
        EngineHost.SetMouse(false, new Vector3(700, 280, 0));
        EngineHost.Frame();
        Assert.False(scene.wheel.carkPlaying);
    }

    [Fact]
    public void TheWheelsOddsGiveTicketsAfterTheNinthGameAndAGiftCarUnlessAllAreUnlocked()
    {
        Scene scene = Fresh();
        UIController.TotalGameCount = 9;
        scene.ui.Spin();
        // With TotalGameCount 9 the wheel pays 2 tickets within 8 s.
        EngineHost.Run(8);
        Assert.Equal(2, UIController.Ticket);

        scene = Fresh(GiftSeed);
        scene.ui.Spin();
        EngineHost.Run(8);
        // With nothing unlocked the gift shown is sedan, which is unlocked at once, and Close
        // hides its popup.
        Assert.True(scene.wheel.popup.transform.Find("1/sedan").gameObject.activeSelf);
        Assert.False(CarManager.IsCarLocked("sedan"));
        scene.wheel.Close();
        Assert.False(scene.wheel.popup.transform.Find("1/sedan").gameObject.activeSelf);

        // With sedan, station, orange, ute and mail unlocked, the gift segment pays 250 coins
        // instead.
        scene = Fresh(GiftSeed, "sedan", "station", "orange", "ute", "mail");
        scene.ui.Spin();
        EngineHost.Run(8);
        Assert.Equal(250, UIController.Coin);
    }

    /// <summary>
    /// A seed under which a fresh scene's wheel lands on the gift car, as the test above expects.
    /// </summary>
    const int GiftSeed = 48;

    [Fact]
    public void TheVideoPrizePlaysItsParticlesAndPays()
    {
        Scene scene = Fresh();
        scene.wheel.PlayAfterVideo();
        // The video prize plays segment 2's coin particles and adds 2 coins.
        Assert.True(scene.wheel.popup.transform.Find("2/CoinParticle").particleSystem.isPlaying);
        Assert.Equal(2, UIController.Coin);
    }

    [Fact]
    public void TreesArePlantedAheadOnBothSidesSpacedApartAndRecycled()
    {
        Scene scene = Fresh();
        TreeManager trees = Root(scene).Find("TreeManager").GetComponent<TreeManager>();
        // Trees out of play are parked at x = 1000.
        Func<TreeDespawner[]> standing = () => trees.gameObject.GetComponentsInChildren<TreeDespawner>().Where(t => t.transform.position.x != 1000).ToArray();
        Vector3[] planted = standing().Select(t => t.transform.position).ToArray();
        // Trees stand on both sides, at x ≥ 20 and x ≤ -20, all more than 50 ahead of the car.
        Assert.Contains(planted, p => p.x >= 20);
        Assert.Contains(planted, p => p.x <= -20);
        Assert.All(planted, p => Assert.True(p.z > scene.car.transform.position.z + 50));
        // Each point is counted against itself, so a count of 1 means no other tree is nearer than
        // 10.
        Assert.All(planted, p => Assert.Equal(1, planted.Count(q => Vector3.Distance(p, q) < 10)));
        EngineHost.Run(6.1f);
        // After 6.1 s none of the first trees stands at its spot any longer.
        Assert.DoesNotContain(standing(), t => planted.Contains(t.transform.position));

        // Where every spot is taken, no tree is planted.
        GameObject wall = new GameObject("wall");
        // A 1000-unit box centred on the car covers every planting spot near it.
        wall.AddComponent<BoxCollider>().size = Vector3.one * 1000;
        wall.transform.position = scene.car.transform.position;
        int count = standing().Length;
        trees.plantTrees();
        Assert.Equal(count, standing().Length);
    }

    [Fact]
    public void ALaneChangeThatEndsOnItsLastFrameLandsOnTheLane()
    {
        // Read as time 0.4 of 0.4, start 3 and change -3, the last frame must give exactly 3 +
        // (-3) = 0, not a value just short of it.
        Assert.Equal(0, CarScript.Ease(0.4f, 3, -3, 0.4f));
    }

    [Fact]
    public void TheTargetCarIsTheFirstLockedOneAfterTheFirstAndNoneWhenAllAreUnlocked()
    {
        Fresh(1, "sedan", "station");
        // With sedan and station unlocked the target is orange, the first locked car after 4x4 in
        // the order sedan, station, orange. With every name in Scene.CarNames unlocked there is no
        // target.
        Assert.Equal("orange", CarManager.GetTargetCar());
        Fresh(1, Scene.CarNames);
        Assert.Null(CarManager.GetTargetCar());
    }
}
