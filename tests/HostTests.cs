// Tests of the host: the jobs up to the play area, typed as a user would, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// One player per test: a temp data folder, a device settings file, the player log kept.
public abstract class HostTestBase : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "hosttest-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();

    /// <summary>
    /// The folder is created before Start writes device.json into it, and Reset runs before the
    /// handler is attached, so each test begins from a reset host with an empty Log.
    /// </summary>
    protected HostTestBase()
    {
        Directory.CreateDirectory(Dir);
        EngineHost.Reset();
        EngineHost.Logged += Log.Add;
    }

    /// <summary>
    /// Teardown undoes the constructor: it detaches the handler, resets the host and deletes the
    /// folder. Detaching with the same Log.Add method group works because delegates over the same
    /// target and method compare equal.
    /// </summary>
    public void Dispose()
    {
        EngineHost.Logged -= Log.Add;
        EngineHost.Reset();
        // The folder is deleted recursively. An IOException, such as a file still held open, is
        // swallowed so cleanup cannot fail a test that already passed; other exception types still
        // propagate.
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    /// Starts the player on Splash; settings: the device settings JSON (keys left out keep the defaults).
    protected void Start(string settings = "{}", Dictionary<string, string> hosts = null)
    {
        // The settings text is written verbatim. The data folder is only named here, not created,
        // so tests that seed playerprefs.json create it themselves before calling Start.
        string device = Path.Combine(Dir, "device.json");
        File.WriteAllText(device, settings);
        var o = new Player.Options { Device = device, Data = Path.Combine(Dir, "data") };
        // The host map in Options is replaced only when a map is passed; otherwise whatever
        // Options holds by default stays.
        if (hosts != null) o.Hosts = hosts;
        Player.Start(o);
    }

    /// Types the commands; returns what they printed.
    protected string Run(params string[] commands)
    {
        // Each command's printed output is appended in order with no separator. A Contains check
        // on the result therefore sees markers such as "[scene HomeScreen]" printed by any of the
        // commands.
        var sb = new StringBuilder();
        foreach (var c in commands)
            sb.Append(Player.Run(c));
        return sb.ToString();
    }

    protected string Show() { return Run("show"); }

    /// The line of `show` for the first object of that name (trimmed).
    protected string Line(string name)
    {
        // Trimming removes the indentation and any trailing '\r' from each line. The name must
        // match exactly or be followed by a space, so "Level1" does not match "Level10". The
        // method returns null when nothing matches, which is what the Assert.Null checks rely on.
        return Show().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l == name || l.StartsWith(name + " "));
    }

    /// <summary>
    /// This is a substring match over every line logged since the constructor, or since Log.Clear.
    /// </summary>
    protected bool Logged(string text) { return Log.Any(l => l.Contains(text)); }

    /// Splash, robot search, auto-connect of the single robot: the home screen.
    protected void ToHome(string settings = "{}")
    {
        Start(settings);
        // The three waits are issued as separate commands, 4, 6 and 4 seconds of player time. The
        // assertion fails the calling test right here if the home screen was not reached.
        Run("wait 4", "wait 6", "wait 4");
        Assert.Equal("HomeScreen", EngineHost.ActiveScene);
    }

    /// <summary>
    /// Two robots mean the search lists a choice. Unlike the single robot of the default settings,
    /// neither is connected by itself.
    /// </summary>
    protected const string TwoRobots = "{\"robots\": [\"Mico-Black\", \"Mico-Blue\"]}";
}

public class ConnectionJobTests : HostTestBase
{
    [Fact]
    public void Splash_then_robot_selection()
    {
        Start();
        // Splash is the first scene. After 3.5 seconds the output of the wait carries the
        // scene-change marker for BotSelection.
        Assert.StartsWith("scene Splash", Show());
        Assert.Contains("[scene BotSelection]", Run("wait 3.5"));
        Assert.NotNull(Line("SearchingPanel"));
        // The user data has arrived; the game's log keeps the password out.
        Assert.Equal("parent@example.com", UserManager.sharedInstance.USER.email);
        // The password text may appear only in lines logged by the robot side, which are prefixed
        // "Robot:". Any other line containing it fails the test.
        Assert.DoesNotContain(Log, l => l.Contains("secret") && !l.StartsWith("Robot:"));
    }

