// Tests of the play area (DemoScene): its jobs typed as a user would, and the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using blockly;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// Screen places (pixels) in DemoScene: the start block's top-left corner is at (340, 620), each
/// block is 60 high and the next one snaps 49 lower; a repeat's inside is at (+20, -50); the trash
/// can is at (1200, 80); a drawer lists its blocks at (60, 600), (60, 520), ...
public abstract class PlayAreaTestBase : HostTestBase
{
    /// <summary>
    /// These prefs unlock chapters 2 to 5. They are passed as playerprefs.json so a test can reach
    /// any chapter's levels and toolbox.
    /// </summary>
    protected const string AllChapters = "{\"ints\":{\"CH_2\":1,\"CH_3\":1,\"CH_4\":1,\"CH_5\":1}}";

    /// From the home screen into the play area of that level, as the level screen would go.
    protected void PlayLevel(int chapter, int level, string prefs = null, string settings = "{}")
    {
        // The prefs are written before ToHome starts the player, so it loads them at startup.
        if (prefs != null)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "data"));
            File.WriteAllText(Path.Combine(Dir, "data", "playerprefs.json"), prefs);
        }
        ToHome(settings);
        // The fields are set as the level screen would before it opens DemoScene. The scene is
        // then loaded directly, and 2 seconds of player time let it start.
        var lm = LevelManager.Instance;
        lm.isLevel = true;
        lm.currentChapter = chapter;
        lm.currentLevel = level;
        SceneManager.LoadScene("DemoScene");
        Run("wait 2");
        Assert.Equal("DemoScene", EngineHost.ActiveScene);
    }

    protected static GameObject Obj(string path) { return Player.Find(path); }
    protected static string Text(string path) { return Obj(path).GetComponent<Text>().text; }
    protected static bool Interactable(string path) { return Obj(path).GetComponent<Button>().interactable; }
    protected static Vector3 ScreenPos(string path) { return OnScreen(Obj(path).transform.position); }
    protected static Vector3 OnScreen(Vector3 world)
    {
        // The result is rounded to whole pixels and z is dropped, so positions can be compared
        // with exact Vector3 equality.
        var p = Camera.main.WorldToScreenPoint(world);
        return new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), 0);
    }

    /// The program from the start block: each block's type and field values, in order.
    protected static List<string> Program()
    {
        var list = new List<string>();
        // The walk follows next links only, so blocks inside a repeat are not listed. Each entry
        // is the type followed by each field value after a space, for example "move forward 1".
        for (var b = PanelManager.Instance.startBlock.GetComponent<BlockData>(); b != null; b = b.next)
            list.Add(b.mBlock.mType + string.Concat(b.mBlock.inputGroup.Where(g => g.field != null).Select(g => " " + g.field.value)));
        return list;
    }

    /// Drags a block of the drawer (opened by its button) to the screen place.
    protected void FromDrawer(string button, string drawer, string type, float x, float y)
    {
        // Blocks in a drawer are named after their type with "(Clone)". The 0.6-second wait lets
        // the drop and any snap finish before the test checks.
        Run("click " + button, "drag " + drawer + "/" + type + "(Clone) " + x + " " + y, "wait 0.6");
    }

    protected void AddUnderPreset(string type, string button = "Drive", string drawer = "DriveDrawer")
    {
        // The start block's corner is at y 620, the preset move block snaps 49 lower at 571, and
        // the next block's corner goes at 571 - 49 = 522. Dropping there attaches the block under
        // the preset.
        FromDrawer(button, drawer, type, 340, 522);
    }
}

public class PlayAreaJobTests : PlayAreaTestBase
{
    [Fact]
    public void Sandbox_mode_comes_from_the_robot_app()
    {
        // Without the setting, no sandbox panel shows. Calling PlayLevel again restarts the
        // player, this time with sandboxMode on in the device settings.
        PlayLevel(1, 1);
        Assert.Null(Line("SandboxPanel"));
        PlayLevel(1, 1, null, "{\"sandboxMode\": true}");
        Assert.True(LevelManager.Instance.isSandboxMode);
        Assert.NotNull(Line("SandboxPanel"));
    }

