using System.Linq;
using UnityEngine;

/// <summary>
/// What the scene file holds in Unity: the game's objects under one root, with their components and
/// inspector values. The art is blank. It is the level that Application.LoadLevel builds again.
/// </summary>
public class Scene
{
    public static Scene current;

    public static readonly string[] CarNames =
    {
        "4x4", "sedan", "station", "orange", "ute", "truck", "mail", "family", "cop", "tow", "dumptruck", "milk",
        "rubbish", "swat", "fire", "old1", "apc", "old2", "forklift", "troop"
    };

    static readonly string[] Sounds =
    {
        "engine", "ambiance", "explosion", "coin", "hit1", "hit2", "hit3", "crash", "change_lane", "cark_button",
        "cark", "win2", "win3", "powerup"
    };

    public CarScript car;
    public TrafficManager traffic;
    public UIController ui;
    public CarGrid garage;
    public CarkiFelek wheel;
    public GameObject cark;
    GameObject root = new GameObject("scene");

    public static Scene Load()
    {
        EngineHost.loader = () => current = new Scene();
        EngineHost.Load();
        // The first frame runs before the player can touch anything, as in Unity.
        EngineHost.Frame();
        return current;
    }

    Scene()
    {
        root.SetActive(false);

        GameObject carObject = Make("car", Make("carContainer", root));
        car = carObject.AddComponent<CarScript>();
        carObject.AddComponent<Rigidbody>().isKinematic = true;
        Box(carObject, new Vector3(2, 6, 4));
        GameObject playerCarList = Make("playerCarList", carObject);
        foreach (string name in CarNames)
        {
            GameObject playerCar = Make(name, playerCarList);
            Make("carMesh", playerCar).AddComponent<Animation>();
            Paint(Make("shield", playerCar)).SetActive(false);
            playerCar.SetActive(false);
        }
        // The car itself moves between lanes, under a container that stays at the origin, so that the
        // crash's tween, which is given a world position, moves it where it means to.
        car.carContainer = carObject;
        car.lanes = new float[] { -3, 0, 3 };
        car.laneChangeTime = 0.3f;
        car.startSpeed = 10;
        car.verticalMinSpeed = 30;
        car.verticalMaxSpeed = 30;
        car.speedMaximizeTime = 60;
        car.rotationAngle = 10;
        car.shake1 = 0.5f;
        car.shake2 = 0.3f;
        car.powerUpSpeed = 90;
        car.powerupTime = 3;
        car.whiteScreen = Make("whiteScreen", root);
        car.whiteScreen.SetActive(false);
        car.HighScorePosition = Marker("HighScorePosition");
        car.AverageScorePosition = Marker("AverageScorePosition");
        car.DailyRecordPosition = Marker("DailyRecordPosition");

        GameObject cameraObject = Make("camera", root, new Vector3(0, 5, -10));
        cameraObject.AddComponent<Camera>();
        car.cam = cameraObject.AddComponent<FollowCar>();
        car.cam.car = carObject.transform;

        // CarManager before the garage, so that its Awake runs first.
        CarManager carManager = Make("CarManager", root).AddComponent<CarManager>();
        carManager.playerCarList = playerCarList;
        GameObject grid = Make("garage", root);
        carManager.marketCarList = grid;
        grid.AddComponent<UICenterOnChild>();
        garage = grid.AddComponent<CarGrid>();
        garage.cars = CarNames.Select((name, i) => Paint(Make(name, grid, new Vector3(i * 4, 0, 0)))).ToArray();
        foreach (GameObject garageCar in garage.cars)
        {
            Paint(Make("shadow", garageCar));
        }
        garage.lockedCarMaterial = new Material { color = Color.black };
        garage.realPrice = Label("realPrice", grid);
        garage.coinPrice = Label("coinPrice", grid);
        garage.coinPriceOnly = Label("coinPriceOnly", grid);
        garage.playButton = Make("playButton", grid);
        garage.onlyCoinButton = Make("onlyCoinButton", grid);
        garage.realButton = Make("realButton", grid);
        garage.noadsicon = Make("noadsicon", grid);
        garage.x2coinicon = Make("x2coinicon", grid);

        // Prefabs stay under an inactive holder, out of play, as prefabs are in Unity.
        GameObject prefabs = Make("prefabs", root);
        prefabs.SetActive(false);
        traffic = Make("TrafficManager", root).AddComponent<TrafficManager>();
        traffic.car = car;
        traffic.carPrefabs = new[] { Prefab("TrafficCar", prefabs, new Vector3(2, 2, 4)) };
        traffic.carPrefabs[0].AddComponent<TrafficCar>();
        traffic.coinPrefab = Paint(Prefab("COIN", prefabs, Vector3.one));
        traffic.coinPrefab.AddComponent<CoinScript>();
        traffic.blockerPrefab = Prefab("blocker", prefabs, new Vector3(2, 2, 1));
        traffic.blockerPrefab.AddComponent<TrafficCar>();
        traffic.powerUpPrefab = Prefab("powerUp", prefabs, Vector3.one);
        traffic.powerUpPrefab.AddComponent<PowerUpScript>();
        traffic.speed = 10;
        traffic.trafficDistanceToCar = 100;
        traffic.trafficWidth = 10;
        traffic.forwardCarDistance = 20;
        traffic.carStackSize = 6;
        traffic.coinStackSize = 6;
        traffic.blockerStackSize = 2;
        traffic.powerUpStackSize = 2;
        traffic.minCoinCount = 1;
        traffic.maxCoinCount = 3;
        car.trafficManager = traffic;

        TreeManager trees = Make("TreeManager", root).AddComponent<TreeManager>();
        trees.trees = new[] { Prefab("tree", prefabs, new Vector3(2, 10, 2)) };
        trees.trees[0].AddComponent<TreeDespawner>();
        trees.car = carObject.transform;
        trees.upperSideMinX = 20;
        trees.upperSideMaxX = 40;
        trees.downSideMinX = -40;
        trees.downSideMaxX = -20;
        trees.upperSideMaxZ = trees.downSideMaxZ = 100;
        trees.upperSideMinTreeCount = trees.downSideMinTreeCount = 1;
        trees.upperSideMaxTreeCount = trees.downSideMaxTreeCount = 3;
        trees.outsideOfTheCameraSize = 50;
        trees.firstTreeCreationTime = 1;
        trees.treeCreationInterval = 1;
        trees.treeStackSize = 10;

        GameObject uiObject = Make("UIController", root);
        ui = uiObject.AddComponent<UIController>();
        car.uiController = ui;
        ui.car = car;
        ui.trafficManager = traffic;
        ui.garage = grid;
        ui.scoreLabel = Label("score", uiObject);
        ui.coinLabel = Label("coin", uiObject);
        ui.ticketLabel = Label("ticket", uiObject);
        ui.gameOverPanel = Make("gameOverPanel", uiObject);
        ui.gameOverPanel.SetActive(false);

        // The wheel stands far below the road, in front of the UI camera.
        GameObject uiCamera = Make("uiCamera", root, new Vector3(0, -1000, 0));
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<UICamera>();
        cark = Make("cark", root, new Vector3(0, -1000, 10));
        cark.AddComponent<Rigidbody>();
        Box(cark, new Vector3(300, 300, 1));
        cark.AddComponent<CarkManualRotation>().uiController = ui;
        wheel = Make("CarkiFelek", root).AddComponent<CarkiFelek>();
        wheel.uiController = ui;
        wheel.cark = cark;
        wheel.popupColors = Enumerable.Repeat(Color.white, 8).ToArray();
        GameObject popup = Make("popup", wheel.gameObject);
        popup.transform.localScale = Vector3.zero;
        wheel.popup = popup.AddComponent<UITexture>();
        TweenScale popupTween = popup.AddComponent<TweenScale>();
        popupTween.to = Vector3.one;
        popupTween.duration = 0.3f;
        popupTween.enabled = false;
        for (int i = 0; i < 8; i++)
        {
            Make(i.ToString(), popup).SetActive(false);
        }
        foreach (string giftCar in new[] { "sedan", "station", "orange", "ute", "mail" })
        {
            Make(giftCar, popup.transform.Find("1").gameObject).SetActive(false);
        }
        Make("CoinParticle", popup.transform.Find("2").gameObject).AddComponent<ParticleSystem>();
        ui.carkiFelek = wheel;

        GameObject sounds = Make("SoundManager", root);
        sounds.AddComponent<SoundManager>();
        foreach (string sound in Sounds)
        {
            Make(sound, sounds).AddComponent<AudioSource>();
        }

        GameObject road = Make("RoadManager", root);
        road.AddComponent<RoadManager>().themes = new[] { Paint(Make("theme0", road)), Paint(Make("theme1", road)) };

        root.SetActive(true);
    }

    static GameObject Make(string name, GameObject parent, Vector3 localPosition = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Paint(GameObject go)
    {
        go.AddComponent<MeshRenderer>().material = new Material();
        return go;
    }

    static void Box(GameObject go, Vector3 size)
    {
        go.AddComponent<BoxCollider>().size = size;
    }

    static GameObject Prefab(string name, GameObject holder, Vector3 size)
    {
        GameObject go = Make(name, holder);
        Box(go, size);
        return go;
    }

    static UILabel Label(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<UILabel>();
    }

    GameObject Marker(string name)
    {
        GameObject marker = Make(name, root);
        marker.AddComponent<ParticleSystem>();
        return marker;
    }
}
