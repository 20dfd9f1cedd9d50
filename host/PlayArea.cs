// The start (stands in for the Unity player): the play area (DemoScene), the block prefabs and the level data holder.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the play scene, DemoScene, and the block prefabs it uses, and loads level data into a
/// LevelManager. Register builds the prefabs first and then registers the scene, so DemoScene and
/// its drawers can look blocks up by type name. AddLevelManager reads limits from JSON and fills
/// the per-chapter and per-activity asset arrays while the object is still inactive.
/// </summary>
public static class PlayArea
{
    /// Drive drawer blocks, then light drawer blocks (each drawer lists its prefabs in this order).
    static readonly string[] DriveBlocks = { "move", "turn", "controls_repeat_ext" };
    /// <summary>
    /// Slots count from 0 in each array separately, so "move" and "light" both take slot 0 in their
    /// own drawer.
    /// </summary>
    static readonly string[] LightBlocks = { "light", "light_pattern_color", "play_stickers", "play_emoticons" };
    /// <summary>
    /// Each drawer is built at this place, and Prefab uses it when placing copies.
    /// </summary>
    static readonly Vector2 DrawerPos = new Vector2(-480, 0);          // both drawers open in one place
    /// <summary>
    /// Loop blocks are twice as tall as the other blocks (120 against 60).
    /// </summary>
    const float BlockW = 200, BlockH = 60, LoopH = 120;

    /// <summary>
    /// Static, so the prefabs outlive any single scene build; keys are block type names.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Serializable so JsonUtility can fill it; levels is flat with ten entries per chapter, and
    /// activities has one entry per activity.
    /// </summary>
    [Serializable]
    public class Limits { public int[] levels; public int[] activities; }

    /// <summary>
    /// The prefabs must exist before DemoScene can run, since its Prefabs lookups read the
    /// dictionary.
    /// </summary>
    public static void Register()
    {
        BuildPrefabs();
        EngineHost.RegisterScene("DemoScene", DemoScene);
    }

    // ---- level data: LevelManager with xmlSolHelper (per chapter) and activityHelper (per activity) ----

    /// The LevelManager under parent (a root kept across scenes), its data set before it wakes.
    public static GameObject AddLevelManager(Transform parent)
    {
        var go = new GameObject("LevelManager");
        // The object stays inactive while its components are added, so LevelManager's Awake does
        // not run until its data is set and the object is activated at the end.
        go.SetActive(false);
        // With a null parent the object stays at the scene root.
        if (parent != null)
            go.transform.SetParent(parent, false);
        var sol = go.AddComponent<xmlSolHelper>();
        var act = go.AddComponent<activityHelper>();
        var lm = go.AddComponent<LevelManager>();
        lm.chapterData = Ui.Asset("Levels/chapters");
        lm.activityData = Ui.Asset("Levels/activities");
        lm.solHelper = sol;
        lm.actHelper = act;

        var limits = JsonUtility.FromJson<Limits>(Ui.Asset("Levels/limits").text);
        // One present asset is shared by every level and activity.
        var present = Ui.Asset("Levels/present");
        sol.allChapterData = new List<ChapterDataAsset>();
        // The chapter count is levels.Length / 10 using integer division: 50 entries give 5
        // chapters, 55 still give 5 with the last five ignored, and fewer than 10 give none.
        for (int c = 1; c <= limits.levels.Length / 10; c++)
        {
            // One toolbox per chapter, shared by its ten levels.
            var toolbox = Ui.Asset("Levels/ch" + c + "_toolbox");
            var d = new ChapterDataAsset
            {
                Present = new TextAsset[10], Solution = new TextAsset[10], ToolBox = new TextAsset[10],
                mapSprite = new Sprite[10], maxBlockLimit = new int[10]
            };
            for (int l = 1; l <= 10; l++)
            {
                d.Present[l - 1] = present;
                d.ToolBox[l - 1] = toolbox;
                d.Solution[l - 1] = Ui.Asset("Levels/ch" + c + "_level" + l);
                d.mapSprite[l - 1] = Ui.Sprite("Map " + c + "-" + l);
                // Chapter c, level l reads index (c - 1) * 10 + l - 1; chapter 2, level 3 reads
                // limits.levels[12].
                d.maxBlockLimit[l - 1] = limits.levels[(c - 1) * 10 + l - 1];
            }
            sol.allChapterData.Add(d);
        }
        int n = limits.activities.Length;
        act.activity_present = new TextAsset[n];
        act.activity_solution = new TextAsset[n];
        act.activity_tool = new TextAsset[n];
        act.activity_maps = new Sprite[n];
        // The JSON array itself is assigned, so activity n's block limit is limits.activities[n -
        // 1].
        act.activity_maxCount = limits.activities;
        for (int a = 1; a <= n; a++)
        {
            act.activity_present[a - 1] = present;
            act.activity_solution[a - 1] = Ui.Asset("Levels/activity" + a);
            // Activity a borrows chapter a's toolbox, so "Levels/ch{a}_toolbox" must exist for
            // every activity number.
            act.activity_tool[a - 1] = Ui.Asset("Levels/ch" + a + "_toolbox");
            act.activity_maps[a - 1] = Ui.Sprite("Activity Map " + a);
        }
        // Activation runs Awake on the components now that their fields are filled.
        go.SetActive(true);
        return go;
    }