    [Fact]
    public void Login_gate_shows_parental_login()
    {
        // With loggedIn false, the splash leads to ParentalLogin instead of the robot search. Its
        // OK button ends the player.
        Start("{\"loggedIn\": false}");
        Run("wait 4");
        Assert.NotNull(Line("ParentalLogin"));
        Assert.Null(Line("SearchingPanel"));
        Run("click ParentalLogin/OK");
        Assert.True(Player.Quit);
    }

    [Fact]
    public void Login_gate_without_email()
    {
        // An empty email is enough to trigger the same login gate, even though the device settings
        // do not set loggedIn to false.
        Start("{\"user\": {\"email\": \"\"}}");
        Run("wait 4");
        Assert.NotNull(Line("ParentalLogin"));
    }

    [Fact]
    public void Robot_search_lists_buttons_and_refreshes()
    {
        Start(TwoRobots);
        // The waits are 4 seconds for the splash and 5.5 for the search, after which each found
        // robot has a button whose Title shows its name.
        Run("wait 4", "wait 5.5");
        string screen = Show();
        Assert.Contains("Title \"Mico-Black\"", screen);
        Assert.Contains("Title \"Mico-Blue\"", screen);
        // Adding to the live settings list stands for a robot coming into range after the first
        // search. Only the Refresh click can pick it up.
        Device.Current.Settings.robots.Add("Mico-Red");
        Run("click Refresh", "wait 2.5");
        screen = Show();
        Assert.Contains("Title \"Mico-Red\"", screen);
        // Three titles, not five, show that the refresh replaced the old buttons rather than
        // adding to them.
        Assert.Equal(3, screen.Split('\n').Count(l => l.Trim().StartsWith("Title \"Mico-")));
    }

    [Fact]
    public void Connect_a_chosen_robot_to_the_home_screen()
    {
        Start(TwoRobots);
        // "#2" selects the second button of that name; the logs below confirm it is Mico-Blue, the
        // second robot in the list.
        Run("wait 4", "wait 5.5", "click BluetoothMenuButton(Clone)#2", "wait 1");
        // The robot's version is checked, with a request naming it and an "up to date" answer,
        // before the connection and its audio and speech steps are logged.
        Assert.True(Logged("\"botname\":\"Mico-Blue\"") && Logged("-> up to date"));
        Assert.True(Logged("Robot: connected to Mico-Blue"));
        Assert.True(Logged("Robot: audio link up"));
        Assert.True(Logged("Robot: speech ready"));
        Assert.NotNull(Line("DeviceConnectedPanel(Clone)"));
        Assert.True(Logged("Robot: says \"Hello! Let's code together.\""));
        // The connected panel stays up, and the greeting is spoken. Three more seconds lead on to
        // the home screen.
        Assert.Contains("[scene HomeScreen]", Run("wait 3"));
    }

    [Fact]
    public void A_single_robot_connects_by_itself()
    {
        Start();
        Run("wait 4", "wait 5.5");
        // The default settings hold one robot, Mico-Black. The search alone connects it, with no
        // click.
        Assert.True(Logged("Robot: connected to Mico-Black"));
        Run("wait 4");
        Assert.Equal("HomeScreen", EngineHost.ActiveScene);
    }

