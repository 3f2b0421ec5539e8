/*
 * Generates rows of traffic ahead of the player's car across three lanes and recycles traffic
 * cars, coins, blockers and power-ups through one object pool per type. Awake fills each pool, and
 * Update calls createTraffic whenever the last row comes within trafficDistanceToCar of the car.
 * createTraffic draws objects through the Spawn methods, and the DeSpawn methods park them far off
 * at (1000, 1000, 1e10) and push them back on their stack. Difficulty, kept in PlayerPrefs,
 * shrinks the gaps between and within rows, while the static TrafficCount and nextPowerupCycle
 * decide which rows carry a power-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrafficManager : MonoBehaviour
{
    #region variables

    [Header("Required GameObjects")]
    public CarScript car;


    public GameObject[] carPrefabs;
    public GameObject coinPrefab;
    public GameObject blockerPrefab;
	public GameObject powerUpPrefab;


    [Header("Traffic Parameters")]
    public float speed;
    public float trafficDistanceToCar;
    public float trafficWidth;
    public float forwardCarDistance;
    /// <summary>
    /// Z of the most recent row, shifted according to that row's layout; Update compares it with
    /// the car's z to decide when the next row is due.
    /// </summary>
    private float lastTrafficPosition;
    public int carStackSize;
    public int coinStackSize;
    public int blockerStackSize;
	public int powerUpStackSize;


    [Header("Coin Parameters")]
    public int minCoinCount;
    public int maxCoinCount;

    public bool isGamePlaying;
    public static int TrafficCount = 0;
	public static int nextPowerupCycle;

    /// <summary>
    /// Gap lane chosen for the previous row; it starts at -1, so the first row may use any lane.
    /// </summary>
    float prevForwardLane = -1;

    /// <summary>
    /// Clamped to 0..5 and stored in PlayerPrefs under "Difficulty", with 1 as the default; every
    /// read goes to PlayerPrefs. Higher values shrink the (5 - Difficulty) spacing terms in
    /// createTraffic, and values below 2 force two-lane rows with no forward car.
    /// </summary>
    public static int Difficulty
    {
        set
        {
            int clampedValue = Mathf.Clamp(value, 0, 5);
            PlayerPrefs.SetInt("Difficulty", clampedValue);
        }
        get
        {
            return PlayerPrefs.GetInt("Difficulty", 1);
        }
    }


	#endregion



	#region pooling

	/// <summary>
	/// Each pool pairs a list of every object made for it with a stack of the ones currently free;
	/// DeSpawnAll rebuilds the stacks from the lists.
	/// </summary>
	[Header("Pooling Parameters")]
    List<GameObject> allTrafficCars = new List<GameObject>();
	Stack<GameObject> carStack = new Stack<GameObject>();

	List<GameObject> allCoins = new List<GameObject>();
	Stack<GameObject> coinStack = new Stack<GameObject>();

	List<GameObject> allBlockers = new List<GameObject>();
	Stack<GameObject> blockerStack = new Stack<GameObject>();

	List<GameObject> allPowerUps = new List<GameObject>();
	Stack<GameObject> powerUpStack = new Stack<GameObject>();


	#endregion



	#region monoBehaviour events

	/// <summary>
	/// Builds all four pools before the first frame, so car must already be assigned; each object
	/// is parked far off and gets this manager and the player's car transform. Every traffic car
	/// picks a random prefab, so the pool mixes models.
	/// </summary>
	void Awake()
    {

        for(int i = 0;i < carStackSize;i++ )
        {
			GameObject go = Instantiate(carPrefabs[Random.Range(0, carPrefabs.Length)]) as GameObject;
            go.transform.parent = transform;
            go.transform.position = new Vector3(1000, 1000, 1e10f);
			go.GetComponent<TrafficCar>().manager = this;
			go.GetComponent<TrafficCar>().car = car.transform;
			go.name = "TrafficCar";

			allTrafficCars.Add(go);
			carStack.Push(go);

        }

		for (int i = 0; i < coinStackSize; i++)
		{
			GameObject go = Instantiate(coinPrefab) as GameObject;
			go.name = "COIN";
			go.GetComponent<CoinScript>().manager = this;
			go.GetComponent<CoinScript>().car = car.transform;
			go.transform.parent = transform;
			go.transform.position = new Vector3(1000, 1000, 1e10f);

			allCoins.Add(go);
			coinStack.Push(go);

		}

		for (int i = 0; i < blockerStackSize; i++)
		{
			GameObject go = Instantiate(blockerPrefab) as GameObject;
			go.name = "blocker";
			go.GetComponent<TrafficCar>().manager = this;
			go.GetComponent<TrafficCar>().car = car.transform;
			go.transform.parent = transform;
			go.transform.position = new Vector3(1000, 1000, 1e10f);

			allBlockers.Add(go);
			blockerStack.Push(go);

		}

		for (int i = 0; i < powerUpStackSize; i++)
		{
			GameObject go = Instantiate(powerUpPrefab) as GameObject;
			go.name = "powerUp";
			go.GetComponent<PowerUpScript>().manager = this;
			go.GetComponent<PowerUpScript>().car = car.transform;
			go.transform.parent = transform;
			go.transform.position = new Vector3(1000, 1000, 1e10f);

			allPowerUps.Add(go);
			powerUpStack.Push(go);
		}



	}

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
        if (!isGamePlaying)
        {
            return;
        }


        // Example: with the last row at z 500, the car at z 330 and trafficDistanceToCar 180, the
        // gap of 170 is under 180, so a new row is made.
        if (lastTrafficPosition - car.transform.position.z < trafficDistanceToCar)
        {
			createTraffic();
        }

    }


    #endregion


    /// <summary>
    /// Lays out one row: it picks the lane count and a gap lane that differs from the previous
    /// row's, and decides whether one lane holds a car further ahead. It then spawns a car in each
    /// lane not skipped and a coin in the second non-gap lane. In a two-lane row with a forward
    /// car, the gap gets a power-up or a blocker.
    /// </summary>
    public void createTraffic()
    {
        TrafficCount++;

        // Int Random.Range excludes its maximum, so this gives 2 or 3 lanes; with 2, the gap lane
        // gets no car.
        int laneCount = Random.Range(2, 4);

        if(Difficulty < 2)
        {
            laneCount = 2;
        }
        // Rerolls 0..2 until the lane differs from the previous row's, so the gap never stays in
        // the same lane two rows running.
        int allocatedForwardLane = Random.Range(0, 3);
        while(allocatedForwardLane == prevForwardLane)
        {
            allocatedForwardLane = Random.Range(0, 3);
        }
        prevForwardLane = allocatedForwardLane;

        // Int range 0..1, so a forward car is a coin flip.
        bool forwardCar = (Random.Range(0, 2) == 0);
        bool allocatedForwardCar = false;

        if(Difficulty < 2)
        {
            forwardCar = false;
        }

		// A power-up row is the first row while UIController.GameCountInSession is above 0, or a
		// later row whose count reaches nextPowerupCycle while the high score is not yet passed.
		bool allocatePowerUp = UIController.GameCountInSession > 0 && TrafficCount == 1;
		if (TrafficCount != 1 && UIController.GameCountInSession > 0 && TrafficCount == nextPowerupCycle && !CarScript.highscorePassed)
		{
			allocatePowerUp = true;
		}

		if (allocatePowerUp)
		{                            
			// Forcing a two-lane row with a forward car makes the gap slot take the power-up
			// below; the next power-up row comes 1 to 13 rows later.
			laneCount = 2;
			forwardCar = true;
			nextPowerupCycle += Random.Range(1, 14);
		}

		// Base point of the row; e.g. trafficDistanceToCar 100, trafficWidth 20 and Difficulty 1
		// give 100 + 20 + 4 * 7.5 = 150 units ahead, and Difficulty 5 drops the last term to 0.
		Vector3 leftCarPosition = car.transform.position + Vector3.forward * (trafficDistanceToCar + trafficWidth + (5-Difficulty) * 7.5f);
        
        for (int i = 0; i < 3; i++)
        {
			Vector3 position = leftCarPosition;
			// This local shadows the speed field; each branch sets the speed that this lane's car
			// is given.
			float speed = 0;

            position.x = car.lanes[i];

            // In a three-lane row the gap lane also gets a car, set forwardCarDistance + (5 -
            // Difficulty) ahead and twice that when forwardCar is set.
            if (allocatedForwardLane == i)
            {
                if(laneCount == 2)
                {
                    continue;
                }

                position += Vector3.forward * (forwardCarDistance + (5 - Difficulty) * 1) * (forwardCar ? 2 : 1);
                speed = this.speed;
            }
            else
            {
                speed = this.speed;
				// The first non-gap lane either holds a car pushed ahead by forwardCarDistance +
				// (5 - Difficulty) * 5, or, without a forward car, one pulled back toward the
				// player and driven at 1.75 times speed.
				if (forwardCar && !allocatedForwardCar)
				{
					position.z += forwardCarDistance + (5 - Difficulty) * 5;
					allocatedForwardCar = true;
				}
                else if(!forwardCar && !allocatedForwardCar)
                {
                    // The player's time to reach the row, times traffic speed, is how far traffic
                    // moves meanwhile; e.g. a row 150 ahead at currentSpeed 30 takes 5 s, speed 12
                    // covers 60, so the car starts 90 ahead.
                    float destinationTime = (position.z - car.transform.position.z)/car.currentSpeed;
                    float traveledDistance = this.speed * destinationTime;
                    position.z -= traveledDistance;

					speed = this.speed * 1.75f;
					allocatedForwardCar = true;

                }
                else
                {
                    // The second non-gap lane gets a coin at height 2, a quarter of the traffic
                    // travel distance nearer than the row; the ordinary car is still spawned after
                    // this branch at the row's z.
                    GameObject coin = SpawnCoin();

                    Vector3 locatePos = leftCarPosition;

					float destinationTime = (position.z - car.transform.position.z)/car.currentSpeed;
					float traveledDistance = this.speed * destinationTime;

                    locatePos.x = car.lanes[i];
					locatePos.y = 2;
					locatePos.z -= traveledDistance * 0.25f;
                    coin.transform.position = locatePos;


                }

            }
            // Every lane not skipped gets a car; its name carries the row z until DeSpawnCar
            // resets it.
            GameObject go = SpawnCar();

            go.name = "TrafficCar" + leftCarPosition.z;
			go.GetComponent<TrafficCar>().speed = speed;
            go.transform.position = position;

        }

        // Spacing to the next row follows the layout: a three-lane row with a forward car extends
        // it, a two-lane row without one shortens it, and other layouts leave it at the row z.
        lastTrafficPosition = leftCarPosition.z;

        if (forwardCar && laneCount == 3)
        {
            lastTrafficPosition += forwardCarDistance + (5 - Difficulty) * 1;
        }
        else if(laneCount == 2 && !forwardCar)
        {
            lastTrafficPosition -= forwardCarDistance + (5 - Difficulty) * 1;
        }
		else if (laneCount == 2 && forwardCar)
		{

			// A power-up row always puts one in the gap; once the high score is passed, other
			// two-lane forward rows get one with a 1-in-3 chance, and otherwise a standing blocker
			// fills the gap at the row's position.
			if (allocatePowerUp || ((Random.Range(0,3) == 0) && CarScript.highscorePassed))
            {
				GameObject powerup = SpawnPowerUp();
				Vector3 position = leftCarPosition;
				position.x = car.lanes[allocatedForwardLane];
				position.y = 2.5f;
				powerup.transform.position = position;
			}
            else
            {
				GameObject blocker = SpawnBlocker();
				blocker.GetComponent<TrafficCar>().speed = 0f;

				Vector3 position = leftCarPosition;
				position.x = car.lanes[allocatedForwardLane];

				blocker.transform.position = position;   	
            }

		}

    }



	/// <summary>
	/// Pops a free car, making a new one first when the stack is empty; Spawned is called on each
	/// car handed out. Cars made here are not parented to this transform.
	/// </summary>
	public GameObject SpawnCar()
	{
		if (carStack.Count == 0)
		{
			GameObject go = Instantiate(carPrefabs[Random.Range(0, carPrefabs.Length)]) as GameObject;
			go.GetComponent<TrafficCar>().manager = this;
			go.GetComponent<TrafficCar>().car = car.transform;
			go.transform.position = new Vector3(1000, 1000, 1e10f);
			go.name = "TrafficCar";

			carStack.Push(go);
			allTrafficCars.Add(go);
			Debug.Log("traffic car stack not enough");
		}
		GameObject result = carStack.Pop();
		result.GetComponent<TrafficCar>().Spawned();
		return result;
	}

	/// <summary>
	/// Blockers share the TrafficCar component and can arrive here; their name routes them to their
	/// own stack. Resetting the name drops the row z added in createTraffic.
	/// </summary>
	public void DeSpawnCar(GameObject go)
	{
		if (go.name == "blocker")
		{
			DeSpawnBlocker(go);
			return;
		}
		go.name = "TrafficCar";
		go.transform.position = new Vector3(1000, 1000, 1e10f);

		carStack.Push(go);
	}


	/// <summary>
	/// Grows its pool on demand in the same way as SpawnCar.
	/// </summary>
	public GameObject SpawnBlocker()
	{
		if (blockerStack.Count == 0)
		{
			GameObject go = Instantiate(blockerPrefab) as GameObject;
			go.GetComponent<TrafficCar>().manager = this;
			go.GetComponent<TrafficCar>().car = car.transform;
			go.transform.position = new Vector3(1000, 1000, 1e10f);
			go.name = "blocker";

			blockerStack.Push(go);
			allBlockers.Add(go);
			Debug.Log("blocker stack not enough");
		}
		GameObject result = blockerStack.Pop();
		result.GetComponent<TrafficCar>().Spawned();
		return result;
	}

	public void DeSpawnBlocker(GameObject go)
	{
		go.transform.position = new Vector3(1000, 1000, 1e10f);

		blockerStack.Push(go);
	}

	public GameObject SpawnPowerUp()
	{
		if (powerUpStack.Count == 0)
		{
			GameObject go = Instantiate(powerUpPrefab) as GameObject;
			go.GetComponent<PowerUpScript>().manager = this;
			go.GetComponent<PowerUpScript>().car = car.transform;
			go.transform.position = new Vector3(1000, 1000, 1e10f);
			go.name = "powerUp";

			powerUpStack.Push(go);
			allPowerUps.Add(go);
			Debug.Log("powerup stack not enough");
		}
		GameObject result = powerUpStack.Pop();
		// The collider is turned on at each spawn, so a reused power-up can be hit again.
		result.collider.enabled = true;
		result.GetComponent<PowerUpScript>().Spawned();
		return result;
	}

	public void DeSpawnPowerUp(GameObject go)
	{
		go.transform.position = new Vector3(1000, 1000, 1e10f);

		powerUpStack.Push(go);
	}

	public GameObject SpawnCoin()
	{
		if (coinStack.Count == 0)
		{
			GameObject go = Instantiate(coinPrefab) as GameObject;
			go.name = "COIN";
			go.GetComponent<CoinScript>().manager = this;
			go.GetComponent<CoinScript>().car = car.transform;
			go.transform.parent = transform;
			go.transform.position = new Vector3(1000, 1000, 1e10f);

			coinStack.Push(go);
			allCoins.Add(go);
			Debug.Log("coin stack not enough");
		}
		GameObject result = coinStack.Pop();
		result.GetComponent<CoinScript>().Spawned();
		// Same as for power-ups: a reused coin gets its collider back on.
		result.collider.enabled = true;

		return result;
	}

	public void DeSpawnCoin(GameObject go)
	{
		go.transform.position = new Vector3(1000, 1000, 1e10f);

		coinStack.Push(go);
	}



	/// <summary>
	/// Emptying the stacks first and then pushing every object from the lists puts each free object
	/// on its stack once rather than twice.
	/// </summary>
	public void DeSpawnAll()
	{
		carStack.Clear();
		coinStack.Clear();
		blockerStack.Clear();
		powerUpStack.Clear();

		foreach (GameObject o in allTrafficCars)
		{
			DeSpawnCar(o);
		}

		foreach (GameObject o in allCoins)
		{
			// A taken coin still flying away goes back by itself when its flight ends.
			if (!o.GetComponent<CoinScript>().IsInvoking("DeSpawn"))
			{
				DeSpawnCoin(o);
			}
		}

		foreach (GameObject o in allBlockers)
		{
			DeSpawnBlocker(o);
		}

		foreach (GameObject o in allPowerUps)
		{
			DeSpawnPowerUp(o);
		}

	}
}
