using UnityEngine;

/// <summary>
/// The menu, score, garage and wheel buttons; the player's stats are kept in PlayerPrefs under the
/// names of the static properties.
/// </summary>
public class UIController : MonoBehaviour
{
    public CarScript car;
    public TrafficManager trafficManager;
    public CarkiFelek carkiFelek;
    public GameObject garage;
    public UILabel scoreLabel;
    public UILabel coinLabel;
    public UILabel ticketLabel;
    public GameObject gameOverPanel;

    static UIController instance;

    // Games over since the game was launched; not kept.
    public static int GameCountInSession = 0;

    public static int HighScore
    {
        get { return PlayerPrefs.GetInt("HighScore"); }
        set { PlayerPrefs.SetInt("HighScore", value); }
    }

    public static int DailyRecord
    {
        get { return PlayerPrefs.GetInt("DailyRecord"); }
        set { PlayerPrefs.SetInt("DailyRecord", value); }
    }

    public static int DayOfRecord
    {
        get { return PlayerPrefs.GetInt("DayOfRecord"); }
        set { PlayerPrefs.SetInt("DayOfRecord", value); }
    }

    public static int AverageScore
    {
        get { return PlayerPrefs.GetInt("AverageScore"); }
        set { PlayerPrefs.SetInt("AverageScore", value); }
    }

    public static int TotalGameCount
    {
        get { return PlayerPrefs.GetInt("TotalGameCount"); }
        set { PlayerPrefs.SetInt("TotalGameCount", value); }
    }

    public static int TotalGameScore
    {
        get { return PlayerPrefs.GetInt("TotalGameScore"); }
        set { PlayerPrefs.SetInt("TotalGameScore", value); }
    }

    public static int TotalCoinCollected
    {
        get { return PlayerPrefs.GetInt("TotalCoinCollected"); }
        set { PlayerPrefs.SetInt("TotalCoinCollected", value); }
    }

    public static int TotalCarsUnlocked
    {
        get { return PlayerPrefs.GetInt("TotalCarsUnlocked"); }
        set { PlayerPrefs.SetInt("TotalCarsUnlocked", value); }
    }

    public static int Coin
    {
        get { return PlayerPrefs.GetInt("Coin"); }
        set
        {
            PlayerPrefs.SetInt("Coin", value);
            instance.coinLabel.text = value.ToString();
        }
    }

    public static int Ticket
    {
        get { return PlayerPrefs.GetInt("Ticket"); }
        set
        {
            PlayerPrefs.SetInt("Ticket", value);
            instance.ticketLabel.text = value.ToString();
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        coinLabel.text = Coin.ToString();
        ticketLabel.text = Ticket.ToString();
        car.PreGameState();
        // The garage is active at load only so that CarGrid's Awake runs after CarManager's.
        garage.SetActive(false);
    }

    public static void ChangeScore(int score)
    {
        instance.scoreLabel.text = score.ToString();
    }

    public static void SetScore(int score)
    {
        if (score > HighScore)
        {
            HighScore = score;
        }
    }

    public void GameOver()
    {
        GameCountInSession++;
        gameOverPanel.SetActive(true);
    }

    public void CarkManualPlay(float torque)
    {
        carkiFelek.CarkManualAnimation(torque);
    }

    public void IncreaseCoinAnimation(int amount)
    {
        Coin += amount;
        Pop(coinLabel);
    }

    public void IncreaseTicketAnimation(int amount)
    {
        Ticket += amount;
        Pop(ticketLabel);
    }

    void Pop(UILabel label)
    {
        label.transform.localScale = Vector3.one * 1.5f;
        TweenScale.Begin(label.gameObject, 0.5f, Vector3.one).method = UITweener.Method.EaseOut;
    }

    /// <summary>
    /// The play button: starts the first run from the menu, or a new run after a crash.
    /// </summary>
    public void Play()
    {
        if (car.isDead)
        {
            trafficManager.DeSpawnAll();
            car.GameRestart();
        }
        else
        {
            car.GameStart();
        }
        car.isGameStarted = true;
        trafficManager.isGamePlaying = true;
        gameOverPanel.SetActive(false);
    }

    public void Spin()
    {
        carkiFelek.StartCoroutine(carkiFelek.CarkAnimation(true));
    }

    public void OpenGarage(bool toTargetCar)
    {
        CarGrid.fromTargetCar = toTargetCar;
        garage.SetActive(true);
    }

    /// <summary>
    /// Buys the centred car with coins; with too few coins nothing changes.
    /// </summary>
    public void BuyCar()
    {
        PlayerCar selected = CarManager.GetPlayerCar(CarManager.selectedCarInMenu);
        if (selected.isLocked && Coin >= selected.coinPrice)
        {
            Coin -= (int)selected.coinPrice;
            CarManager.UnlockCar(CarManager.selectedCarInMenu);
        }
    }

    public void DriveCar()
    {
        if (!CarManager.IsCarLocked(CarManager.selectedCarInMenu))
        {
            CarManager.ChangeActiveCar();
            garage.SetActive(false);
        }
    }
}