    [Fact]
    public void Play_area_shows_objective_map_preset_blocks_count_and_drawers()
    {
        PlayLevel(1, 1);
        Assert.Equal("Chapter   1  :  Level   1", Text("LevelText"));
        Assert.Contains("OBJECTIVE :Make the robot move forward 1 step, then turn", Text("Objective"));
        Assert.Equal("Map 1-1", Obj("LevelMap").GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { "start_block", "move forward 1" }, Program());
        Assert.Equal("Forward", Text("BlockPanel/move(Clone)/MoveType/Text"));
        // The arrow is hidden because the preset marks this field as not editable.
        Assert.False(Obj("BlockPanel/move(Clone)/MoveType").transform.Find("Arrow").gameObject.activeSelf);   // editable="false"
        // The preset's move block already counts toward the limit: 1 used of 3.
        Assert.Equal("Blocks Used : 1/3", Text("BlocksUsed"));
        Assert.True(Interactable("Drive"));
        // Chapter 1's toolbox has no light blocks, so the Lights button is disabled.
        Assert.False(Interactable("Lights"));
    }

    [Fact]
    public void Objective_scrolls_a_screen_at_a_time()
    {
        PlayLevel(1, 3);
        var bar = Obj("Scrollbar").GetComponent<Scrollbar>();
        // The objective starts at the top, with Prev disabled. Each Next click scrolls about one
        // viewport over 1.5 seconds, and after two clicks the bar is at 1 and Next is disabled.
        Assert.Equal(0f, bar.value);
        Assert.False(Interactable("ObjectivePrev"));
        Run("click ObjectiveNext", "wait 1.5");
        Assert.InRange(bar.value, 0.3f, 0.7f);
        Run("click ObjectiveNext", "wait 1.5");
        Assert.Equal(1f, bar.value);
        Assert.False(Interactable("ObjectiveNext"));
        Run("click ObjectivePrev", "wait 1.5");
        Assert.True(bar.value < 1f);
    }

    [Fact]
    public void Objective_with_a_word_wider_than_the_viewport_fills_all_its_words()
    {
        PlayLevel(1, 1);
        // The objective line in the loaded chapter data is replaced with a 70-character word, and
        // the scene is reloaded so it lays out the new text.
        LevelManager.Instance.mChapterList.mChapterInfoArray[0].levels[0].levelLine = new string('x', 70) + " then stop";
        SceneManager.LoadScene("DemoScene");
        Run("wait 4");
        Assert.Contains("then stop", Text("Objective"));
    }

