/*
 * Drives a scrolling car selection menu. At startup it darkens every locked car with a shared
 * material and keeps each car's own material. It puts that material back once CarManager reports
 * the car unlocked, and it centers the strip on the current car or the next target car. Centering
 * a car enlarges it and switches the play and buy buttons and the price labels to match that car's
 * lock state and prices.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarGrid : MonoBehaviour {
    public GameObject[] cars;
    public Material lockedCarMaterial;
    public UILabel realPrice, coinPrice, coinPriceOnly;
    public GameObject playButton, onlyCoinButton, realButton;
    public GameObject noadsicon, x2coinicon;
    public static CarGrid instance;
    //Material parameters
    public static Dictionary<string,Material> carMaterials = null;

    /// <summary>
    /// One-shot flag: when set, the next CenterCurrentCar centers on CarManager.GetTargetCar()
    /// instead of the current car, then clears itself.
    /// </summary>
    public static bool fromTargetCar = false;

    void Awake(){
        instance = this;
        carMaterials = new Dictionary<string, Material>();
        GetComponent<UICenterOnChild>().onCenter = centered;

        foreach (GameObject go in cars) {
            if (CarManager.IsCarLocked(go.name)) {
                MeshRenderer[] mesh = go.GetComponentsInChildren<MeshRenderer>();
                // This is read before the loop because GetComponentsInChildren can also return the
                // root's own renderer, which the loop would overwrite with the locked material.
                Material carMaterial = go.renderer.material;
                foreach (var mr in mesh) {
                    if (mr.gameObject.name != "shadow") {
                        mr.material = lockedCarMaterial;
                    }
                }
                carMaterials.Add(go.name, carMaterial);
            }
        }
    }

    void OnEnable(){
        Invoke("CenterCurrentCar", 0.1f);
    }

    //This needs to be called everytime a car is unlocked, so that the material of that car isnt black
    public static void UnlockCar(){
        foreach (GameObject go in instance.cars) {
            //If the car was locked at startup and has been unlocked since, start showing its own material
            if (!CarManager.IsCarLocked(go.name) && carMaterials.ContainsKey(go.name)) {
                MeshRenderer[] mesh = go.GetComponentsInChildren<MeshRenderer>();
                foreach (var mr in mesh) {
                    if (mr.gameObject.name != "shadow") {
                        mr.material = carMaterials[go.name];
                    }
                }
            }
        }
        instance.CenterCurrentCar();
    }

    void CenterCurrentCar(){
        foreach (GameObject go in cars) {
            // Same restore loop as UnlockCar, so materials catch up with unlocks made while the
            // menu was disabled.
            if (!CarManager.IsCarLocked(go.name) && carMaterials.ContainsKey(go.name)) {
                MeshRenderer[] mesh = go.GetComponentsInChildren<MeshRenderer>();
                foreach (var mr in mesh) {
                    if (mr.gameObject.name != "shadow") {
                        mr.material = carMaterials[go.name];
                    }
                }
            }
        }


        if (fromTargetCar) {
            fromTargetCar = false;
            // The child is found by the car's name, so each car object must be named exactly as
            // its key in CarManager.
            GetComponent<UICenterOnChild>().CenterOn(transform.Find(CarManager.GetTargetCar()));
        }
        else {
            GetComponent<UICenterOnChild>().CenterOn(transform.Find(CarManager.CurrentCar));
        }
    }

    /// <summary>
    /// Called by UICenterOnChild with the newly centered child: it resets every car to scale 1,
    /// grows this one to 1.5 over 0.2 s and records it as the menu selection.
    /// </summary>
    public void centered(GameObject go){
        foreach (GameObject obj in cars) {
            TweenScale.Begin(obj, 0.2f, Vector3.one).method = UITweener.Method.EaseOut;
        }
        TweenScale.Begin(go, 0.2f, Vector3.one * 1.5f).method = UITweener.Method.EaseOut;

        CarManager.selectedCarInMenu = go.name;
        PlayerCar car = CarManager.GetPlayerCar(go.name);
        if (!car.isLocked) {
            playButton.SetActive(true);
            onlyCoinButton.SetActive(false);
            realButton.SetActive(false);
        }
        else {
            // A zero real price means coin-only; e.g. sedan (coin 100, real 0) shows the coin-only
            // button reading 100, while truck (coin 500, real 1) shows the real-money button.
            if (car.realPrice == 0) {
                playButton.SetActive(false);
                onlyCoinButton.SetActive(true);
                realButton.SetActive(false);
                coinPriceOnly.text = car.coinPrice.ToString();
            }
            else {
                playButton.SetActive(false);
                onlyCoinButton.SetActive(false);
                realButton.SetActive(true);
                // Uses the store's price string for this car name once IAP is ready, else the raw
                // numeric price.
                realPrice.text = IAPManager.IAPReady ? IAPManager.prices[go.name] : car.realPrice.ToString();
                coinPrice.text = car.coinPrice.ToString();
            }
        }

        x2coinicon.SetActive(car.isx2coin);
        noadsicon.SetActive(car.isNoAds);
    }

    void Update(){

    }

}
