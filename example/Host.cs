// The host: plays the engine's part. It builds the two scenes in code (plain objects with the
// components and references the scripts read; art is blank), plays the frame loop at 60 frames
// to a second of game time and runs the player's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>Starts a run: the project's settings, then scene 0 (the splash), as the engine does.</summary>
    public static void Boot()
    {
        Engine.Reset();
        // Scripts that call LayerMask.NameToLayer("Destructable_Destroyed") get 8; a name missing
        // from Engine.Layers gives -1.
        Engine.Layers["Destructable_Destroyed"] = 8;
        // Build index 0 builds the splash and any other index builds the game. Engine.LoadScene
        // calls this with Engine.loading set, so no component added while building is woken until
        // the whole scene exists.
        Engine.BuildScene = i => { if (i == 0) BuildSplash(); else BuildGame(); };
        // This load runs at once, unlike a script's SceneManager.LoadScene, which waits for the
        // end of a frame. When Boot returns, the splash's Awake and OnEnable have run; Start runs
        // only on the first Engine.Frame.
        Engine.LoadScene(0);
    }

    public static void Wait(float seconds)
    {
        // Plays seconds / FrameTime frames, rounded: 0.5 plays 30 frames and 1.01 plays 61 (60.6
        // rounded). The loop stops early once Application.Quit has set QuitRequested. No extra
        // frame follows, unlike the other commands.
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime) && !Engine.QuitRequested; i++) Engine.Frame();
    }

    /// <summary>Runs one command line; every command but wait then plays one frame.</summary>
    public static string Run(string line)
    {
        // Runs of spaces are skipped. A blank line gives an empty array, whose FirstOrDefault is
        // null, so it only reports the screen and plays no frame.
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a.FirstOrDefault())
        {
            case null: return Screen();
            // The invariant culture makes "0.5" parse the same on every machine's locale.
            case "wait": Wait(float.Parse(a[1], CultureInfo.InvariantCulture)); return Screen();
            // The usage is "click Object Message [int]". Every component on the object that has a
            // method of that name is called. The optional integer is passed only to methods that
            // take a parameter. A missing part throws, and Program prints the error.
            case "click": Active(a[1]).SendMessage(a[2], a.Length > 3 ? int.Parse(a[3]) : null); break;
            // The key is added to the pressed set. Input.GetKeyDown sees it only during the next
            // Engine.Frame, which Run plays straight after.
            case "key": Engine.Press(Enum.Parse<KeyCode>(a[1])); break;
            case "drive":
            case "leave":
                // Takes the first active PlayerCar whose controller has its engine running. First
                // throws when there is none, for example on the main menu before a level has
                // started.
                var car = Object.FindObjectsOfType<PE_Car>().First(c => c.CompareTag("PlayerCar") && c.CarController.engineRunning);
                var marker = Active(a[1]);
                car.transform.position = marker.transform.position + (a[0] == "drive" ? Vector3.zero : new Vector3(0, 0, 10));
                car.GetComponent<Rigidbody>().velocity = Vector3.zero;
                marker.SendMessage(a[0] == "drive" ? "OnTriggerEnter" : "OnTriggerExit", car.GetComponent<Collider>());
                break;
            case "hit":
                var speed = float.Parse(a[2], CultureInfo.InvariantCulture);
                // The speed becomes the x of relativeVelocity, so "hit Cone1 12" gives a collision
                // whose relativeVelocity.magnitude is 12.
                Active(a[1]).SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(speed, 0, 0) });
                break;
            // The value is stored as text. PlayerPrefs.GetInt later reads it only if it parses as
            // an integer; otherwise GetInt returns its default.
            case "pref": PlayerPrefs.SetString(a[1], a[2]); break;
            // The words after the command become fields, split at the first '='. "push title=Hi
            // body" gives {title: "Hi", body: null}, and "a=b=c" gives key a with value "b=c". A
            // repeated key makes ToDictionary throw. Nothing happens if no listener has
            // subscribed.
            case "push": NativeGCMAgent.OnNotificationReceived?.Invoke(Fields(a)); break;
            case "tap": NativeNotificationAgent.OnNotificationClicked?.Invoke(Fields(a)); break;
            default: throw new ArgumentException("unknown command: " + a[0]);
        }
        // One frame after each command lets Start, Update and due coroutines react before the
        // screen is reported.
        Engine.Frame();
        return Screen();
    }

    /// <summary>
    /// Only objects active in the hierarchy can be found, so hidden menus cannot be clicked. When
    /// several objects share a name (each level button has a "LevelLock"), the first one created
    /// wins.
    /// </summary>
    static GameObject Active(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);

    static Dictionary<string, string> Fields(string[] a) =>
        a.Skip(1).Select(f => f.Split('=', 2)).ToDictionary(f => f[0], f => f.Length > 1 ? f[1] : null);

    /// <summary>The Canvas's active children, then, once the game scene runs, the gold and the level.</summary>
    public static string Screen()
    {
        var canvas = GameObject.Find("Canvas")?.transform;
        // Lists the Canvas's direct children in the order they were created. A child is shown by
        // its own activeSelf flag, not by activeInHierarchy.
        var shown = Enumerable.Range(0, canvas?.childCount ?? 0).Select(canvas.GetChild).Where(c => c.gameObject.activeSelf);
        var text = "screen: " + string.Join(",", shown.Select(c => c.name));
        var pm = Object.FindObjectOfType<PE_ParkingManager>();
        // Gold and level are added only while a PE_ParkingManager is active, which is the game
        // scene and not the splash.
        return pm == null ? text : text + " | gold " + Object.FindObjectOfType<PE_GameManager>().Gold + " | level " + pm.CurrentLevel;
    }

    static GameObject Child(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        // The parent is set before SetActive, so an object built inactive counts as inactive in
        // its own hierarchy right away.
        g.transform.parent = parent?.transform;
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new() =>
        Child(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Positions are world positions, and children do not follow their parent, so every child that
    /// needs a place gets one of its own.
    /// </summary>
    static T At<T>(T c, float x, float y, float z) where T : Component
    {
        c.transform.position = new Vector3(x, y, z);
        return c;
    }

    static GameObject Fader(GameObject canvas)
    {
        var fader = Child("Fader", canvas);
        fader.AddComponent<Image>().color = Color.black;
        fader.AddComponent<ScreenFader>();
        return fader;
    }

    // Scene 0: the splash, with the push and notification listeners.
    static void BuildSplash()
    {
        // The splash canvas is named "Canvas" so that Screen finds it and lists the Fader.
        Fader(new GameObject("Canvas"));
        Add<MoveToGameScene>("SceneLoader");
        Add<NativeGCMListener>("PushListener");
        Add<NativeNotificationListener>("NotificationListener");
    }

    // Scene 1: the game.
    static void BuildGame()
    {
        var canvas = new GameObject("Canvas");
        var mainMenuUI = Child("MainMenuUI", canvas);
        Add<Image>("HouseAd", mainMenuUI).gameObject.AddComponent<HouseAdsScaler>();
        // The garage and in-game UI start inactive, so their components wake only when a script
        // shows them.
        var garageUI = Child("GarageUI", canvas, false);
        var inGameUI = Child("InGameUI", canvas, false);

        var pm = Add<PE_ParkingManager>("ParkingManager");
        pm.InGameUI = inGameUI;
        pm.GoldAmount = Add<Text>("Gold", inGameUI);
        pm.Controls = Child("Controls", canvas);
        pm.Menu_PauseGame = Child("Menu_PauseGame", canvas);
        pm.Menu_LevelFinished = Child("Menu_LevelFinished", canvas);
        pm.Menu_LevelFailed = Child("Menu_LevelFailed", canvas);
        pm.Menu_GameFinished = Child("Menu_GameFinished", canvas);
        pm.Menu_LevelSelection = Child("Menu_LevelSelection", canvas);
        // Each level-selection button gets a child named "LevelLock".
        foreach (var n in new[] { "Level1", "Level2" })
            Child("LevelLock", Add<PE_LevelSelectionButton>(n, pm.Menu_LevelSelection).gameObject);
        pm.ShowGoldAmount = At(Child("ShowGoldAmount", canvas).transform, 300, 200, 0).gameObject;
        Add<Text>("GoldAmountTxt", pm.ShowGoldAmount);
        pm.ParkingTimer = Child("ParkingTimer", canvas, false);
        // The fill circle starts empty.
        Add<Image>("FillCircle", pm.ParkingTimer).fillAmount = 0;
        pm.DirectionArrow = At(Add<PE_DirectionArrow>("DirectionArrow", canvas), 0, 5, 0).gameObject;
        // The twenty coins, Coin1 to Coin20, start hidden. Each one's Awake runs when
        // StartCoinEffect first activates it, by which time PE_GameManager exists.
        pm.GoldCoins = Enumerable.Range(1, 20).Select(i => Add<PE_GoldCoin>("Coin" + i, canvas, false)).ToArray();
        Fader(canvas);

        var camera = Child("Main Camera");
        // The tag lets Camera.main find this camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<RCC_CameraOrbit>();
        Add<PE_GameManager>("GameManager").RCC_Cam = camera.AddComponent<RCC_Camera>();

        var sm = Add<PE_SoundManager>("SoundManager");
        sm.MusicSource = sm.gameObject.AddComponent<AudioSource>();
        sm.SoundSource = sm.gameObject.AddComponent<AudioSource>();
        sm.ParkingTimerSource = sm.gameObject.AddComponent<AudioSource>();
        sm.ParkingTimerSource.clip = new AudioClip { name = "ParkingTimer" };
        // Every public AudioClip field of PE_SoundManager gets a clip named after the field
        // without "Sound_". A field named Sound_X therefore logs "Sound: X" when played.
        foreach (var f in typeof(PE_SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(sm, new AudioClip { name = f.Name.Replace("Sound_", "") });

        var menu = Child("MainMenu");
        menu.AddComponent<PE_MainMenu>().MainMenuUI = mainMenuUI;
        var garage = menu.AddComponent<PE_Garage>();
        garage.GarageUI = garageUI;
        garage.GoldText = Add<Text>("GarageGold", garageUI);
        // The single garage car is named "Car", like the prefab registered in BuildCarPrefab.
        // PlayerPrefs "SelectedCar" must stay 0, or PE_Garage indexes past this array.
        garage.Cars = new[] { Child("Car", null, false) };
        garage.OrbitCamStartPos = At(Child("OrbitCamStartPos").transform, 0, 2, -6);

        Add<AdsHandler>("AdsHandler");
        Add<GoogleAnalyticsV4>("GoogleAnalyticsV4");
        // Each cone is a PE_Destructable with its own Rigidbody, 10 units ahead at x = 5 and x =
        // -5.
        At(Add<PE_Destructable>("Cone1"), 5, 0, 10).gameObject.AddComponent<Rigidbody>();
        At(Add<PE_Destructable>("Cone2"), -5, 0, 10).gameObject.AddComponent<Rigidbody>();
        Add<PE_Rotate>("Spinner").Rotation = new Vector3(0, 1, 0);
        Add<RotateObject>("Turntable");
        Add<PE_UIShaker>("Shaker");
        Add<TurkeyShaker>("Turkey");
        At(Add<PE_LookAtCamera>("Billboard"), 10, 0, 10);

        // The car prefab is built here but taken out of the scene at its end, so it never wakes or
        // updates.
        BuildCarPrefab();
        // The truck is also tagged PlayerCar. "drive" and "leave" tell it apart from the player
        // car only by whose engine is running.
        var truck = At(Vehicle("Truck"), 120, 0, 0);
        var trailer = At(Child("Trailer", truck.gameObject).transform, 120, 0, -10);
        truck.Trailer = trailer;
        trailer.gameObject.AddComponent<Rigidbody>();
        // The joint ties the trailer's Rigidbody to the truck's.
        trailer.gameObject.AddComponent<ConfigurableJoint>().connectedBody = truck.GetComponent<Rigidbody>();
        Child("TrailerRamp", trailer.gameObject);
        Add<BoxCollider>("TrailerFloorCollider", trailer.gameObject);
        Add<BoxCollider>("TrailerSideLeft", trailer.gameObject).tag = "TrailerColliders";
        Add<BoxCollider>("TrailerSideRight", trailer.gameObject).tag = "TrailerColliders";

        var l1 = Level(1, "Spawn", "Spot", "Finish");
        var l2 = Level(2, "Spawn", "Return", "Load", "Finish");
        l2.StartCar = truck;
        // With includeInactive, the order is the level object and then its children in creation
        // order. The level object holds no PE_LevelEvent, so events[0..3] are L2_Spawn, L2_Return,
        // L2_Load and L2_Finish.
        var events = l2.GetComponentsInChildren<PE_LevelEvent>(true);
        events[1].SwitchToPlayerCar = true;
        events[2].SwitchToCar = truck;
        events[2].SetParent = trailer;
        pm.Levels = new[] { l1, l2 };
    }

    // A level: markers named L{n}_{marker}, from Spawn through each spot to the Finish.
    static PE_Level Level(int n, params string[] markers)
    {
        var level = Add<PE_Level>("L" + n);
        // Level n's markers sit at x = n * 100, 30 apart along z. For example, L2_Load (index 2)
        // is at (200, 0, 60).
        var events = markers.Select((m, i) => At(Add<PE_LevelEvent>("L" + n + "_" + m, level.gameObject), n * 100, 0, i * 30)).ToArray();
        for (int i = 0; i < events.Length; i++)
        {
            events[i].gameObject.AddComponent<MeshRenderer>();
            // The first marker is the Spawn, the last is the Finish and any between them are
            // ActivateNext. A level with two markers has no ActivateNext.
            events[i].States = i == 0 ? PE_LevelEvent.LeStates.Spawn : i == events.Length - 1 ? PE_LevelEvent.LeStates.Finish : PE_LevelEvent.LeStates.ActivateNext;
            // ElementAtOrDefault gives the last marker a null NextSpot instead of throwing.
            events[i].NextSpot = events.ElementAtOrDefault(i + 1);
        }
        level.Spawn = events[0];
        return level;
    }

    static PE_Car Vehicle(string name)
    {
        var car = Add<PE_Car>(name);
        car.tag = "PlayerCar";
        car.gameObject.AddComponent<RCC_CarControllerV3>();
        car.gameObject.AddComponent<Rigidbody>();
        car.gameObject.AddComponent<BoxCollider>();
        return car;
    }

    static MeshRenderer Blank(GameObject g, int materials)
    {
        var r = g.AddComponent<MeshRenderer>();
        // Each slot gets its own new Material, so changing one renderer's material never changes
        // another's.
        r.sharedMaterials = Enumerable.Range(0, materials).Select(i => new Material("White")).ToArray();
        return r;
    }

    // The project's Resources: the car prefab "Car", painted from the saved customisation.
    static void BuildCarPrefab()
    {
        var car = Vehicle("Car");
        car.Customizable_Paint = car.Customizable_Glass = car.Customizable_Wheels = true;
        // The glass is the second of the body's two materials.
        car.GlassMaterialIndex = 1;
        car.CarBody = Child("Body", car.gameObject);
        Blank(car.CarBody, 2);
        var wheels = new[] { "FL", "FR", "RL", "RR" }.Select(w =>
        {
            var wheel = Add<PE_CarWheel>("Wheel_" + w, car.gameObject);
            wheel.Wheels = Enumerable.Range(0, 2).Select(i => Blank(Child("Wheel_" + w + "_" + i, wheel.gameObject), 1).gameObject).ToArray();
            return wheel;
        }).ToArray();
        (car.Wheel_FL, car.Wheel_FR, car.Wheel_RL, car.Wheel_RR) = (wheels[0], wheels[1], wheels[2], wheels[3]);
        // Only the front-left wheel collider is built, under a "WheelColliders" child.
        car.GetComponent<RCC_CarControllerV3>().FrontLeftWheelCollider = Add<RCC_WheelCollider>("FL_Collider", Child("WheelColliders", car.gameObject));
        car.gameObject.AddComponent<RCC_CameraConfig>();
        Add<RCC_Chassis>("Chassis", car.gameObject);
        Add<RCC_HoodCamera>("HoodCamera", car.gameObject);
        Add<MeshCollider>("Collider", car.gameObject);
        // This must come last: AddPrefab removes the whole tree from the scene, and
        // Resources.Load("Car", type) then returns it.
        Engine.AddPrefab(car.gameObject);
    }
}