    // ---- block prefabs, named by block type ----

    static void BuildPrefabs()
    {
        // The build is skipped while the "move" prefab still exists; Unity's overloaded null check
        // also catches a destroyed one, which triggers a full rebuild.
        if (prefabs.TryGetValue("move", out var old) && old != null)
            return;
        prefabs.Clear();
        for (int i = 0; i < DriveBlocks.Length; i++)
            prefabs[DriveBlocks[i]] = Prefab(DriveBlocks[i], i);
        for (int i = 0; i < LightBlocks.Length; i++)
            prefabs[LightBlocks[i]] = Prefab(LightBlocks[i], i);
    }

    /// GameToolBox parents a copy keeping its world place, then scales its local position by
    /// 0.015; the prefab's place is chosen so the copy lands in its slot of the drawer.
    static GameObject Prefab(string type, int slot)
    {
        // Worked example for slot 0: inDrawer is (-100, 240); dividing by 0.015 gives (-6666.7,
        // 16000), adding DrawerPos gives (-7146.7, 16000), and multiplying by 0.014 gives about
        // (-100.05, 224). Slot 1 lands at y of about 149.3.
        var go = Block(type, EngineHost.PrefabRoot.transform);
        var inDrawer = new Vector2(-100, 240 - 80 * slot);
        go.transform.localPosition = (Vector3)((DrawerPos + inDrawer / 0.015f) * 0.014f);
        EngineHost.RegisterPrefab(go);
        return go;
    }