    [Fact]
    public void Update_required_shows_the_mandatory_update_and_downloads_firmware()
    {
        // This uses the real web server, serving from a folder under this test's own directory, on
        // a port that was free a moment earlier. The finally block stops it even when an assertion
        // fails.
        var server = new WebServer.Server();
        int port = FreePort();
        server.Start(port, Path.Combine(Dir, "server"));
        try
        {
            Assert.StartsWith("Status \"Download Complete.", DownloadFirmware(port));
            Assert.Equal("Progress value=1", Line("Progress"));
            // A completed download ends with the progress bar at exactly 1 and the firmware saved
            // as diff.bin in the data folder.
            Assert.True(File.Exists(Path.Combine(Dir, "data", "diff.bin")));
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void Firmware_that_cannot_be_downloaded_is_not_saved()
    {
        int port = FreePort();
        var server = new System.Net.HttpListener();
        // A bare HttpListener is used so the test can choose each answer. It listens only on the
        // loopback address and the chosen port.
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // The firmware server names a file that it then does not have.
        System.Threading.Tasks.Task.Run(() =>
        {
            // The loop answers every non-GET request, such as the firmware lookup, with JSON
            // naming missing.bin, and every GET with a 404. It runs until server.Stop in the
            // finally block ends listening.
            while (server.IsListening)
            {
                var ctx = server.GetContext();
                byte[] body = Encoding.UTF8.GetBytes("{\"response\": \"http://127.0.0.1:" + port + "/missing.bin\"}");
                if (ctx.Request.HttpMethod == "GET") ctx.Response.StatusCode = 404;
                else ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        });
        try
        {
            Assert.StartsWith("Status \"Download failed: 404", DownloadFirmware(port));
            // A failed download must not leave a diff.bin behind, partial or empty.
            Assert.False(File.Exists(Path.Combine(Dir, "data", "diff.bin")));
        }
        finally { server.Stop(); }
    }

    /// Update required: the update panel, then the firmware from the server on that port; the status line once it ends.
    string DownloadFirmware(int port)
    {
        // Requests for the host "firmware.example" are sent to the local server on that port
        // instead. The JSON turns on the update requirement for the found robot.
        Start("{\"updateRequired\": true}", new Dictionary<string, string> { { "firmware.example", "127.0.0.1:" + port } });
        Run("wait 4", "wait 5.5");
        Assert.NotNull(Line("MandatoryUpdate"));
        // While the mandatory update panel is up, the robot has not been connected; only the
        // Update click starts anything on the robot side.
        Assert.False(Logged("Robot: connected"));
        Run("click MandatoryUpdate/Update");
        Assert.True(Logged("Robot: updating Mico-Black"));
        string status = null;
        // Polling runs at most 50 rounds of 0.2 seconds, which is 10 seconds of player time, until
        // a Status line starting "Download " appears. If none appears the method returns null, and
        // the caller's StartsWith fails.
        for (int i = 0; i < 50 && status == null; i++)
            status = Run("wait 0.2", "show").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("Status \"Download "));
        return status;
    }

    static int FreePort()
    {
        // Port 0 asks the system for any free loopback port. The listener is stopped again so the
        // test server can bind that port.
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    [Fact]
    public void Connection_failed_panel_back_try_again_and_escape()
    {
        Start(TwoRobots);
        Run("wait 4", "wait 5.5");
        // Removing the robot after the search leaves its button on screen while the robot itself
        // can no longer be reached. The first button, with no "#", is Mico-Black.
        Device.Current.Settings.robots.Remove("Mico-Black");   // out of range since the search
        Run("click BluetoothMenuButton(Clone)", "wait 1");
        Assert.True(Logged("Robot: cannot reach Mico-Black"));
        Assert.NotNull(Line("DeviceNOTConnectedPanel(Clone)"));
        // The screen's own try again asks the robot once more: still out of range, it fails again.
        BluetoothConnectionScreen.instance.OnClick_TryAgainButton_DeviceNOTConnected();
        Run("wait 3");
        // A count of two failed attempts shows the screen's own try-again really asked the robot
        // again, and did not just redraw the panel.
        Assert.Equal(2, Log.Count(l => l.Contains("Robot: cannot reach Mico-Black")));
        Assert.NotNull(Line("DeviceNOTConnectedPanel(Clone)"));
        // The TryAgain button, unlike the direct call above, goes back to BotSelection and a fresh
        // search.
        Assert.Contains("[scene BotSelection]", Run("click TryAgain"));
        // After the new search and this android message, the not-connected panel is up again. This
        // is what lets Escape and then Back each be checked from the same state.
        Run("wait 5.5", "android 8 false");
        Assert.NotNull(Line("DeviceNOTConnectedPanel(Clone)"));
        Assert.Contains("[scene BotSelection]", Run("key Escape"));
        Run("wait 5.5", "android 8 false");
        Assert.Contains("[scene BotSelection]", Run("click DeviceNOTConnectedPanel(Clone)/Back"));
        Assert.NotNull(Line("SearchingPanel"));
    }

    [Fact]
    public void Compatibility_toggle_is_kept_and_sent()
    {
        Start(TwoRobots);
        Run("wait 4", "wait 5.5");
        // Compatibility starts on and is sent to the robot as soon as the search screen opens.
        // Turning it off is logged and stored as BT_COMP = 0.
        Assert.Equal("Compatibility [toggleOn]", Line("Compatibility"));
        Assert.True(Logged("Robot: bluetooth compatibility on"));
        Run("click Compatibility");
        Assert.Equal("Compatibility [toggleOff]", Line("Compatibility"));
        Assert.True(Logged("Robot: bluetooth compatibility off"));
        Assert.Equal(0, PlayerPrefs.GetInt("BT_COMP"));

        // Next run: kept; a single robot is then not connected by itself.
        EngineHost.Reset();
        Log.Clear();
        Start();
        Run("wait 4", "wait 5.5");
        Assert.Equal("Compatibility [toggleOff]", Line("Compatibility"));
        Run("wait 3");
        // With compatibility off, even the single default robot is not connected by itself, and
        // the player stays on BotSelection.
        Assert.False(Logged("Robot: connected"));
        Assert.Equal("BotSelection", EngineHost.ActiveScene);
    }

    [Fact]
    public void Dropdown_picker_permission_refresh_connect()
    {
        // In this user's game list the game is present with flag 0. The dropdown picker then asks
        // the user to enable the game, and the robot search only starts from FindRobots.
        Start("{\"robots\": [\"Mico-Black\", \"Mico-Blue\"], \"user\": {\"email\": \"p@example.com\", \"userGames\": {\"game\": [{\"gameName\": \"codemaster\", \"flag\": 0}]}}}");
        Run("wait 4");
        Assert.Equal("Message \"Please enable game from My Ixtenor app.\"", Line("Message"));
        Run("click FindRobots");
        Assert.Equal("Message \"Finding available robots.\"", Line("Message"));
        // The Connect button exists only once the search has filled the dropdown, which takes
        // about 3 seconds.
        Assert.Null(Line("Connect"));
        Run("wait 3");
        Assert.NotNull(Line("Connect"));
        // Picking option 1 of the dropdown, counted from 0, selects Mico-Blue, the second robot.
        // Connect then leads to the home screen within 4 seconds.
        Run("pick BotList 1");
        Assert.Contains("caption=\"Mico-Blue\"", Line("BotList"));
        Run("click Connect");
        Assert.Equal("Message \"Connecting Mico-Blue\"", Line("Message"));
        Assert.Contains("[scene HomeScreen]", Run("wait 4"));
        Assert.True(Logged("Robot: connected to Mico-Blue"));
    }

    [Fact]
    public void Dropdown_picker_refreshed_twice_lists_each_robot_once()
    {
        Start("{\"robots\": [\"Mico-Black\", \"Mico-Blue\", \"Mico-Red\"]}");
        Run("wait 4", "click FindRobots", "wait 3", "click FindRobots", "wait 3");
        // After two searches over three robots, the dropdown holds 3 options, not 6, so each
        // search rebuilds the list instead of adding to it.
        Assert.Equal(3, Player.Find("BotList").GetComponent<UnityEngine.UI.Dropdown>().options.Count);
    }

    [Fact]
    public void Dropdown_picker_without_game_data()
    {
        // An empty game list gives its own message instead of the enable-game one.
        Start("{\"user\": {\"email\": \"p@example.com\", \"userGames\": {\"game\": []}}}");
        Run("wait 4");
        Assert.Equal("Message \"Game data not available.\"", Line("Message"));
    }
}

public class MenuJobTests : HostTestBase
{
    [Fact]
    public void Home_screen_play_activities_achievements()
    {
        ToHome();
        // Play reaches the level screen after 1.2 seconds and tells the robot the game started.
        Assert.Contains("[scene LevelScreen]", Run("click Play", "wait 1.2"));
        Assert.True(Logged("Robot: game started"));
        Assert.Contains("[scene HomeScreen]", Run("click Back"));
        Assert.Contains("[scene ActivityScreen]", Run("click Activities"));
        Assert.Contains("[scene HomeScreen]", Run("key Escape", "wait 0.1", "click Back"));
        Assert.Contains("[scene Achievements]", Run("click Achievements"));
    }

    [Fact]
    public void Home_screen_exit_popup_and_exit()
    {
        ToHome();
        // Escape opens the exit popup and a second Escape closes it. The Exit button opens it too,
        // and its No button closes it.
        Assert.Null(Line("ExitPopup"));
        Run("key Escape");
        Assert.NotNull(Line("ExitPopup"));
        Run("key Escape");
        Assert.Null(Line("ExitPopup"));
        Run("click Exit");
        Run("click ExitPopup/No");
        Assert.Null(Line("ExitPopup"));
        Run("click Exit");
        // Yes ends the player, and the robot is told the game exited, along with a move.
        Assert.Contains("[quit]", Run("click Yes"));
        Assert.True(Player.Quit);
        Assert.True(Logged("Robot: game exited"));
        Assert.True(Logged("Robot: moves"));
    }

    [Fact]
    public void Volume_sliders()
    {
        ToHome();
        Run("click Settings");
        Assert.Equal("MenuTitle \"Settings\"", Line("MenuTitle"));
        Assert.Equal("Music value=1", Line("Music"));
        // Each slider sets the volume of its audio source directly: Music for the background
        // audio, Sound for the effects. The values are still there when Settings is opened again.
        Run("slide Music 0.3", "slide Sound 0.6");
        Assert.Equal(0.3f, SoundMrg.Instance.BGAudio.volume, 3);
        Assert.Equal(0.6f, SoundMrg.Instance.FXAudio.volume, 3);
        Run("click Close", "click Settings");
        Assert.Equal("Music value=0.3", Line("Music"));
    }

    [Fact]
    public void Chapter_screen_locks_popups_and_open()
    {
        ToHome();
        Run("click Play", "wait 1.2", "wait 0.6");
        Assert.Equal("Chapter1", Line("Chapter1"));
        // With no unlock keys set, only chapter 1 is open. A click on a locked chapter is refused
        // but still brings up a message, which disappears within 3.1 seconds.
        Assert.Equal("Chapter2 [chapterLocked] interactable=false", Line("Chapter2"));
        Assert.Contains("not interactable", Run("click Chapter2"));
        Assert.Equal("Message \"Complete the previous chapter to unlock\"", Line("Message"));
        Run("wait 3.1");
        Assert.Null(Line("PopUp"));
        Run("click Chapter6");
        Assert.Equal("Message \"New exciting chapters coming soon!!!\"", Line("Message"));
        Assert.Contains("[scene Sub-LevelScreen]", Run("click Chapter1", "wait 1.1"));
    }

    [Fact]
    public void Chapter_unlocked_by_its_key()
    {
        ToHome();
        // The key is set after the home screen and before the level screen loads, which is when
        // the chapter buttons read it.
        PlayerPrefs.SetInt("CH_2", 1);
        Run("click Play", "wait 1.2");
        Assert.Equal("Chapter2 [chapterUnlocked]", Line("Chapter2"));
        Assert.Contains("[scene Sub-LevelScreen]", Run("click Chapter2", "wait 1.1"));
        Assert.StartsWith("ChapterNumber \"CHAPTER 2 : ", Line("ChapterNumber"));
    }

    [Fact]
    public void Level_screen_title_locks_stars_and_open()
    {
        ToHome();
        // The keys are named "CH_<chapter>LVL_<level>" to unlock a level and "...StarCount" for
        // its stars. With 3 and 1 stars set, level 1 shows all three on and level 2 shows only the
        // first.
        PlayerPrefs.SetInt("CH_1LVL_2", 1);
        PlayerPrefs.SetInt("CH_1LVL_1StarCount", 3);
        PlayerPrefs.SetInt("CH_1LVL_2StarCount", 1);
        Run("click Play", "wait 1.2", "click Chapter1", "wait 1.1");
        string screen = Show();
        Assert.Matches("ChapterNumber \"CHAPTER 1 : [^\"]+\"", screen);
        Assert.Equal("Level2 [levelUnlocked]", Line("Level2"));
        Assert.Equal("Level3 [levelLocked] interactable=false", Line("Level3"));
        // Stars ends every line with "\n", the last one too, so a trailing "\n" in the search
        // string anchors it to a whole line.
        Assert.Contains("Star1 [starOn]\n", Stars(screen, 1));
        Assert.Contains("Star3 [starOn]", Stars(screen, 1));
        Assert.Contains("Star1 [starOn]", Stars(screen, 2));
        Assert.Contains("Star2 [starOff]", Stars(screen, 2));
        Assert.Contains("Star1 [starOff]", Stars(screen, 3));
        Assert.Contains("not interactable", Run("click Level3"));
        // Level 1 was played (stars): straight to the play area, no cut scene.
        Run("click Level1", "wait 1.1");
        Assert.Equal(1, LevelManager.Instance.currentLevel);
        Assert.NotEqual("CutScene", EngineHost.ActiveScene);
    }

    // The lines of level n's stars in a `show`.
    static string Stars(string screen, int level)
    {
        var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
        // First throws if the level has no line at all. From the level's line the search skips to
        // the first Star1 and takes three lines, assuming each level's stars are listed under it.
        int i = lines.IndexOf(lines.First(l => l.StartsWith("Level" + level + " ") || l == "Level" + level));
        return string.Join("\n", lines.Skip(i).SkipWhile(l => !l.StartsWith("Star1")).Take(3)) + "\n";
    }

    [Fact]
    public void Cut_scene_before_a_chapters_first_level_and_skip()
    {
        ToHome();
        Run("click Play", "wait 1.2", "click Chapter1", "wait 1.1");
        // Level 1 of a chapter with no stars on it goes through the cut scene first. The story
        // text must not be empty, and Skip goes on to the play area.
        Assert.Contains("[scene CutScene]", Run("click Level1", "wait 1.1"));
        Run("wait 1");
        string story = Line("Story");
        Assert.StartsWith("Story \"", story);
        Assert.True(story.Length > "Story \"\"".Length);
        Assert.Contains("[scene DemoScene]", Run("click Skip"));
    }

    [Fact]
    public void Achievements_bars_badges_popup_certificate()
    {
        ToHome();
        // Ten levels of chapter 1, with 3 stars and an extra credit each, give 30 stars and 10
        // credits. Both bars read 0.2, a fifth of their totals.
        for (int l = 1; l <= 10; l++)
        {
            PlayerPrefs.SetInt("CH_1LVL_" + l + "StarCount", 3);
            PlayerPrefs.SetInt("CH_1LVL_" + l + "EC", 1);
        }
        // The level 10 key counts chapter 1 as finished, which opens badge 1's certificate, while
        // badge 2 only shows what is still needed.
        PlayerPrefs.SetInt("CH_1LVL_10", 1);
        Run("click Achievements", "wait 4.5");
        Assert.Equal("StarBar fill=0.2", Line("StarBar"));
        Assert.Equal("ExtraCreditBar fill=0.2", Line("ExtraCreditBar"));
        Run("click Badge-2");
        Assert.Equal("Message \"Complete chapter 2 to receive this badge\"", Line("Message"));
        Run("click Badge-1");
        Assert.Equal("ChapterNumber \"chapter 1\"", Line("ChapterNumber"));
        Assert.NotEqual("ChapterTitle \"\"", Line("ChapterTitle"));
        Run("click CertificatePop");
        Assert.Null(Line("CertificatePop"));
    }

    [Fact]
    public void Activities_locked_popup_and_play()
    {
        ToHome();
        // Activity 1 opens with chapter 1's level 10 key. Activity 2 is disabled, but a click on
        // it still shows a message.
        PlayerPrefs.SetInt("CH_1LVL_10", 1);
        Run("click Activities");
        Assert.Equal("Activity1 [activityUnlocked]", Line("Activity1"));
        Assert.Equal("Activity2 [activityLocked] disabled", Line("Activity2"));
        Run("click Activity2");
        Assert.Equal("Message \"Complete chapter 2 to open this activity.\"", Line("Message"));
        Run("click Activity1", "wait 1.1", "wait 0.1");
        // An activity runs in the same DemoScene as the levels, with isLevel false and the
        // activity number in currentActvity.
        Assert.False(LevelManager.Instance.isLevel);
        Assert.Equal(1, LevelManager.Instance.currentActvity);
        Assert.Equal("DemoScene", EngineHost.ActiveScene);
    }

    [Fact]
    public void Battery_indicator_low_battery_and_robot_lost()
    {
        // The battery level from the settings is not shown on the home screen. On the level screen
        // it shows as a fill of 0.45.
        ToHome("{\"batteryLevel\": 45}");
        Assert.Null(Line("BatteryIndicator"));
        Run("click Play", "wait 1.2");
        Assert.Equal("Status fill=0.45", Line("Status"));
        Assert.Null(Line("Exclamation"));
        // After this android message, the warning icon and the red robot popup appear in place of
        // the green one, and OK closes the popup.
        Run("android 62 true");
        Assert.NotNull(Line("Exclamation"));
        Assert.NotNull(Line("Red Bot"));
        Assert.Null(Line("Green Bot"));
        Run("click LowBattery/OK");
        Assert.Null(Line("LowBattery"));
        // This message updates the battery indicator, which reads 0.6 after 0.6 seconds. The next
        // one opens the robot-disconnected popup.
        Run("android 24 true 45", "wait 0.6");
        Assert.Equal("Status fill=0.6", Line("Status"));
        Run("android 9 false");
        Assert.NotNull(Line("RobotDisconnected"));
        Run("click RobotDisconnected/OK");
        Assert.Null(Line("RobotDisconnected"));
    }

    [Fact]
    public void Low_battery_after_the_robot_is_lost_opens_no_popup()
    {
        ToHome();
        // Once the disconnect popup has been dismissed, the same low-battery message that opens
        // the red robot popup above opens nothing.
        Run("click Play", "wait 1.2", "android 9 false", "click RobotDisconnected/OK", "android 62 true");
        Assert.Null(Line("Red Bot"));
    }

    [Fact]
    public void Green_robot_closes_itself()
    {
        ToHome();
        // The green robot popup shows on the home screen and has closed within 10.1 seconds with
        // no click.
        Assert.NotNull(Line("Green Bot"));
        Run("wait 10.1");
        Assert.Null(Line("LowBattery"));
    }

    [Fact]
    public void Speech_recognition_is_answered_by_speech()
    {
        ToHome();
        // The recognised text after the flag is spoken back by the robot unchanged, within 0.2
        // seconds.
        Run("android 15 true good morning", "wait 0.2");
        Assert.True(Logged("Robot: says \"good morning\""));
    }

    [Fact]
    public void Music_is_saved_as_wav_files()
    {
        ToHome();
        AndroidInterface.INSTANCE.LoadMusicFromResource();
        var wav = File.ReadAllBytes(Path.Combine(Dir, "data", "beep.wav"));
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
        // A WAV file is a 44-byte header followed by the samples. At 2 bytes a sample, 800 samples
        // give 44 + 1600 = 1644 bytes.
        Assert.Equal(44 + 800 * 2, wav.Length);   // the 800 samples of src/Resources/SFX/beep.wav
    }
}

/// The rules the screens rest on: unlock keys and star display.
public class MenuRuleTests : HostTestBase
{
    /// <summary>
    /// Passing -1 means the star key is never written. Every other count n turns on the first n
    /// stars, and 0 shows the same as no key.
    /// </summary>
    [Theory]
    [InlineData(-1, "starOff", "starOff", "starOff")]
    [InlineData(0, "starOff", "starOff", "starOff")]
    [InlineData(1, "starOn", "starOff", "starOff")]
    [InlineData(2, "starOn", "starOn", "starOff")]
    [InlineData(3, "starOn", "starOn", "starOn")]
    public void Stars_shown_by_star_count(int stars, string s1, string s2, string s3)
    {
        ToHome();
        if (stars >= 0)
            PlayerPrefs.SetInt("CH_1LVL_4StarCount", stars);
        Run("click Play", "wait 1.2", "click Chapter1", "wait 1.1");
        Assert.Equal(new[] { "Star1 [" + s1 + "]", "Star2 [" + s2 + "]", "Star3 [" + s3 + "]" }, StarLines(4));
        // Shown again once the level has no stars: all off.
        PlayerPrefs.DeleteKey("CH_1LVL_4StarCount");
        GameObject level = Player.Find("Level4");
        level.SetActive(false);
        level.SetActive(true);
        Assert.Equal(new[] { "Star1 [starOff]", "Star2 [starOff]", "Star3 [starOff]" }, StarLines(4));
    }

    string[] StarLines(int level)
    {
        var lines = Show().Split('\n').Select(l => l.Trim()).ToList();
        // If the level line is missing, FindIndex gives -1 and Skip(-1) skips nothing. The star
        // lines are then taken from the top of the screen.
        int i = lines.FindIndex(l => l.StartsWith("Level" + level + " ") || l == "Level" + level);
        // The pattern takes only lines for Star1 to Star3 followed by a space, and the first three
        // after the level line.
        return lines.Skip(i).Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, "^Star[123] ")).Take(3).ToArray();
    }

    [Fact]
    public void Level_keys_are_per_chapter()
    {
        // The prefs file is written before the player starts, so the unlock keys are loaded at
        // startup, not set on a running player.
        Directory.CreateDirectory(Path.Combine(Dir, "data"));
        File.WriteAllText(Path.Combine(Dir, "data", "playerprefs.json"), "{\"ints\":{\"CH_2\":1,\"CH_1LVL_2\":1,\"CH_2LVL_5\":1}}");
        ToHome();
        Run("click Play", "wait 1.2", "click Chapter2", "wait 1.1");
        UnityEngine.Object.FindObjectOfType<SubLevel_Mgr>().setButtons();   // the level buttons follow chapter 2's flags, whichever Start runs last
        Assert.Equal("Level1", Line("Level1"));
        // In chapter 2, level 2 stays locked even though "CH_1LVL_2" is set. Only chapter 2's own
        // key "CH_2LVL_5" opens a level here.
        Assert.Equal("Level2 [levelLocked] interactable=false", Line("Level2"));
        Assert.Equal("Level5 [levelUnlocked]", Line("Level5"));
    }

    [Fact]
    public void Chapter_keys_and_coming_soon()
    {
        ToHome();
        // Unlocking chapter 3 does not open chapter 2 before it. Chapter 6 stays locked
        // regardless.
        PlayerPrefs.SetInt("CH_3", 1);
        Run("click Play", "wait 1.2");
        Assert.Equal("Chapter1", Line("Chapter1"));
        Assert.Equal("Chapter2 [chapterLocked] interactable=false", Line("Chapter2"));
        Assert.Equal("Chapter3 [chapterUnlocked]", Line("Chapter3"));
        Assert.Equal("Chapter6 [chapterLocked] interactable=false", Line("Chapter6"));
    }

    [Fact]
    public void Activity_keys_follow_finished_chapters()
    {
        ToHome();
        // Finishing chapter 3, through its level 10 key, opens activity 3 but not activity 1. Each
        // activity follows its own chapter.
        PlayerPrefs.SetInt("CH_3LVL_10", 1);
        Run("click Activities");
        Assert.Equal("Activity1 [activityLocked] disabled", Line("Activity1"));
        Assert.Equal("Activity3 [activityUnlocked]", Line("Activity3"));
    }
}
