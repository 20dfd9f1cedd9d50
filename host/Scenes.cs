// The start (stands in for the Unity player): the scenes up to robot selection (Splash, BotSelection) and their prefabs.
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
    /// Registers every scene builder of host/ and the prefabs the connection screen loads.
    public static void Register()
    {
        // Builders are registered by the names that SceneManager.LoadScene uses, such as "Splash"
        // in Player.Start.
        EngineHost.RegisterScene("Splash", Splash);
        EngineHost.RegisterScene("BotSelection", BotSelection);
        EngineHost.RegisterScene("HomeScreen", HomeScreen);
        EngineHost.RegisterScene("LevelScreen", LevelScreen);
        EngineHost.RegisterScene("Sub-LevelScreen", SubLevelScreen);
        EngineHost.RegisterScene("CutScene", CutScene);
        EngineHost.RegisterScene("Achievements", Achievements);
        EngineHost.RegisterScene("ActivityScreen", ActivityScreen);
        // The prefabs are built once here, at registration, not on each scene load.
        ConnectingPanel();
        DeviceConnectedPanel();
        DeviceNOTConnectedPanel();
        BluetoothMenuButton();
    }

    /// A plain (non-UI) object under parent.
    static GameObject Child(string name, GameObject parent)
    {
        // Passing false to SetParent keeps the new object's local position and scale. The object
        // has no RectTransform, so show does not list a tree rooted at it.
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static RectTransform Rect(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40, bool active = true)
    {
        // The cast holds because Ui.Obj always creates its object with a RectTransform.
        return (RectTransform)Ui.Obj(name, parent, x, y, w, h, active).transform;
    }

    static AudioClip Clip(string name) { return new AudioClip(name, 1, 1, 44100); }

    /// A popup: an inactive panel with a message.
    static GameObject Popup(string name, Transform parent, string message, out Text text)
    {
        // The panel starts inactive with its message 60 pixels up; callers add their buttons at y
        // -100.
        var p = Ui.Image(name, parent, 0, 0, 600, 300, false).gameObject;
        text = Ui.Text("Message", p.transform, message, 0, 60);
        return p;
    }

    // ---- Splash: the logo animation, and the managers that live across scenes ----

    static void Splash()
    {
        var managers = new GameObject("Managers");
        // Managers stays inactive while every field below is set, and it is activated at the end
        // of Splash together with the battery canvas and the splash canvas.
        managers.SetActive(false);

        var android = Child("AndroidInterface", managers).AddComponent<AndroidInterface>();
        android.gameName = "codemaster";

        var sound = Child("SoundMrg", managers).AddComponent<SoundMrg>();
        sound.BGAudio = Child("BGAudio", sound.gameObject).AddComponent<AudioSource>();
        sound.FXAudio = Child("FXAudio", sound.gameObject).AddComponent<AudioSource>();
        sound.BGAudio.clip = Clip("BGMusic");
        // Both flags are set on the background source, so the music starts on its own and repeats.
        sound.BGAudio.playOnAwake = sound.BGAudio.loop = true;
        sound.buttonClick = Clip("buttonClick");
        sound.oneStar = Clip("oneStar");
        sound.twoStars = Clip("twoStars");
        sound.threeStars = Clip("threeStars");
        sound.extraCredit = Clip("extraCredit");
        sound.snapFX = Clip("snapFX");
        sound.trashSound = Clip("trashSound");
        sound.switchTab = Clip("switchTab");
        sound.executionStart = Clip("executionStart");
        sound.correctCode = Clip("correctCode");
        sound.wrongCode = Clip("wrongCode");
        sound.levelCompleted = Clip("levelCompleted");
        sound.levelFailed = Clip("levelFailed");

        var expressions = Child("Expressions", managers).AddComponent<Expressions>();
        // Ui.Asset throws ArgumentException when the data file is missing, so a missing file stops
        // Splash from being built.
        expressions.motionNull = Ui.Asset("Expressions/motionNull");

        var dashboard = Child("DashboardManager", managers).AddComponent<DashboardManager>();
        dashboard.blankData = Ui.Asset("Analytics/blankData");
        dashboard.uBlank = Ui.Asset("Analytics/uBlank");
        dashboard.dataSet = new AnalyticsData();
        dashboard.localData = new AnalyticsData();
        dashboard.uArray = new UserDataArray();
        dashboard.uldata = new UserLevelData();

        PlayArea.AddLevelManager(managers.transform);

        var battery = BatteryCanvas();

        var canvas = Ui.Canvas("Splash");
        var load = Ui.Add<LoadPanel>("LoadPanel", canvas.transform, 0, 0, 1280, 720);
        load.belletixLogo = (RectTransform)Ui.Image("Logo", load.transform, 0, 0, 300, 300).transform;
        load.triangle = (RectTransform)Ui.Image("Triangle", load.transform, 70, 20).transform;
        load.glow = (RectTransform)Ui.Image("Glow", load.transform, 60, 80).transform;
        load.eIText = (RectTransform)Ui.Text("Title", load.transform, "Code Master", 0, -32).transform;

        // Activation order is managers, then battery canvas, then splash canvas.
        managers.SetActive(true);
        battery.SetActive(true);
        canvas.SetActive(true);
    }

    /// The battery indicator and the battery / robot-lost popups (BatteryCam keeps them across scenes).
    static GameObject BatteryCanvas()
    {
        // Ui.Canvas returns an inactive canvas, so this one stays hidden until Splash activates
        // it.
        var canvas = Ui.Canvas("BatteryCanvas");
        var cam = canvas.AddComponent<BatteryCam>();

        var indicator = Ui.Add<BatteryIndiactor>("BatteryIndicator", canvas.transform, 560, 320, 100, 40);
        indicator.border = Ui.Image("Border", indicator.transform, 0, 0, 100, 40);
        indicator.backFill = Ui.Image("BackFill", indicator.transform, 0, 0, 90, 30);
        indicator.status = Ui.Image("Status", indicator.transform, 0, 0, 90, 30);
        // Only the exclamation mark starts hidden; the border, backfill and status images are
        // active.
        indicator.exclamation = Ui.Image("Exclamation", indicator.transform, 0, 0, 20, 30, false);
        indicator.batteryHigh = new Color32(80, 200, 80, 255);
        indicator.batteryLow = new Color32(220, 50, 50, 255);
        indicator.anim = indicator.gameObject.AddComponent<Animator>();
        cam.BatteryIndicator = indicator.gameObject;

        var low = Ui.Add<BatteryLowScreen>("LowBattery", canvas.transform, 0, 0, 600, 300, false);
        // The bot names contain a space, which works because Arg rejoins path words with spaces,
        // as in "click Red Bot".
        var red = Ui.Image("Red Bot", low.transform, 0, 40, 200, 200);
        red.gameObject.AddComponent<battery_behavior>();
        Ui.Text("Text", red.transform, "Robot battery is low. Please charge your robot.");
        var green = Ui.Image("Green Bot", low.transform, 0, 40, 200, 200);
        green.gameObject.AddComponent<battery_behavior>();
        Ui.Text("Text", green.transform, "Robot battery is fine.");
        low.redBot = (RectTransform)red.transform;
        low.greenBot = (RectTransform)green.transform;
        Ui.Button("OK", low.transform, low.OnOk, "OK", 0, -100);
        cam.lowBattry = low.gameObject;

        var lost = Popup("RobotDisconnected", canvas.transform, "Robot disconnected. Please check your robot.", out _);
        // This OK closes the popup directly in a lambda rather than through a component method.
        Ui.Button("OK", lost.transform, () => lost.SetActive(false), "OK", 0, -100);
        cam.RobotDiscon = lost;

        cam.shield = Ui.Image("Shield", canvas.transform, 0, 0, 1280, 720, false).gameObject;
        return canvas;
    }

    // ---- BotSelection: login gate, robot search and list, update check, connection ----

    static void BotSelection()
    {
        // Like every canvas from Ui.Canvas, this one starts inactive and is shown at the end,
        // after all the screen's fields are set.
        var canvas = Ui.Canvas("BotSelection");
        var screen = Ui.Add<BluetoothConnectionScreen>("BluetoothScreen", canvas.transform, 0, 0, 1280, 720);
        var t = screen.transform;
        screen.defaultRim = Ui.Asset("Expressions/defaultRim");

        var searching = Ui.Obj("SearchingPanel", t, 0, 0, 1280, 720, false);
        Ui.Text("Text", searching.transform, "Searching for robots...");
        AddLoader(searching.transform);
        screen.searchingDevicePanel = searching;

        var list = Ui.Add<BluetoothDeviceListPanel>("DeviceListPanel", t, 0, 0, 1280, 720, false);
        Ui.Text("Title", list.transform, "Choose your robot", 0, 300);
        list.content = Rect("Content", list.transform, 0, 100, 400, 400);
        // The list panel and the screen share one Content transform, so anything the screen adds
        // there appears inside the list.
        screen.deviceListContent = list.content;
        Ui.Button("Refresh", list.transform, list.OnClick_RefreshDeviceListButton, "Refresh", 400, -250);
        list.backButton = Ui.Button("Back", list.transform, list.OnClick_BackButton, "Back", -500, 300).gameObject;
        list.loadingText = Ui.Text("LoadingText", list.transform, "Loading...", 0, -200).gameObject;
        // Ui.Text creates the text active, so it is turned off here.
        list.loadingText.SetActive(false);
        var compat = Ui.Image("Compatibility", list.transform, -400, -250, 80, 40);
        Ui.Text("Label", compat.transform, "Bluetooth compatibility", 0, 40);
        var bt = compat.gameObject.AddComponent<BTCompatibility>();
        bt.On = Ui.Sprite("toggleOn");
        bt.Off = Ui.Sprite("toggleOff");
        list.mBTCompatibility = bt;
        list.isAndroid = true;
        screen.deviceListPanel = list.gameObject;

        var login = Popup("ParentalLogin", t, "Please ask your parent to log in in the app first.", out _);
        Ui.Button("OK", login.transform, screen.OnClickOkExit, "OK", 0, -100);
        screen.parentalLogin = login;

        var enable = Popup("EnableGame", t, "Please enable the game in the app.", out _);
        Ui.Button("OK", enable.transform, screen.OnExit, "OK", 0, -100);
        screen.enableGame = enable;

        var update = Popup("MandatoryUpdate", t, "A new version of the robot's software is required.", out _);
        var download = Ui.Add<DownloadPanel>("DownloadPanel", update.transform, 0, 0, 600, 300, false);
        download.downloadedImage = Ui.Image("Image", download.transform, 0, 60, 80, 80);
        download.downloadingSlider = Ui.Slider("Progress", download.transform, null, 0, 0);
        download.downloadingText = Ui.Text("Status", download.transform, "Downloading...", 0, -60);
        Ui.Button("Update", update.transform, () =>
        {
            download.gameObject.SetActive(true);
            AndroidInterface.INSTANCE.StartUpdateProcess();
        }, "Update", -100, -100);
        Ui.Button("Exit", update.transform, screen.GameUpdate, "Exit", 100, -100);
        screen.mandetoryUpdate = update;

        var loader = Ui.Obj("LoaderPanel", t, 0, 0, 1280, 720, false);
        AddLoader(loader.transform);
        screen.loaderPanel = loader;

        screen.noDeviceFound = Popup("NoDeviceFound", t, "No robot found.", out _);

        // Prefab returns null rather than throwing when nothing of that name loads as a
        // GameObject.
        screen.bluetoothMenuButtonPrefab = Prefab("BluetoothMenuButton");

        // The dropdown robot picker beside the list (SelectBot finds the scene's only Dropdown).
        var picker = Ui.Add<SelectBot>("RobotPicker", canvas.transform, 0, -330, 1280, 60);
        var dropdown = Ui.Dropdown("BotList", picker.transform, null, -300, 0);
        // The listener is added after the dropdown exists so that the closure can pass the
        // dropdown itself to OnBotSelected.
        dropdown.onValueChanged.AddListener(_ => picker.OnBotSelected(dropdown));
        picker.connectingBot = Ui.Text("Message", picker.transform, "", 0, 40);
        picker.refreshButton = Ui.Button("FindRobots", picker.transform, picker.RefreshRobotList, "Find robots", 0, 0).gameObject;
        // Connect starts hidden; only Find robots is on screen at first.
        picker.connectButton = Ui.Button("Connect", picker.transform, () => picker.OnConnect(dropdown), "Connect", 200, 0, false).gameObject;

        // Gets the web service's address from the app once the robot screen is up (a root: it keeps itself).
        var analytics = new GameObject("FAnalytics");
        // The analytics root is built inactive and switched on after the canvas, so the robot
        // screen is already active when it starts.
        analytics.SetActive(false);
        analytics.AddComponent<FAnalytics>();

        canvas.SetActive(true);
        analytics.SetActive(true);
    }

    static void AddLoader(Transform parent)
    {
        // The loader sits 80 pixels below the parent's centre. Its icon rects carry no Image, so
        // show prints them without a sprite.
        var l = Ui.Add<Loader>("Loader", parent, 0, -80, 80, 80);
        l.loaderIcon = Rect("Icon", l.transform, 0, 0, 80, 80);
        l.loaderIconIn = Rect("IconIn", l.transform, 0, 0, 40, 40);
        l.textMsg = Ui.Text("Text", l.transform, "Please wait...", 0, -60).gameObject;
    }

    static GameObject Prefab(string name)
    {
        return Resources.Load(name) as GameObject;
    }

    // ---- prefabs (under EngineHost.PrefabRoot) ----

    static GameObject NewPrefab(string name, float w = 1280, float h = 720)
    {
        // Prefabs are parented under EngineHost.PrefabRoot and registered by object name, the same
        // name Prefab passes to Resources.Load for the menu button.
        var go = Ui.Obj(name, EngineHost.PrefabRoot.transform, 0, 0, w, h);
        EngineHost.RegisterPrefab(go);
        return go;
    }

    static void ConnectingPanel()
    {
        var p = NewPrefab("ConnectingPanel");
        Ui.Text("Text", p.transform, "Connecting to your robot...");
        AddLoader(p.transform);
    }

    static void DeviceConnectedPanel()
    {
        var p = NewPrefab("DeviceConnectedPanel");
        p.AddComponent<DeviceConnectedPanel>();
        var robot = Ui.Image("Robot", p.transform, 0, 0, 300, 300);
        robot.gameObject.AddComponent<Animator>();
        Ui.Text("Text", robot.transform, "Robot connected!", 0, -200);
    }

    static void DeviceNOTConnectedPanel()
    {
        var p = NewPrefab("DeviceNOTConnectedPanel");
        var panel = p.AddComponent<DeviceNOTConnectedPanel>();
        // The panel is given a reference to its own root object.
        panel.parent = p;
        Ui.Text("Text", p.transform, "Could not connect to the robot.", 0, 100);
        Ui.Button("Back", p.transform, panel.OnClick_BackButton_DeviceNotConnected, "Back", -150, -100);
        Ui.Button("TryAgain", p.transform, panel.OnClick_TryAgainButton_DeviceNotConnected, "Try again", 150, -100);
    }

    static void BluetoothMenuButton()
    {
        var p = NewPrefab("BluetoothMenuButton", 400, 60);
        // The Image and Button sit on the prefab root, so a click on the root or on any child
        // without a handler reaches OnClick_MenuButton.
        p.AddComponent<Image>().sprite = Ui.Sprite("BluetoothMenuButton");
        var b = p.AddComponent<Button>();
        var m = p.AddComponent<BluetoothMenuButton>();
        b.onClick.AddListener(m.OnClick_MenuButton);
        m.menuIcon = Ui.Image("Icon", p.transform, -160, 0, 40, 40);
        m.title = Ui.Text("Title", p.transform, "", 20, 0);
    }
}