    /// A block: top-left pivot (the snap anchors sit on its edges), BlockData with its data files,
    /// Block1 for dragging, the children the scripts find, and DropDownGenerator opening its popup.
    static GameObject Block(string type, Transform parent)
    {
        // Only these two type names change the shape: loop sets the height and LoopPoint, and
        // start skips dragging and options.
        bool loop = type == "controls_repeat_ext", start = type == "start_block";
        var go = Ui.Obj(type, parent, 0, 0, BlockW, loop ? LoopH : BlockH);
        ((RectTransform)go.transform).pivot = new Vector2(0, 1);
        go.AddComponent<Image>().sprite = Ui.Sprite(type);
        go.AddComponent<ContentSizeFitter>();
        go.AddComponent<HorizontalLayoutGroup>();
        var data = go.AddComponent<BlockData>();
        // Data files are named by type, for example "Blocks/move" and "Blocks/move_default"; only
        // the start block reads start_connections.
        data.blockJson = Ui.Asset("Blocks/" + type);
        data.blockXML = Ui.Asset("Blocks/" + type + "_default");
        data.properties = Ui.Asset(start ? "Blocks/start_connections" : "Blocks/statement_connections");
        data.isLoopBlock = loop;
        var t = go.transform;
        Ui.Text("Text", t, Title(type), 40, -20);          // child 0: the title
        // The start block returns here, so it gets no Block1 and no DropDownGenerator.
        if (start)
            return go;
        go.AddComponent<Block1>();
        switch (type)
        {
            case "move":
            case "turn":
                // Default labels: move shows "Forward" and "1 Step", turn shows "Right" and "90
                // Degrees".
                Option("MoveType", t, type == "move" ? "Forward" : "Right", 100, -20);
                Option("MoveSteps", t, type == "move" ? "1 Step" : "90 Degrees", 160, -20);
                break;
            case "light":
                // The Arrow is nested inside the color image rather than directly under the block.
                Ui.Image("Arrow", Ui.Image("color", t, 120, -30, 40, 40).transform, 20, 0, 10, 10);
                break;
            case "light_pattern_color":
                Ui.Image("Arrow", Ui.Image("color", t, 100, -30, 40, 40).transform, 20, 0, 10, 10);
                var pattern = Ui.Image("Pattern", t, 160, -30, 60, 40).transform;
                Ui.Text("patternText", pattern, "Solid");
                Ui.Image("Arrow", pattern, 30, 0, 10, 10);
                break;
            case "play_stickers":
            case "play_emoticons":
                // Stickers default to "Star" and emoticons to "Happy".
                Ui.Text("ExpValue", Ui.Image("Image", t, 140, -30, 60, 40).transform, type == "play_stickers" ? "Star" : "Happy");
                break;
            case "controls_repeat_ext":
                // Repeat starts at "2", and LoopPoint is stored in BlockData for this block type
                // only.
                Ui.Text("times_value", Ui.Image("TIMES", t, 140, -20, 40, 30).transform, "2");
                data.LoopPoint = Ui.Obj("LoopPoint", t, 20, -50, 10, 10).transform;
                break;
        }
        // Added last, after any option children; a type matched by no case still gets its title
        // and this.
        Ui.Add<DropDownGenerator>("DropDown", t, 190, -10, 20, 20);
        return go;
    }

    /// <summary>
    /// Each option is an image holding its label text and an Arrow.
    /// </summary>
    static void Option(string name, Transform block, string label, float x, float y)
    {
        var o = Ui.Image(name, block, x, y, 60, 30).transform;
        Ui.Text("Text", o, label);
        Ui.Image("Arrow", o, 30, 0, 10, 10);
    }

    /// <summary>
    /// Any type not listed falls to "Repeat", not only controls_repeat_ext.
    /// </summary>
    static string Title(string type)
    {
        switch (type)
        {
            case "start_block": return "Start";
            case "move": return "Move";
            case "turn": return "Turn";
            case "light": return "Light";
            case "light_pattern_color": return "Light";
            case "play_stickers": return "Sticker";
            case "play_emoticons": return "Emoticon";
            default: return "Repeat";
        }
    }

    static GameObject[] Prefabs(params string[] types)
    {
        // The result keeps the argument order; a type with no prefab makes the dictionary indexer
        // throw KeyNotFoundException.
        return Array.ConvertAll(types, t => prefabs[t]);
    }

    /// Colours of the popups' swatches, named by their option values (as the block scripts colour them).
    static readonly (string name, Color color)[] Colours =
    {
        ("white", Color.white), ("blue", new Color(0.23f, 0.56f, 1, 1)), ("orange", new Color(1, 0.61f, 0.23f, 1)),
        ("pink", new Color(1, 0.27f, 0.623f, 1)), ("yellow", new Color(1, 0.96f, 0, 1)), ("red", new Color(1, 0.21f, 0.21f, 1)),
        ("green", new Color(0.59f, 1, 0, 1)), ("purple", new Color(0.698f, 0.211f, 1, 1)), ("darkblue", Color.blue),
    };

    /// <summary>
    /// OnBoardingHints shows Hints[0] at first and hands the whole array over as OnBoardingText.
    /// </summary>
    static readonly string[] Hints =
    {
        "Welcome! Let's write a program for your robot.",
        "Drag a block under the Start block.",
        "Press Play to Run the Program.",
        "Open the Drive drawer.",
        "Drag the Right Turn Command into the Empty Area.",
        "Press Play to run your program.",
        "Drag and Drop any Block here.",
        "Drag a block to the trash can to delete it.",
        "Well done! Now press Play to run the program.",
        "Drag and Drop Play Sticker after clicking on Drive Button.",
    };

    // ---- DemoScene: the play area ----

