// The start (stands in for the Unity player): the menu scenes (HomeScreen, LevelScreen, Sub-LevelScreen, CutScene, Achievements, ActivityScreen).
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
    /// The scene's SceneNavigation (Escape and the screens' buttons).
    static SceneNavigation Navigation(GameObject canvas)
    {
        // Each scene gets its own SceneNavigation on a fresh child of its canvas, so the screens'
        // buttons below bind to that scene's instance.
        return Ui.Obj("SceneNavigation", canvas.transform, 0, 0, 1, 1).AddComponent<SceneNavigation>();
    }

    /// <summary>
    /// LevelScreen and Sub-LevelScreen both call this, so each gets its own LevelImage carrying the
    /// same six sprites.
    /// </summary>
    static LevelImage LevelImages(GameObject canvas)
    {
        // The fields are filled right after AddComponent, one by one, before the scene's canvas is
        // switched on at the end of the builder.
        var li = Ui.Obj("LevelImage", canvas.transform, 0, 0, 1, 1).AddComponent<LevelImage>();
        li.levelUnlocked = Ui.Sprite("levelUnlocked");
        li.levelLocked = Ui.Sprite("levelLocked");
        li.chapterUnlocked = Ui.Sprite("chapterUnlocked");
        li.chapterLocked = Ui.Sprite("chapterLocked");
        li.starOn = Ui.Sprite("starOn");
        li.StarOff = Ui.Sprite("starOff");
        return li;
    }

    // ---- HomeScreen: play, activities, achievements, settings (volumes), exit ----

    static void HomeScreen()
    {
        var canvas = Ui.Canvas("HomeScreen");
        canvas.AddComponent<CanvasGroup>();
        // The CanvasGroup is added before AlphaFadeScreen so both sit on the same canvas object.
        canvas.AddComponent<AlphaFadeScreen>().fadeInDuration = 0.5f;
        var nav = Navigation(canvas);
        canvas.AddComponent<batteryStatInq>();

        var title = Ui.Text("MenuTitle", canvas.transform, "Menu", 0, 300);
        var menu = Ui.Obj("Menu", canvas.transform, 0, 0, 1280, 500);
        // The button is made with no action and its listener is added afterwards, because the
        // lambda names play itself, and a var cannot be used inside its own initializer.
        var play = Ui.Button("Play", menu.transform, null, "Play", 0, 150);
        play.onClick.AddListener(() =>
        {
            // AtGameStart runs before the navigation's play animation on every press.
            AndroidInterface.INSTANCE.AtGameStart();
            nav.playBtnAnim(play.gameObject);
        });
        Ui.Button("Activities", menu.transform, nav.GoToActivity, "Activities", -300, 0);
        Ui.Button("Achievements", menu.transform, nav.GoToAchievements, "Achievements", 300, 0);

        var settings = Ui.Add<menuSetting>("SettingsPanel", canvas.transform, 0, 0, 800, 400, false);
        settings.menuText = title;
        settings.mainSettings = menu;
        Ui.Text("MusicLabel", settings.transform, "Music", -250, 80);
        settings.music = Ui.Slider("Music", settings.transform, settings.changeMusic, 0, 80);
        Ui.Text("SoundLabel", settings.transform, "Sound", -250, 0);
        settings.sfx = Ui.Slider("Sound", settings.transform, settings.changeSFX, 0, 0);
        Ui.Button("Close", settings.transform, settings.OnCloseSettings, "Close", 0, -120);
        // The Settings button is added to the menu only after the panel exists, since its action
        // is the panel's OnCkickSetting.
        Ui.Button("Settings", menu.transform, settings.OnCkickSetting, "Settings", -300, -150);

        // The popup's text out value is discarded here; its message is passed in directly.
        var exit = Popup("ExitPopup", canvas.transform, "Do you want to exit the game?", out _);
        Ui.Button("Yes", exit.transform, () =>
        {
            // AtGameExit is called before nav.ExitGame, so it runs first whenever Yes is pressed.
            AndroidInterface.INSTANCE.AtGameExit();
            nav.ExitGame();
        }, "Yes", -100, -100);
        Ui.Button("No", exit.transform, () => exit.SetActive(false), "No", 100, -100);
        // Handing the popup to nav gives the navigation the same exit popup that the Exit and No
        // buttons show and hide.
        nav.exitp = exit;
        Ui.Button("Exit", menu.transform, () => exit.SetActive(true), "Exit", 300, -150);

        canvas.SetActive(true);
    }

    // ---- LevelScreen: the chapters ----

    static void LevelScreen()
    {
        var canvas = Ui.Canvas("LevelScreen");
        LevelImages(canvas);
        var nav = Navigation(canvas);
        Ui.Text("Title", canvas.transform, "Chapters", 0, 300);

        var popup = Popup("PopUp", canvas.transform, "", out Text popupText);
        var chapters = Ui.Obj("Chapters", canvas.transform, 0, 0, 1280, 400);
        // Six chapter buttons are built; n = 6 gets no click listener and the text "Coming soon",
        // while n = 1 to 5 open their sub-level screen.
        for (int n = 1; n <= 6; n++)
        {
            // A per-iteration copy is needed because a for loop's n is one shared variable;
            // without it every lambda would see n = 7 after the loop.
            int chapter = n;
            // The offset steps by 200: chapter 1 gives -500, chapter 3 gives -100 and chapter 6
            // gives 500.
            var b = Ui.Button("Chapter" + n, chapters.transform, null, null, -500 + (n - 1) * 200, 0);
            if (n <= 5)
                b.onClick.AddListener(() => nav.GoToSubLevelScreen(chapter));
            Ui.Text("Text", b.transform, n <= 5 ? "Chapter " + n : "Coming soon");
            Ui.Image("Lock", b.transform, 0, 0, 40, 40, false);
            // Every button, the coming-soon one included, gets a SetChapter sharing the one popup,
            // its text and the comingSoon sprite.
            var sc = b.gameObject.AddComponent<SetChapter>();
            sc.ChapterNo = n;
            sc.popUp = popup;
            sc.popupText = popupText;
            sc.spr = Ui.Sprite("comingSoon");
            sc.ac = new AnimationCurve();
        }
        Ui.Button("Back", canvas.transform, nav.GoToHomeScreen, "Back", -550, 300);

        canvas.SetActive(true);
    }

    // ---- Sub-LevelScreen: the levels of the chosen chapter, with their stars ----

    static void SubLevelScreen()
    {
        var canvas = Ui.Canvas("Sub-LevelScreen");
        LevelImages(canvas);
        var nav = Navigation(canvas);
        var mgr = Ui.Obj("SubLevelManager", canvas.transform, 0, 0, 1, 1).AddComponent<SubLevel_Mgr>();
        mgr.ChapterNumber = Ui.Text("ChapterNumber", canvas.transform, "", 0, 300);
        var levels = Ui.Obj("Levels", canvas.transform, 0, 0, 1280, 400);
        mgr.panel = levels.transform;
        // Ten level buttons in two rows of five: (n - 1) % 5 picks the column and n <= 5 the row,
        // so level 7 gets (-240, -100) and level 5 gets (480, 100).
        for (int n = 1; n <= 10; n++)
        {
            // Copied for the same closure reason as chapter above; every button calls GoToPlayArea
            // with its own number.
            int level = n;
            var b = Ui.Button("Level" + n, levels.transform, () => nav.GoToPlayArea(level), null,
                -480 + ((n - 1) % 5) * 240, (n <= 5) ? 100 : -100);
            Ui.Text("Text", b.transform, n.ToString());
            Ui.Image("Lock", b.transform, 0, 0, 40, 40, false);
            var stars = Ui.Obj("Stars", b.transform, 0, -50, 120, 30);
            b.gameObject.AddComponent<setLevelBtn>().LevelNo = n;
            var sd = b.gameObject.AddComponent<sunLevelStardisp>();
            sd.Level = n;
            // The three stars sit at -40, 0 and 40 inside the Stars object under each button.
            sd.s1 = Ui.Image("Star1", stars.transform, -40, 0, 30, 30);
            sd.s2 = Ui.Image("Star2", stars.transform, 0, 0, 30, 30);
            sd.s3 = Ui.Image("Star3", stars.transform, 40, 0, 30, 30);
        }
        Ui.Button("Back", canvas.transform, nav.GoToLevelScreen, "Back", -550, 300);

        canvas.SetActive(true);
    }

    // ---- CutScene: the chapter's story before its first level ----

    static void CutScene()
    {
        var canvas = Ui.Canvas("CutScene");
        // This scene keeps no reference to its navigation; the Skip button talks to CutSceneMGR
        // instead.
        Navigation(canvas);
        var cut = Ui.Obj("CutSceneManager", canvas.transform, 0, 0, 1, 1).AddComponent<CutSceneMGR>();
        cut.CutSceneMain = Ui.Image("CutSceneBG", canvas.transform, 0, 0, 1280, 720);
        cut.spriteTarget = Ui.Image("Animation", canvas.transform, 0, 0, 100, 100);
        cut.display = Ui.Text("Story", canvas.transform, "", 0, -250);
        cut.cutSceneBG = new Sprite[5];
        // Index i holds cutSceneBG(i + 1), so cutSceneBG[0] is "cutSceneBG1".
        for (int i = 0; i < 5; i++)
            cut.cutSceneBG[i] = Ui.Sprite("cutSceneBG" + (i + 1));
        cut.ch1 = Frames(1);
        cut.ch2 = Frames(2);
        cut.ch3 = Frames(3);
        cut.ch4 = Frames(4);
        cut.ch5 = Frames(5);
        // Skip is wired straight to CutSceneMGR.GoToFirstLevel.
        Ui.Button("Skip", canvas.transform, cut.GoToFirstLevel, "Skip", 550, -300);

        canvas.SetActive(true);
    }

    /// <summary>
    /// Two frames per chapter; chapter 3 gives "ch3_1" and "ch3_2".
    /// </summary>
    static Sprite[] Frames(int chapter)
    {
        return new[] { Ui.Sprite("ch" + chapter + "_1"), Ui.Sprite("ch" + chapter + "_2") };
    }

    // ---- Achievements: star and extra-credit bars, chapter badges, certificate ----

    static void Achievements()
    {
        var canvas = Ui.Canvas("Achievements");
        var nav = Navigation(canvas);
        var scroll = Ui.Add<Scrollbar>("Scrollbar", canvas.transform, 620, 0, 20, 700);
        // The scrollbar starts at 1 before CodingBarFill and badgeClick receive it.
        scroll.value = 1;

        var bars = Ui.Add<CodingBarFill>("CodingBar", canvas.transform, 0, 200, 800, 200);
        bars.fillBar = Ui.Image("StarBar", bars.transform, 0, 40, 600, 30);
        // Both bars start empty, at a fill amount of 0.
        bars.fillBar.fillAmount = 0;
        bars.extraCreditBar = Ui.Image("ExtraCreditBar", bars.transform, 0, -40, 600, 30);
        bars.extraCreditBar.fillAmount = 0;
        // Placeholders and badges are built from the same values, so each badge n lands on
        // placeholder n.
        bars.ph_parent = (RectTransform)Ui.Obj("Placeholders", canvas.transform, 0, -100, 1000, 120).transform;
        bars.badgeParent = (RectTransform)Ui.Obj("Badges", canvas.transform, 0, -100, 1000, 120).transform;
        for (int n = 1; n <= 5; n++)
        {
            // With n from 1 to 5 the offsets run -400, -200, 0, 200, 400.
            Ui.Image("Placeholder-" + n, bars.ph_parent, -400 + (n - 1) * 200, 0, 100, 100);
            // Badges start as fully transparent white, so only the placeholders show at first.
            Ui.Image("Badge-" + n, bars.badgeParent, -400 + (n - 1) * 200, 0, 100, 100).color = new Color(1, 1, 1, 0);
        }
        // These counts match the five playable chapters, ten level buttons and three win stars
        // built elsewhere in these scenes.
        bars.TOTAL_CHAPTERS = 5;
        bars.levelsInChapters = 10;
        bars.MaxStarsPerLevel = 3;
        bars.scroll_ = scroll;

        var badges = bars.badgeParent.gameObject.AddComponent<badgeClick>();
        badges.vScroll = scroll;
        // The out argument fills badges.PopUptex directly while the popup itself goes into popUp.
        badges.popUp = Popup("PopUp", canvas.transform, "", out badges.PopUptex);
        var cert = Ui.Image("CertificatePop", canvas.transform, 0, 0, 1280, 720, false).gameObject;
        Ui.Text("Title", cert.transform, "Certificate of completion", 0, 200);
        badges.chapterNumber = Ui.Text("ChapterNumber", cert.transform, "", 0, 100);
        badges.chapterTitle = Ui.Text("ChapterTitle", cert.transform, "", 0, 0);
        badges.Certificate = cert;
        // The certificate is its own only close candidate.
        cert.AddComponent<outsidePressExit>().CloseCandidates = new[] { cert };

        Ui.Button("Back", canvas.transform, nav.GoToHomeScreen, "Back", -550, 300);

        canvas.SetActive(true);
    }

    // ---- ActivityScreen: one activity per finished chapter ----

    static void ActivityScreen()
    {
        var canvas = Ui.Canvas("ActivityScreen");
        var nav = Navigation(canvas);
        var activities = Ui.Add<activityUnlock>("Activities", canvas.transform, 0, 0, 1280, 300);
        // Five activity buttons spaced 240 apart, from -480 to 480; each captures its own copy of
        // n and calls the same GoToPlayArea as the levels do.
        for (int n = 1; n <= 5; n++)
        {
            int activity = n;
            var b = Ui.Button("Activity" + n, activities.transform, () => nav.GoToPlayArea(activity), null, -480 + (n - 1) * 240, 0);
            Ui.Text("Text", b.transform, "Activity " + n);
        }
        // The activity buttons are children of this object, so activityParent is its own
        // transform.
        activities.activityParent = (RectTransform)activities.transform;
        activities.activity_lock = Ui.Sprite("activityLocked");
        activities.activity_unlocked = Ui.Sprite("activityUnlocked");
        activities.popUp = Popup("PopUp", canvas.transform, "", out activities.popText);
        Ui.Button("Back", canvas.transform, nav.GoToHomeScreen, "Back", -550, 300);

        canvas.SetActive(true);
    }
}