    [Fact]
    public void Drawer_lists_the_toolbox_blocks()
    {
        // Chapter 3's toolbox offers these three drive blocks in this order, and the repeat block
        // shows its default count of 2.
        PlayLevel(3, 1, AllChapters);
        Run("click Drive", "wait 0.2");
        var drawer = Obj("DriveDrawer").transform;
        Assert.Equal(new[] { "move(Clone)", "turn(Clone)", "controls_repeat_ext(Clone)" },
            drawer.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<BlockData>() != null).Select(t => t.name));
        Assert.Equal("2", Text("DriveDrawer/controls_repeat_ext(Clone)/TIMES/times_value"));
        Run("click Lights", "wait 0.2");
        // Opening one drawer hides the one that was open.
        Assert.False(Obj("Drawers").transform.Find("DriveDrawer").gameObject.activeSelf);
        Assert.NotNull(Obj("LightDrawer/light_pattern_color(Clone)"));
    }

    [Fact]
    public void Block_snaps_under_another_and_dragging_away_disconnects()
    {
        PlayLevel(1, 1);
        AddUnderPreset("turn");
        Assert.Equal(new[] { "start_block", "move forward 1", "turn right 90" }, Program());
        // The turn snaps to the 522 anchor under the preset move, and the count rises to 2 of 3.
        Assert.Equal(new Vector3(340, 522, 0), ScreenPos("turn(Clone)"));
        Assert.Equal("Blocks Used : 2/3", Text("BlocksUsed"));
        Run("drag move(Clone) 700 300", "wait 0.6");
        Assert.Equal(new[] { "start_block" }, Program());
        // The turn is still linked under the move, so dragging the move to y 300 carries the turn
        // along to 300 - 49 = 251.
        Assert.Equal(new Vector3(700, 251, 0), ScreenPos("turn(Clone)"));     // the chain went along
        Assert.Equal("turn", Obj("move(Clone)").GetComponent<BlockData>().next.mBlock.mType);
    }

    [Fact]
    public void Block_snaps_inside_a_repeat_or_stays_loose_beside_another()
    {
        PlayLevel(3, 1, AllChapters);
        AddUnderPreset("controls_repeat_ext");
        // The repeat's corner is at (340, 522), and its inside starts at (+20, -50), so a drop at
        // (360, 472) puts the move inside. That block is then flagged as a loop statement with the
        // repeat as its parent.
        FromDrawer("Drive", "DriveDrawer", "move", 360, 472);
        var inner = Obj("controls_repeat_ext(Clone)/move(Clone)").GetComponent<BlockData>();
        Assert.True(inner.isLoopStatement);
        Assert.Equal("controls_repeat_ext(Clone)", inner.LoopParent.name);
        // A drop at (590, 571) is beside the preset, not near any anchor, so the turn stays loose
        // with no previous block. The count of 4 of 4 still includes it.
        FromDrawer("Drive", "DriveDrawer", "turn", 590, 571);
        var beside = Obj("BlockPanel/turn(Clone)").GetComponent<BlockData>();
        Assert.Null(beside.prev);
        Assert.Equal(new[] { "start_block", "move forward 1", "controls_repeat_ext" }, Program());
        Assert.Equal("Blocks Used : 4/4", Text("BlocksUsed"));
    }

    [Fact]
    public void Block_dragged_out_of_a_repeat_leaves_its_program()
    {
        PlayLevel(3, 1, AllChapters);
        AddUnderPreset("controls_repeat_ext");
        FromDrawer("Drive", "DriveDrawer", "turn", 360, 472);
        // A block dragged out of a repeat is no longer run. The repeat is logged, but no turn is.
        Run("drag turn(Clone) 700 300", "wait 0.6", "click Play", "wait 7");
        Assert.True(Logged("Robot: runs controls_repeat_ext"));
        Assert.False(Logged("runs turn"));
    }

    [Fact]
    public void Block_dropped_at_a_repeats_mouth_goes_before_the_one_inside()
    {
        PlayLevel(3, 1, AllChapters);
        AddUnderPreset("controls_repeat_ext");
        FromDrawer("Drive", "DriveDrawer", "turn", 360, 472);
        // A drop at (358, 480) is nearer the repeat's inner anchor than the turn already there.
        // The move is inserted first, and the default count of 2 runs the pair twice.
        FromDrawer("Drive", "DriveDrawer", "move", 358, 480);
        Run("click Play", "wait 7");
        // The logged lines are "Robot:   runs <type>". Splitting on single spaces gives "Robot:",
        // two empty strings, "runs" and the type, which is why index 4 is used.
        Assert.Equal(new[] { "move", "turn", "move", "turn" }, Log.Where(l => l.StartsWith("Robot:   runs ")).Select(l => l.Split(' ')[4]));
    }

    [Fact]
    public void Block_limit_disables_the_drawers()
    {
        PlayLevel(1, 1);
        AddUnderPreset("turn");
        Assert.True(Interactable("Drive"));
        // y 473 is 522 - 49, under the turn. This third block reaches the limit of 3, and the
        // Drive button is disabled.
        FromDrawer("Drive", "DriveDrawer", "move", 340, 473);
        Assert.Equal("Blocks Used : 3/3", Text("BlocksUsed"));
        Assert.False(Interactable("Drive"));
        Assert.Contains("not interactable", Run("click Drive"));
    }

    [Fact]
    public void Block_dropped_on_the_trash_can_is_deleted()
    {
        PlayLevel(1, 1);
        AddUnderPreset("turn");
        // (1200, 80) is the trash can. The dropped block disappears, the count goes back to 1 of 3
        // and the trash sound plays.
        Run("drag turn(Clone) 1200 80", "wait 0.6");
        Assert.Null(Line("turn(Clone)"));
        Assert.Equal(new[] { "start_block", "move forward 1" }, Program());
        Assert.Equal("Blocks Used : 1/3", Text("BlocksUsed"));
        Assert.True(Logged("play trashSound"));
    }

    [Fact]
    public void Block_trashed_takes_the_blocks_under_it()
    {
        PlayLevel(1, 1);
        AddUnderPreset("turn");
        FromDrawer("Drive", "DriveDrawer", "move", 340, 473);
        // Trashing the turn also removes the move linked under it. Only the start block and the
        // preset move remain in the panel.
        Run("drag turn(Clone) 1200 80", "wait 0.6");
        Assert.Equal(2, Obj("BlockPanel").GetComponentsInChildren<BlockData>().Length);
        Assert.Equal("Blocks Used : 1/3", Text("BlocksUsed"));
    }

    [Fact]
    public void Move_and_turn_popups_set_the_fields()
    {
        PlayLevel(1, 1);
        AddUnderPreset("turn");
        // Option 1 of the degrees list gives 180 and option 0 of the direction list gives left, so
        // the turn reads "turn left 180".
        Run("click turn(Clone)", "pick TurnPopup/DegreesDropdown 1", "pick TurnPopup/DirectionDropdown 0", "click TurnOK");
        Run("click move(Clone)");
        // The preset's move direction is not editable, so its dropdown is disabled, while the
        // steps dropdown still works: option 2 gives 3 steps.
        Assert.False(Obj("MovePopup/DirectionDropdown").GetComponent<Dropdown>().enabled);   // editable="false" in the preset
        Run("pick MovePopup/StepsDropdown 2", "click MoveOK");
        Assert.Equal(new[] { "start_block", "move forward 3", "turn left 180" }, Program());
        Assert.Equal("180 Degrees", Text("turn(Clone)/MoveSteps/Text"));
        Assert.Equal("3 Steps", Text("move(Clone)/MoveSteps/Text"));
        Assert.Null(Line("MovePopup"));
    }

    [Fact]
    public void Colour_and_pattern_popups_set_the_fields()
    {
        PlayLevel(2, 1, AllChapters);
        AddUnderPreset("light_pattern_color", "Lights", "LightDrawer");
        Run("click light_pattern_color(Clone)", "click PatternPopup/Panel/blue", "pick PatternPopup/PatternDropdown 1", "click PatternOK");
        FromDrawer("Lights", "LightDrawer", "light", 340, 473);
        // Confirming without picking a colour leaves the block's own white. Program()[3] is the
        // fourth block, the light.
        Run("click light(Clone)", "click ColourOK");        // no colour chosen: the block keeps its own
        Assert.Equal("light white", Program()[3]);
        Run("click light(Clone)", "click ColourPopup/green", "click ColourOK");
        Assert.Equal(new[] { "start_block", "move forward 1", "light_pattern_color blue blink", "light green" }, Program());
        Assert.Equal("Blink", Text("light_pattern_color(Clone)/Pattern/patternText"));
        var colour = Obj("light(Clone)/color").GetComponent<Image>().color;
        // The three channels are compared together as a tuple, exactly as the green choice sets
        // them.
        Assert.Equal((0.59f, 1f, 0f), (colour.r, colour.g, colour.b));
    }

    [Fact]
    public void Expression_and_repeat_popups_set_the_fields()
    {
        PlayLevel(5, 1, AllChapters);
        AddUnderPreset("play_stickers", "Lights", "LightDrawer");
        // Picking in the expression and loop popups applies the value after the 1-second wait,
        // without an OK click.
        Run("click play_stickers(Clone)", "pick ExpressionPopup/ExpressionDropdown 1", "wait 1");
        Assert.Equal("Heart", Text("play_stickers(Clone)/Image/ExpValue"));
        FromDrawer("Drive", "DriveDrawer", "controls_repeat_ext", 340, 473);
        FromDrawer("Drive", "DriveDrawer", "move", 360, 423);
        // Option 4 of the times list gives 5, so the list is counted from 1.
        Run("click controls_repeat_ext(Clone)", "pick LoopPopup/TimesDropdown 4", "wait 1");
        Assert.Equal("5", Text("controls_repeat_ext(Clone)/TIMES/times_value"));
        Assert.Equal(new[] { "start_block", "move forward 1", "play_stickers heart", "controls_repeat_ext" }, Program());
        var repeat = Obj("BlockPanel/controls_repeat_ext(Clone)").GetComponent<BlockData>().mBlock;
        // In the repeat's model, input 0 holds the count in its shadow's field, and input 1 holds
        // the first inner block.
        Assert.Equal("5", repeat.inputGroup[0].blockInputs.shadow.fields[0].value);
        Assert.Equal("move", repeat.inputGroup[1].blockInputs.nextBlock.mType);
    }

    [Fact]
    public void Right_program_wins_stars_unlocks_the_next_level_and_blinks()
    {
        PlayLevel(1, 1);
        AddUnderPreset("turn");
        // Seven seconds run the program. Eight more let the win popup save 3 stars and the extra
        // credit, unlock level 2 in the prefs and the loaded chapter data, and send the blink.
        Run("click Play", "wait 7");
        Assert.True(Logged("Robot: program matches the solution"));
        Assert.NotNull(Line("WinPopup"));
        Run("wait 8");
        Assert.Equal(3, PlayerPrefs.GetInt("CH_1LVL_1StarCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("CH_1LVL_1EC"));
        Assert.Equal(1, PlayerPrefs.GetInt("CH_1LVL_2"));
        Assert.True(LevelManager.Instance.mChapterList.mChapterInfoArray[0].levels[1].isUncloked);
        Assert.True(Logged("Sending Default Blink"));
        Assert.True(Interactable("NextLevel"));
    }

    [Fact]
    public void Wrong_program_loses_and_the_solution_button_comes_after_five_tries()
    {
        PlayLevel(1, 2);
        // Each losing run shows the lose popup, and TryAgain closes it for the next run. After
        // five tries, 3.5 seconds bring the Solution button to full size.
        for (int i = 1; i <= 5; i++)
        {
            Run("click Play", "wait 7");
            Assert.NotNull(Line("LosePopup"));
            Run("click TryAgain");
        }
        Assert.Equal(5, LevelManager.Instance.LevelAttempts);
        Run("wait 3.5");
        Assert.Equal("Solution", Text("SolutionButton/Text"));
        Assert.Equal(Vector3.one, Obj("SolutionButton").transform.localScale);
        // No star key is written for a level that was never won.
        Assert.False(PlayerPrefs.HasKey("CH_1LVL_2StarCount"));
    }

    [Fact]
    public void Show_solution_loads_it_and_a_win_then_gives_one_star()
    {
        PlayLevel(1, 2);
        // Starting from 4 attempts, one more loss reaches 5, so the solution can be opened
        // straight away.
        LevelManager.Instance.LevelAttempts = 4;
        Run("click Play", "wait 7", "click TryAgain", "wait 3.5", "click SolutionButton", "click ShowSolution", "wait 1");
        Assert.Equal(new[] { "start_block", "move forward 1", "turn right 90", "move forward 2" }, Program());
        Assert.NotNull(Line("SolutionMessage"));
        Assert.True(LevelManager.Instance.isSolutionSeen);
        Run("click Play", "wait 8");
        // Winning with the solution seen gives one star, whatever the attempt count.
        Assert.Equal(1, PlayerPrefs.GetInt("CH_1LVL_2StarCount"));
    }

    [Fact]
    public void Winning_level_ten_unlocks_the_next_chapter_and_shows_chapter_finished()
    {
        PlayLevel(1, 10);
        // After this android message and 12 seconds, level 10 counts as won: chapter 2 and its
        // first level are unlocked.
        Run("android 75 true", "wait 12");
        Assert.Equal(1, PlayerPrefs.GetInt("CH_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("CH_2LVL_1"));
        Run("click NextLevel", "wait 1");
        // Next on the last level of a chapter shows the chapter-finished popup, which leads back
        // to the level screen, where chapter 2 is now open.
        Assert.NotNull(Line("ChapterFinishPopup"));
        Assert.Contains("[scene LevelScreen]", Run("click ChaptersButton", "wait 1"));
        Assert.True(Interactable("Chapter2"));
    }

    [Fact]
    public void Next_level_replay_and_back_to_levels()
    {
        PlayLevel(1, 1);
        AddUnderPreset("turn");
        // After a win, Next loads level 2 with its own preset, with none of level 1's blocks.
        Run("click Play", "wait 16", "click NextLevel", "wait 1");
        Assert.Equal("Chapter   1  :  Level   2", Text("LevelText"));
        Assert.Equal(new[] { "start_block", "move forward 1" }, Program());
        AddUnderPreset("turn");
        // Replay reloads the preset and drops the added turn. Levels returns to the level list,
        // where level 2 is now open.
        Run("click HamburgerButton", "click Replay", "wait 1");
        Assert.Equal(new[] { "start_block", "move forward 1" }, Program());
        Assert.Contains("[scene Sub-LevelScreen]", Run("click HamburgerButton", "click Levels", "wait 2"));
        Assert.True(Obj("Level2").GetComponent<Button>().interactable);
    }

    [Fact]
    public void Onboarding_hints_on_chapter_one_levels_one_to_three()
    {
        PlayLevel(1, 1);
        Assert.NotNull(Line("OnBoarding"));
        Run("click OnBoarding");
        Assert.Equal("Drag a block under the Start block.", Text("OnBoarding/Board/Message"));
        Run("click OnBoarding");
        Assert.Null(Line("OnBoarding"));
        AddUnderPreset("turn");
        Assert.Equal("Press Play to Run the Program.", Text("OnBoarding/Board/Message"));
        Assert.NotNull(Line("RunHint"));

        // The level is changed right after the load request; the wait that follows lets the scene
        // start with level 2.
        SceneManager.LoadScene("DemoScene");
        LevelManager.Instance.currentLevel = 2;
        Run("wait 1");
        Assert.Equal("Open the Drive drawer.", Text("OnBoarding/Board/Message"));
        Run("click Drive", "wait 0.2");
        Assert.Equal("Drag the Right Turn Command into the Empty Area.", Text("OnBoarding/Board/Message"));

        SceneManager.LoadScene("DemoScene");
        LevelManager.Instance.currentLevel = 3;
        Run("wait 1");
        Assert.Equal("Drag and Drop any Block here.", Text("OnBoarding/Board/Message"));
        Run("click OnBoarding");
        Assert.Equal("Drag a block to the trash can to delete it.", Text("OnBoarding/Board/Message"));
        // Trashing the preset move on level 3 is the step its hint asks for, and it brings up the
        // closing hint.
        Run("click OnBoarding", "drag move(Clone) 1200 80", "wait 0.6");
        Assert.Equal("Well done! Now press Play to run the program.", Text("OnBoarding/Board/Message"));
    }

    [Fact]
    public void Onboarding_hint_on_chapter_four_level_one_after_the_light_drawer()
    {
        // In chapter 4, the hint shows only on level 1 and only after the Lights drawer opens.
        // Level 2 has none.
        PlayLevel(4, 1, AllChapters);
        Assert.Null(Line("OnBoarding"));
        Run("click Lights", "wait 0.2");
        Assert.Equal("Drag and Drop Play Sticker after clicking on Drive Button.", Text("OnBoarding/Board/Message"));
        SceneManager.LoadScene("DemoScene");
        LevelManager.Instance.currentLevel = 2;
        Run("wait 1", "click Lights", "wait 0.2");
        Assert.Null(Line("OnBoarding"));
    }
}

public class PlayAreaRuleTests : PlayAreaTestBase
{
    [Theory]
    [InlineData(1, false, 3)]
    [InlineData(3, false, 3)]
    [InlineData(4, false, 2)]
    [InlineData(6, false, 2)]
    [InlineData(7, false, 1)]
    [InlineData(1, true, 1)]
    [InlineData(2, true, 1)]
    public void Stars_by_attempts_and_solution_seen(int attempts, bool seen, int stars)
    {
        Start();
        var lm = LevelManager.Instance;
        lm.currentChapter = 2;
        lm.currentLevel = 5;
        lm.LevelAttempts = attempts;
        lm.isSolutionSeen = seen;
        // The popup is kept inactive while its stars and buttons are wired, so its startup runs
        // only once they are set. One second of player time lets it save the count.
        var popup = new GameObject("Win");
        popup.SetActive(false);
        var s = popup.AddComponent<StarAndAppriciation>();
        s.star1 = new GameObject("1"); s.star2 = new GameObject("2"); s.star3 = new GameObject("3"); s.extraCredit = new GameObject("EC");
        s.menu = new GameObject("Menu").AddComponent<Button>();
        s.next = new GameObject("Next").AddComponent<Button>();
        popup.SetActive(true);
        EngineHost.Wait(1);
        // The table shows 1 to 3 attempts giving 3 stars, 4 to 6 giving 2 and 7 giving 1. A seen
        // solution gives 1 at any attempt count.
        Assert.Equal(stars, PlayerPrefs.GetInt("CH_2LVL_5StarCount"));
    }

    [Fact]
    public void Unlock_keys_and_flags()
    {
        Directory.CreateDirectory(Path.Combine(Dir, "data"));
        File.WriteAllText(Path.Combine(Dir, "data", "playerprefs.json"), "{\"ints\":{\"CH_3\":1,\"CH_3LVL_2\":1,\"CH_4LVL_10\":1}}");
        Start();
        var lm = LevelManager.Instance;
        var chapters = lm.mChapterList.mChapterInfoArray;
        // Chapter 1 is open with no key at all, and only the chapters with a key are open besides.
        // In chapter 3, level 1 is open without a key, and level 2 is opened by its key.
        Assert.Equal(new[] { true, false, true, false, false }, chapters.Select(c => c.isUnlocked));
        Assert.Equal(new[] { true, true, false }, chapters[2].levels.Take(3).Select(l => l.isUncloked));
        // "CH_4LVL_10" opens activity 4, at index 3. Activity 1 stays closed without chapter 1's
        // level 10 key.
        Assert.True(lm.mActivityList.mActivityInfo[3].isUnlocked);
        Assert.False(lm.mActivityList.mActivityInfo[0].isUnlocked);

        lm.currentChapter = 1;
        lm.currentLevel = 3;
        // From level n, the next level's key n + 1 is written and the loaded level is unlocked
        // too. From 3 that is "CH_1LVL_4".
        lm.NextUnlockLevel();
        Assert.Equal(1, PlayerPrefs.GetInt("CH_1LVL_4"));
        Assert.True(chapters[0].levels[3].isUncloked);
        lm.currentLevel = 9;
        lm.NextUnlockLevel();
        Assert.True(lm.mActivityList.mActivityInfo[0].isUnlocked);      // "CH_1LVL_10" opens activity 1
        lm.currentLevel = 10;
        // From level 10 there is no level 11 key. Moving on is NextChapterUnlock's job, which
        // opens the next chapter and its level 1, and writes nothing after chapter 5.
        lm.NextUnlockLevel();
        Assert.False(PlayerPrefs.HasKey("CH_1LVL_11"));
        lm.NextChapterUnlock();
        Assert.Equal(1, PlayerPrefs.GetInt("CH_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("CH_2LVL_1"));
        Assert.True(chapters[1].isUnlocked && chapters[1].levels[0].isUncloked);
        lm.currentChapter = 5;
        lm.NextChapterUnlock();
        Assert.False(PlayerPrefs.HasKey("CH_6"));
    }

    [Fact]
    public void Level_data_for_levels_and_activities()
    {
        Start();
        var lm = LevelManager.Instance;
        lm.currentChapter = 3;
        lm.currentLevel = 4;
        // Chapter 3, level 4 allows 6 blocks, and its map and toolbox come from that chapter and
        // level.
        Assert.Equal(6, lm.getMaxBlocks());
        Assert.Equal("Map 3-4", lm.getMapSprite().name);
        Assert.Contains("controls_repeat_ext", lm.getToolBoxBlock());
        Assert.Contains("start_block", lm.getPresent());
        // With isLevel false, the same getters answer for the activity in currentActvity. The
        // solution is that activity's resource text as it stands.
        lm.isLevel = false;
        lm.currentActvity = 2;
        Assert.Equal("Activity Map 2", lm.getMapSprite().name);
        Assert.Contains("light_pattern_color", lm.getToolBoxBlock());
        Assert.Equal(Resources.Load<TextAsset>("Levels/activity2").text, lm.getSolution());
    }

    [Fact]
    public void Snap_within_one_and_a_half_world_units_of_an_anchor()
    {
        PlayLevel(1, 1);
        var move = Obj("BlockPanel/move(Clone)").GetComponent<BlockData>();
        // The anchors are computed on demand. Anchor 0 is the block's own corner and anchor 1 is
        // where a following block's corner goes.
        move.setAnchors();
        var a = move.anchorpoint.Select(OnScreen).ToList();
        Assert.Equal(new Vector3(340, 571, 0), a[0]);        // top-left corner
        Assert.Equal(new Vector3(340, 522, 0), a[1]);        // where the next block's corner goes
        FromDrawer("Drive", "DriveDrawer", "turn", 340, 422);  // 100 px = 1.4 units below: snaps
        Assert.Equal(new Vector3(340, 522, 0), ScreenPos("turn(Clone)"));
        // A drop farther than the snap distance from every anchor leaves the block loose where it
        // was dropped, and the program keeps only the preset.
        Run("drag turn(Clone) 340 400", "wait 0.6");        // 122 px = 1.7 units: stays loose
        Assert.Equal(new[] { "start_block", "move forward 1" }, Program());
        Assert.Equal(new Vector3(340, 400, 0), ScreenPos("turn(Clone)"));
    }

    [Fact]
    public void Data_files_solutions_fit_their_toolbox_and_limit_and_read_back_the_same()
    {
        // The limits array holds 50 entries in chapter order. Chapter c, level l is at (c - 1) *
        // 10 + l - 1, so chapter 3, level 4 is at index 23.
        var limits = JsonUtility.FromJson<PlayArea.Limits>(Resources.Load<TextAsset>("Levels/limits").text);
        for (int c = 1; c <= 5; c++)
        {
            string toolbox = Resources.Load<TextAsset>("Levels/ch" + c + "_toolbox").text;
            var seen = new HashSet<string>();
            for (int l = 1; l <= 10; l++)
            {
                string xml = Resources.Load<TextAsset>("Levels/ch" + c + "_level" + l).text;
                // No two levels of one chapter may have the same XML.
                Assert.True(seen.Add(xml), "chapter " + c + " level " + l + " repeats an earlier level");
                var blocks = BlocklyXmlHelper.Instance.loadBlocksFromXml(xml);
                // Each level file holds a single top-level block, the start block.
                Assert.Equal("start_block", Assert.Single(blocks).mType);
                // Writing the loaded blocks back must give a program the same as the file, so
                // loading loses nothing.
                BlocklyXmlHelper.writeToXmlImpl(blocks);
                Assert.True(RobotProgram.SameProgram(BlocklyXmlHelper.XMLstring, xml));
                // Shape entries for blocks read "block <type>", and the first 6 characters are cut
                // off. The start block and number blocks are left out of both the count and the
                // toolbox check.
                var shape = RobotProgram.Shape(xml).Where(s => s.StartsWith("block ")).Select(s => s.Substring(6)).ToList();
                Assert.True(shape.Count(t => t != "start_block" && t != "math_number") <= limits.levels[(c - 1) * 10 + l - 1]);
                Assert.All(shape.Where(t => t != "start_block" && t != "math_number"), t => Assert.Contains("\"" + t + "\"", toolbox));
            }
        }
        foreach (var type in new[] { "move", "turn", "light", "light_pattern_color", "play_stickers", "play_emoticons", "controls_repeat_ext", "start_block" })
        {
            // Each block type has a definition that names the same type, and a default XML that
            // loads as that type.
            var def = new BlockDefinition(Resources.Load<TextAsset>("Blocks/" + type).text);
            Assert.Equal(type, def.mTypeName);
            var block = BlocklyXmlHelper.Instance.loadBlocksFromXml(Resources.Load<TextAsset>("Blocks/" + type + "_default").text)[0];
            Assert.Equal(type, block.mType);
            for (int i = 0; i < block.inputGroup.Count; i++)
                if (block.inputGroup[i].field != null)      // each default value is one of its options
                    Assert.Contains(Enumerable.Range(0, def.args[i]["options"].AsArray.Count), k => def.args[i]["options"][k][1] == block.inputGroup[i].field.value);
        }
    }
}