    static void DemoScene()
    {
        var canvas = Ui.Canvas("DemoScene");
        var c = canvas.transform;

        // These components are added before the objects below so each builder step can store
        // references into them.
        var nav = Ui.Add<SceneNavigation>("SceneNavigation", c, 0, 0, 10, 10);
        var game = Ui.Add<GameHandler>("GameHandler", c, 0, 0, 10, 10);
        var menu = Ui.Add<MenuManager>("MenuManager", c, 0, 0, 10, 10);
        var connections = Ui.Add<ConnectiojnManager>("ConnectionManager", c, 0, 0, 10, 10);
        Ui.Add<XmlHelper>("XmlHelper", c, 0, 0, 10, 10).rectTransform = (RectTransform)Ui.Obj("XmlBlock", c, 0, 0, 10, 10, false).transform;
        game.blink = Ui.Asset("Expressions/blink");

        // The program: every block lives under BlockPanel, a dragged one under DragPanel.
        var blockPanel = Ui.Obj("BlockPanel", c, 0, 0, 1280, 720);
        // PanelManager and BlockHandler each get their own new empty list, not a shared one.
        var panel = blockPanel.AddComponent<PanelManager>();
        panel.allBlocks = new List<BlockData>();
        panel.execution = new List<BlockData>();
        blockPanel.AddComponent<BlockHandler>().allBlocks = new List<BlockData>();
        // The start block is built directly under BlockPanel rather than from a registered prefab;
        // its one instance is shared by the panel, the connection manager and nav (as BlockData).
        var start = Block("start_block", blockPanel.transform);
        start.transform.localPosition = new Vector3(-300, 260, 0);
        panel.startBlock = start;
        connections.StartBlock = start;
        nav.rootP = start.GetComponent<BlockData>();
        nav.blockPanel = blockPanel.transform;
        // The order is the drive blocks then the light blocks, the same order as DriveBlocks
        // followed by LightBlocks.
        nav.BlockPrefabs = Prefabs("move", "turn", "controls_repeat_ext", "light", "light_pattern_color", "play_stickers", "play_emoticons");
        nav.WrkSpc = new List<Block>();
        // Made after BlockPanel, so as a later sibling it draws above it.
        Ui.Obj("DragPanel", c, 0, 0, 1280, 720);

        // Top bar: chapter and level, the objective scrolled a screen at a time.
        var top = Ui.Obj("ObjectivePanel", c, 0, 400, 1280, 80);
        top.AddComponent<SlideInBar>().ac = new AnimationCurve();
        menu.objectivePanel = top.transform;
        game.level_chapter_text = Ui.Text("LevelText", top.transform, "", -480, 0);
        var viewport = Ui.Obj("Viewport", top.transform, 0, 0, 600, 40);
        viewport.AddComponent<VieportScript>();
        var objective = Ui.Text("Objective", viewport.transform);
        objective.gameObject.AddComponent<ContentSizeFitter>();
        objective.gameObject.AddComponent<HorizontalLayoutGroup>();
        game.levelObjective = objective;
        var bar = Ui.Add<Scrollbar>("Scrollbar", top.transform, 0, -30, 600, 10);
        var barImage = bar.gameObject.AddComponent<Image>();
        var handle = Ui.Image("Handle", bar.transform, 0, 0, 60, 10);
        // Both the bar's image and its handle start hidden, and showScrollbar receives them below.
        barImage.enabled = handle.enabled = false;
        var show = bar.gameObject.AddComponent<showScrollbar>();
        show.scroll_slider = barImage;
        show.scroll_handle = handle;
        var scroll = top.AddComponent<objective_scrollBtn>();
        scroll.objective_scroll = bar;
        // Content and text are the same rect, the objective text itself.
        scroll.contentRect = scroll.textRect = (RectTransform)objective.transform;
        scroll.ViewportRect = (RectTransform)viewport.transform;
        scroll.objText = objective;
        scroll.prev = Ui.Button("ObjectivePrev", top.transform, scroll.BackPress, "<", -340, 0);
        scroll.next = Ui.Button("ObjectiveNext", top.transform, scroll.NextPress, ">", 340, 0);
        // Every change of the bar's value calls SetButtons.
        bar.onValueChanged.AddListener(scroll.SetButtons);
        top.AddComponent<ObjectiveScrollRect>().bar = bar;
        var port = Ui.Add<ObjectivePort>("ObjectivePort", top.transform, 0, -60, 600, 20);
        // All three rects are the port's own transform, and its prev and next buttons are shared
        // with objective_scrollBtn.
        port.contentRect = port.ViewportRect = port.textRect = (RectTransform)port.transform;
        port.objectiveText = Ui.Text("Text", port.transform);
        port.next = scroll.next;
        port.prev = scroll.prev;
        port.Objective_holder = "";

        // Drawers: the buttons open them; each lists the level's toolbox blocks it has prefabs for.
        var drawerButtons = Ui.Obj("DrawerButtons", c, -590, 160, 100, 200);
        // Indexes 0 and 1 follow the order in which the drive and light drawers are created under
        // PanelParent below.
        Ui.Button("Drive", drawerButtons.transform, () => menu.openMenu(0), "Drive", 0, 40);
        Ui.Button("Lights", drawerButtons.transform, () => menu.openMenu(1), "Lights", 0, -40);
        menu.menuParent = drawerButtons.transform;
        menu.mMenuActive = drawerButtons.AddComponent<menuActivation>();
        var drawers = Ui.Obj("Drawers", c, 0, 0, 10, 10);
        menu.PanelParent = drawers.transform;
        Drawer("DriveDrawer", drawers.transform, DriveBlocks);
        Drawer("LightDrawer", drawers.transform, LightBlocks);

        var sandbox = Ui.Obj("SandboxPanel", c, 480, -100, 240, 400);
        sandbox.AddComponent<sandBoxActive>();
        var sandboxDrawer = Ui.Add<PanelBlockGenerator>("SandboxDrawer", sandbox.transform, 0, 0, 240, 400);
        // The sandbox drawer shares the same prefab array object as nav.BlockPrefabs.
        sandboxDrawer.allPanelBlocks = nav.BlockPrefabs;
        sandboxDrawer.spawnData = new List<GameObject>();

        // Trash can (shown while dragging), play, block count, map, menu.
        var trash = Ui.Image("Trash", c, 560, -280, 80, 100);
        var cap = Ui.Image("Cap", trash.transform, 0, 50, 80, 20);
        // The trash can and its cap start with their images disabled.
        trash.enabled = cap.enabled = false;
        trash.gameObject.AddComponent<DeleteManager>().blockPanel = blockPanel.transform;
        Ui.Button("Play", c, menu.PlayButtonAction, "Play", 560, 200);
        var used = Ui.Text("BlocksUsed", c, "", 430, 200);
        menu.leftMoves = used.gameObject.AddComponent<leftBlocks>();
        // One text object is used both by the leftBlocks component and by game.leftBlocks.
        game.leftBlocks = used;

        var map = Ui.Image("Map", c, 400, 20, 300, 240);
        nav.map = map.gameObject;
        game.LevelMap = Ui.Image("LevelMap", map.transform, 0, 0, 280, 200);
        Ui.Button("CloseMap", map.transform, nav.DisableMap, "X", 130, 100);
        Ui.Button("MapButton", c, nav.EnableMap, "Map", 560, 120);

        Ui.Button("HamburgerButton", c, game.HamburgerMenu, "Menu", -590, 320);
        // fillrect must be set here before EditPopups runs, which reads menu.fillrect.
        menu.fillrect = Ui.Image("FillRectForPopups", c, 0, 0, 1280, 720, false).gameObject;
        var hamburger = Ui.Image("HamburgerMenu", c, -440, 100, 300, 400, false).transform;
        game.Hamburger = hamburger.gameObject;
        Ui.Button("Replay", hamburger, game.Reset, "Replay", 0, 120);
        Ui.Button("Levels", hamburger, game.LvlScreen, "Levels", 0, 40);
        Ui.Button("Home", hamburger, nav.GoToHomeScreen, "Home", 0, -40);
        Ui.Button("CloseMenu", hamburger, game.closeHamburger, "Close", 0, -120);

        // Running: the compile animation, then the robot's answer brings the win or lose popup.
        var run = Ui.Image("RunPopup", c, 0, 0, 500, 200, false).transform;
        menu.runPopUp = run.gameObject;
        Ui.Text("Text", run, "Your robot is running the program...", 0, 60);
        var compile = Ui.Obj("Compile", run, 0, -20, 100, 60);
        compile.AddComponent<compileAnim>();
        Ui.Image("Frame1", compile.transform);
        Ui.Image("Frame2", compile.transform, 0, 0, 100, 40, false);

        var win = Ui.Image("WinPopup", c, 0, 0, 600, 400, false).transform;
        game.WinPopUp = win.gameObject;
        Ui.Text("Text", win, "Well done!", 0, 150);
        var stars = win.gameObject.AddComponent<StarAndAppriciation>();
        stars.star1 = Ui.Image("Star1", win, -120, 60, 80, 80).gameObject;
        stars.star2 = Ui.Image("Star2", win, 0, 60, 80, 80).gameObject;
        stars.star3 = Ui.Image("Star3", win, 120, 60, 80, 80).gameObject;
        stars.extraCredit = Ui.Image("ExtraCredit", win, 0, -40, 200, 40).gameObject;
        foreach (var s in new[] { stars.star1, stars.star2, stars.star3, stars.extraCredit })
            s.transform.localScale = Vector3.zero;
        stars.menu = Ui.Button("BackToLevels", win, game.LvlScreen, "Levels", -120, -140);
        stars.next = Ui.Button("NextLevel", win, game.NextLevel, "Next", 120, -140);

        var lose = Ui.Image("LosePopup", c, 0, 0, 600, 400, false).transform;
        game.LosePopUp = lose.gameObject;
        Ui.Text("Text", lose, "Oops! That is not the program. Try again.", 0, 100);
        Ui.Button("TryAgain", lose, game.DisableYouLose, "Try again", 0, -100);

        var solButton = Ui.Button("SolutionButton", c, game.DispalySolutionPop, "?", 560, 40);
        // The solution button likewise starts at zero scale.
        solButton.transform.localScale = Vector3.zero;
        game.solBtn = solButton.gameObject;
        var solPopup = Ui.Image("SolutionPopup", c, 0, 0, 600, 300, false).transform;
        game.SolutionPopUp = solPopup.gameObject;
        Ui.Text("Text", solPopup, "Do you want to see the solution?", 0, 80);
        // Yes runs ShowSolution first, then closes the popup.
        Ui.Button("ShowSolution", solPopup, () => { nav.ShowSolution(); game.CloseSolutionPop(); }, "Yes", -120, -80);
        Ui.Button("NoSolution", solPopup, game.CloseSolutionPop, "No", 120, -80);
        var solMsg = Ui.Image("SolutionMessage", c, 0, -300, 600, 60, false);
        Ui.Text("Text", solMsg.transform, "This is the solution. Press Play to run it.");
        var solAnim = solMsg.gameObject.AddComponent<solutionANim>();
        solAnim.mask = (RectTransform)Ui.Obj("Mask", solMsg.transform, 0, 0, 600, 60).transform;
        solAnim.solutionMsg = solMsg.gameObject;
        nav.solutionMsg = solMsg.gameObject;
        // DemoScene has no exit popup of its own; nav.exitp gets a childless object.
        nav.exitp = Ui.Obj("ExitPopup", c, 0, 0, 10, 10, false);

        var activityWin = Ui.Image("ActivityWinPopup", c, 0, 0, 600, 400, false).transform;
        game.winActivityPopup = activityWin.gameObject;
        Ui.Text("Text", activityWin, "Activity done!", 0, 100);
        Ui.Button("BackToActivities", activityWin, nav.GoToActivity, "Activities", -120, -100);
        Ui.Button("ReplayActivity", activityWin, game.Reset, "Replay", 120, -100);

        var finish = Ui.Image("ChapterFinishPopup", c, 0, 0, 800, 400, false).transform;
        game.Chapter_Finish_popup = finish.gameObject;
        Ui.Text("Text", finish, "Chapter finished!", 0, 120);
        // Chapters and Activities sit at -500 and 500 with Achievements below them at -300.
        game.chapterBtn = Ui.Button("ChaptersButton", finish, nav.GoToLevelScreen, "Chapters", -500, 0).transform;
        game.activityBtn = Ui.Button("ActivitiesButton", finish, nav.GoToActivity, "Activities", 500, 0).transform;
        game.achievementBtn = Ui.Button("AchievementsButton", finish, nav.GoToAchievements, "Achievements", 0, -300).transform;

        EditPopups(c, menu);
        // The onboarding overlay is built last of the scene's objects.
        nav.onboard = OnBoardingHints(c);

        canvas.SetActive(true);
    }

