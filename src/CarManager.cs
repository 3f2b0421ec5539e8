/*
 * Holds the catalogue of cars with their lock state, prices, perk flags and colour, and tracks
 * which car the player drives. Lock flags are kept in PlayerPrefs under the car name plus
 * "-locked", and the current car under "currentCar". Awake rebuilds the catalogue and shows the
 * current car's model, pointing CarScript at its mesh and shield. Most static methods go through
 * the instance set in Awake, so Awake must run before CarGrid calls them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarManager : MonoBehaviour {
    public GameObject marketCarList;
    public GameObject playerCarList;
    /// <summary>
    /// Copied from the active car's isx2coin flag in ActivateCar.
    /// </summary>
    public static bool isX2coinEnabled;
    private static CarManager instance;
    /// <summary>
    /// Name of the car centered in the CarGrid menu; ChangeActiveCar and UnlockCar switch to it.
    /// </summary>
    [HideInInspector]public static string selectedCarInMenu = null;
    private Dictionary<string,PlayerCar> carList;
    /// <summary>
    /// Progression sequence read by GetTargetCar; it must list the same cars as carList, since the
    /// end check compares against carList.Count.
    /// </summary>
    private string[] unlockOrder;
    public static string CurrentCar {
        get { return PlayerPrefs.GetString("currentCar", "4x4"); }
        set { PlayerPrefs.SetString("currentCar", value); }
    }
	void Awake () {
        instance = this;
        carList = new Dictionary<string, PlayerCar>();
        // Arguments are lock flag, coin price, real price, isNoAds, isx2coin and colour. Only 4x4
        // reads its key with default 0, so it starts unlocked; every other car stays locked until
        // its key is set to 0.
        carList.Add("4x4", new PlayerCar(PlayerPrefs.GetInt("4x4-locked") == 1, 0, 0, false, false,new Color(1, 0, 0,1)));
        carList.Add("sedan", new PlayerCar(PlayerPrefs.GetInt("sedan-locked", 1) == 1, 100, 0, false, false, new Color(0, 0, 1,1)));
        carList.Add("station", new PlayerCar(PlayerPrefs.GetInt("station-locked", 1) == 1, 100, 0, false, false, new Color(0, 1, 0,1)));
        carList.Add("orange", new PlayerCar(PlayerPrefs.GetInt("orange-locked", 1) == 1, 250, 0, false, false, new Color(1, 0.5f, 0.5f,1)));
        carList.Add("ute", new PlayerCar(PlayerPrefs.GetInt("ute-locked", 1) == 1, 250, 0, false, false, Color.yellow));
        carList.Add("truck", new PlayerCar(PlayerPrefs.GetInt("truck-locked", 1) == 1, 500, 1, false, false, new Color(1, 1, 1,1)));
        carList.Add("mail", new PlayerCar(PlayerPrefs.GetInt("mail-locked", 1) == 1, 500, 1, false, false, new Color(1, 1, 1,1)));
        carList.Add("family", new PlayerCar(PlayerPrefs.GetInt("family-locked", 1) == 1, 500, 1, false, false, Color.yellow));
        carList.Add("cop", new PlayerCar(PlayerPrefs.GetInt("cop-locked", 1) == 1, 1250, 2, false, false, new Color(0.3f, 0.3f, 0.3f,1)));
        carList.Add("tow", new PlayerCar(PlayerPrefs.GetInt("tow-locked", 1) == 1, 1250, 2, false, false, new Color(1, 0, 0,1)));
        carList.Add("dumptruck", new PlayerCar(PlayerPrefs.GetInt("dumptruck-locked", 1) == 1, 2500, 5, false, false, new Color(0, 0, 1,1)));
        carList.Add("milk", new PlayerCar(PlayerPrefs.GetInt("milk-locked", 1) == 1, 2500, 5, false, false, new Color(1, 1, 1,1)));
        carList.Add("rubbish", new PlayerCar(PlayerPrefs.GetInt("rubbish-locked", 1) == 1, 5000, 10, false, false, new Color(1, 1, 1,1)));
        carList.Add("swat", new PlayerCar(PlayerPrefs.GetInt("swat-locked", 1) == 1, 5000, 10, false, false, new Color(0.2f,0.2f,0.2f,1)));
        carList.Add("fire", new PlayerCar(PlayerPrefs.GetInt("fire-locked", 1) == 1, 7500, 15, false, false, new Color(1, 0, 0,1)));
        carList.Add("old1", new PlayerCar(PlayerPrefs.GetInt("old1-locked", 1) == 1, 7500, 15, false, false, new Color(0, 0, 1,1)));
        // From apc onward every car has the no-ads flag, and forklift and troop also have double
        // coins.
        carList.Add("apc", new PlayerCar(PlayerPrefs.GetInt("apc-locked", 1) == 1, 10000, 20, true, false, Color.yellow));
        carList.Add("old2", new PlayerCar(PlayerPrefs.GetInt("old2-locked", 1) == 1, 10000, 20, true, false, new Color(0.3f, 0.3f, 0.3f,1)));
        carList.Add("forklift", new PlayerCar(PlayerPrefs.GetInt("forklift-locked", 1) == 1, 22500, 40, true, true, new Color(0.3f, 0.3f, 0.3f,1)));
        carList.Add("troop", new PlayerCar(PlayerPrefs.GetInt("troop-locked", 1) == 1, 30000, 50, true, true, Color.yellow));


       


        unlockOrder = new[] {
            "4x4", "sedan", "station", "orange", "ute", "truck", "mail", "family", "cop", "tow", "dumptruck", "milk",
            "rubbish", "swat", "fire", "old1", "apc", "old2", "forklift", "troop"
        };
        ActivateCar(CurrentCar);
	}

    private void ActivateCar(string name) {
        playerCarList.transform.Find(name).gameObject.SetActive(true);
        // Expects carMesh and shield children under the car object, and a CarScript on the list's
        // parent.
        playerCarList.transform.parent.GetComponent<CarScript>().carMesh = playerCarList.transform.Find(name + "/carMesh").gameObject;
        playerCarList.transform.parent.GetComponent<CarScript>().shield = playerCarList.transform.Find(name + "/shield").gameObject;
        isX2coinEnabled = GetPlayerCar(name).isx2coin;
    }

    private void DeActivateCar(string name){
        playerCarList.transform.Find(name).gameObject.SetActive(false);
    }

    /// <summary>
    /// DeActivateCar reads CurrentCar, so the old car is hidden before CurrentCar is overwritten
    /// with the menu selection.
    /// </summary>
    public static void ChangeActiveCar() {
        instance.DeActivateCar(CurrentCar);
        instance.ActivateCar(selectedCarInMenu);
        CurrentCar = selectedCarInMenu;
    }

    public static bool IsCarLocked(string name) {
        return instance.carList[name].isLocked;
    }

    public static PlayerCar GetPlayerCar(string name){
        return instance.carList[name];
    }

    public static void UnlockCar(string name) {
        // Activates selectedCarInMenu rather than the name argument.
        ChangeActiveCar();
        instance.carList[name].isLocked = false;
        PlayerPrefs.SetInt(name + "-locked", 0);
        // Runs after the lock flag is cleared because CarGrid.UnlockCar only restores cars that
        // IsCarLocked reports as unlocked.
        CarGrid.UnlockCar();
        UIController.TotalCarsUnlocked++;
    }

    /// <summary>
    /// Returns the first locked car in unlockOrder after index 0. Returns null when none is locked.
    /// </summary>
    public static string GetTargetCar() {
        // Starts at 1, so 4x4 is never a target. With sedan and station unlocked and orange
        // locked, the loop stops at i = 3 and returns orange. With all cars unlocked, i reaches
        // 20, equals carList.Count, and the method returns null.
        int i = 1;
        while (i < instance.unlockOrder.Length && !instance.carList[instance.unlockOrder[i]].isLocked) {
            i++;
        }
        if (i == instance.carList.Count) {
            return null;
        }
        return instance.unlockOrder[i];
    }
}

/// <summary>
/// Plain per-car record; CarGrid treats a realPrice of 0 as coin-only.
/// </summary>
public class PlayerCar {
    public bool isLocked;
    public float coinPrice;
    public float realPrice;
    public bool isNoAds;
    public bool isx2coin;
    public Color color;
    public PlayerCar(bool isLocked, float coinPrice, float realPrice, bool isNoAds,bool isx2coin, Color color) {
        this.isLocked = isLocked;
        this.coinPrice = coinPrice;
        this.realPrice = realPrice;
        this.isNoAds = isNoAds;
        this.isx2coin = isx2coin;
        this.color = color;
    }
}