    static void Drawer(string name, Transform parent, string[] types)
    {
        // Both drawers sit at DrawerPos, the place Prefab's arithmetic is based on.
        var box = Ui.Add<GameToolBox>(name, parent, DrawerPos.x, DrawerPos.y, 240, 560);
        box.gameObject.AddComponent<Image>().sprite = Ui.Sprite(name);
        // The drawer lists only its own types, and allowed_type uses the same array.
        box.allPanelBlocks = Prefabs(types);
        box.allowed_type = types;
        box.spawnData = new List<GameObject>();
        box.dummy = (RectTransform)Ui.Obj("Dummy", box.transform, 0, -300, 0, 600, false).transform;
    }

    static Dropdown Dropdown(string name, Transform parent, float x, float y)
    {
        // Ui.Dropdown receives null in place of a listener; callers add their own with
        // onValueChanged.AddListener.
        var d = Ui.Dropdown(name, parent, null, x, y);
        Ui.Image("Arrow", d.transform, 140, 0, 20, 20);
        return d;
    }

    static void EditPopups(Transform c, MenuManager menu)
    {
        var move = Ui.Image("MovePopup", c, 0, 0, 600, 300, false).transform;
        var moveSet = move.gameObject.AddComponent<MoveSet>();
        moveSet.dirDropdown = Dropdown("DirectionDropdown", move, -150, 40);
        moveSet.stepDropdown = Dropdown("StepsDropdown", move, 150, 40);
        moveSet.dirDropdown.onValueChanged.AddListener(moveSet.dropDownMoveOrTurn);
        moveSet.stepDropdown.onValueChanged.AddListener(moveSet.dropDownStepOrDegree);
        Ui.Button("MoveOK", move, moveSet.AssignMoveOrTurn, "OK", 0, -100);
        menu.MovePopup = move.gameObject;

        var turn = Ui.Image("TurnPopup", c, 0, 0, 600, 300, false).transform;
        var turnSet = turn.gameObject.AddComponent<TurnSet>();
        turnSet.dirDropdown = Dropdown("DirectionDropdown", turn, -150, 40);
        turnSet.stepDropdown = Dropdown("DegreesDropdown", turn, 150, 40);
        turnSet.dirDropdown.onValueChanged.AddListener(turnSet.dropDownMoveOrTurn);
        turnSet.stepDropdown.onValueChanged.AddListener(turnSet.dropDownStepOrDegree);
        Ui.Button("TurnOK", turn, turnSet.AssignMoveOrTurn, "OK", 0, -100);
        menu.TurnPopup = turn.gameObject;

        var colour = Ui.Image("ColourPopup", c, 0, 0, 600, 300, false).transform;
        var colourSet = colour.gameObject.AddComponent<LightColourSet>();
        colourSet.selection = Ui.Image("Selection", colour, 0, 0, 50, 50).transform;
        // Each swatch passes its own GameObject to selectColour.
        Swatches(colour, colourSet.selectColour);
        Ui.Button("ColourOK", colour, colourSet.SetPressed, "OK", 0, -100);
        menu.ColourPopUp = colour.gameObject;

        var pattern = Ui.Image("PatternPopup", c, 0, 0, 600, 300, false).transform;
        var patternSet = pattern.gameObject.AddComponent<patternSet>();
        patternSet.selection = Ui.Image("Selection", pattern, 0, 0, 50, 50).transform;
        // The pattern swatches go in a Panel child, apart from the selection image and the
        // dropdown.
        Swatches(Ui.Obj("Panel", pattern, 0, 40, 600, 60).transform, patternSet.SetColour);
        patternSet.patterDropDown = Dropdown("PatternDropdown", pattern, 0, -30);
        patternSet.patterDropDown.onValueChanged.AddListener(patternSet.SetPattertValue);
        Ui.Button("PatternOK", pattern, patternSet.SetValues, "OK", 0, -100);
        menu.patternPopup = pattern.gameObject;

        var expression = Ui.Image("ExpressionPopup", c, 0, 0, 600, 300, false).transform;
        var exp = expression.gameObject.AddComponent<setExpression>();
        exp.expdropdown = Dropdown("ExpressionDropdown", expression, 0, 0);
        exp.expdropdown.onValueChanged.AddListener(exp.selectedOption);
        menu.ExpSelection = expression.gameObject;

        var loop = Ui.Image("LoopPopup", c, 0, 0, 600, 300, false).transform;
        var loopSet = loop.gameObject.AddComponent<loopVariableSet>();
        loopSet.LoopVal = Dropdown("TimesDropdown", loop, 0, 0);
        var times = new List<string>();
        // Options "1" to "10" are appended in order, so the dropdown index i stands for i + 1
        // times.
        for (int i = 1; i <= 10; i++)
            times.Add(i.ToString());
        loopSet.LoopVal.AddOptions(times);
        loopSet.LoopVal.onValueChanged.AddListener(loopSet.selectedOption);
        menu.loopPopup = loop.gameObject;

        // The outside-press closer gets all six edit popups plus fillrect itself, so every popup
        // must already be assigned at this point.
        menu.fillrect.AddComponent<outsidePressExit>().CloseCandidates = new[]
            { menu.MovePopup, menu.TurnPopup, menu.ColourPopUp, menu.patternPopup, menu.ExpSelection, menu.loopPopup, menu.fillrect };
    }

    /// One button a colour, named by its value, passing itself to pick.
    static void Swatches(Transform parent, Action<GameObject> pick)
    {
        // Nine swatches spaced 60 apart, from -240 for "white" to 240 for "darkblue".
        for (int i = 0; i < Colours.Length; i++)
        {
            // b is declared before assignment so the lambda can name it, and each iteration
            // declares a new b, so each closure passes its own button.
            Button b = null;
            b = Ui.Button(Colours[i].name, parent, () => pick(b.gameObject), null, -240 + 60 * i, 40);
            b.GetComponent<Image>().color = Colours[i].color;
            // The scale squashes each swatch to 0.3 wide and 0.6 high.
            b.transform.localScale = new Vector3(0.3f, 0.6f, 1);
        }
    }

    static GameObject OnBoardingHints(Transform c)
    {
        var o = Ui.Image("OnBoarding", c, 0, 0, 1280, 720).gameObject;
        var ob = o.AddComponent<OnBoarding>();
        ob.Parent = (RectTransform)Ui.Obj("Parent", o.transform, 0, 0, 10, 10).transform;
        // The hand sits under Parent, while the board, block and hints sit directly under the
        // overlay.
        ob.Hand = (RectTransform)Ui.Image("Hand", ob.Parent, -200, 150, 60, 60).transform;
        ob.board = (RectTransform)Ui.Image("Board", o.transform, 0, 0, 400, 100).transform;
        ob.onboarding_message = Ui.Text("Message", ob.board, Hints[0]);
        ob.block = Ui.Image("Block", o.transform, 0, 0, 200, 60).gameObject;
        ob.blockText1 = Ui.Text("BlockText1", ob.block.transform, "Move", -50, 0);
        ob.blockText2 = Ui.Text("BlockText2", ob.block.transform, "Forward", 50, 0);
        ob.runBtn = Ui.Image("RunHint", o.transform, 560, 200, 160, 60, false).gameObject;
        ob.trash = Ui.Image("TrashHint", o.transform, 560, -280, 80, 100, false).gameObject;
        Ui.Image("Cap", ob.trash.transform, 0, 50, 80, 20);
        ob.OnBoardingText = Hints;
        return o;
    }
}

/// Plays the ScrollRect the objective's scrollbar belongs to: its content starts at the left edge,
/// so once the scene is up the bar reads 0 (objective_scrollBtn.Awake left it at 1).
public class ObjectiveScrollRect : MonoBehaviour
{
    /// <summary>
    /// Assigned by DemoScene to the objective scrollbar.
    /// </summary>
    public Scrollbar bar;

    void Start()
    {
        // The bar is reset to 0 in Start, after every Awake has run.
        bar.value = 0;
    }
}
