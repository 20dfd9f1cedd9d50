// Tests of the Android side: AndroidInterface with the Android app and robot stand-in behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android;
using blockly;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own engine and AndroidDevice through Start, and engine, UserManager and
/// WSHelper state is static, so the tests depend on the assembly setting that runs them one at a
/// time.
/// </summary>
public class AndroidTests
{
    /// <summary>A fresh engine, the stand-in with these settings, and AndroidInterface started (robot list and user received).</summary>
    static (AndroidInterface ai, AndroidDevice device) Start(Action<DeviceSettings> change = null)
    {
        EngineHost.Reset();
        // CreateTempSubdirectory gives a new folder on every call, so files one test writes under
        // DataPath are never read by the next.
        EngineHost.DataPath = Directory.CreateTempSubdirectory("androidtests").FullName;
        DeviceSettings settings = DeviceSettings.Default;
        // The settings are changed before AndroidDevice is built from them, so the device already
        // answers with them when AndroidInterface starts below.
        change?.Invoke(settings);
        AndroidDevice device = new AndroidDevice(settings);
        device.Install();
        AndroidInterface ai = new GameObject("AndroidInterface").AddComponent<AndroidInterface>();
        // Start-up answers such as the robot list and the user arrive in later frames, so the
        // engine is advanced before the tuple is returned and the tests can assert at once.
        EngineHost.Wait(0.2f);
        return (ai, device);
    }

    [Fact]
    public void RobotSearchUserAndLoginComeFromTheSettings()
    {
        // Two robots and a logged-out user with one game entry; each assert below checks that one
        // of these values reached AndroidInterface or UserManager unchanged.
        var (ai, device) = Start(s =>
        {
            s.robots = new List<string> { "Mico-Red", "Mico-Blue" };
            s.loggedIn = false;
            s.user = (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(
                "{\"email\":\"kid@example.com\",\"parent_user_id\":\"p7\",\"userGames\":{\"game\":[{\"gameName\":\"codemaster\",\"flag\":0}]}}");
        });
        Assert.Equal(new[] { "Mico-Red", "Mico-Blue" }, ai.botsList);
        // The new component registers itself as the shared INSTANCE.
        Assert.Same(ai, AndroidInterface.INSTANCE);
        Assert.Equal(0, ai.CheckLoginStatus());
        Assert.Equal("kid@example.com", UserManager.sharedInstance.USER.email);
        Assert.Equal("p7", UserManager.sharedInstance.USER.parent_user_id);
        Assert.Equal(0, UserManager.sharedInstance.USER.userGames.game.Single(g => g.gameName == "codemaster").flag);

        // Refresh: the list follows the robots now in range.
        device.Settings.robots = new List<string> { "Mico-Green" };
        ai.FindRobots();
        // FindRobots answers in a later frame as well, so botsList is read only after another
        // tenth of a second.
        EngineHost.Wait(0.1f);
        Assert.Equal(new[] { "Mico-Green" }, ai.botsList);

        // getBaseURL returns nothing, so its effect is checked through WSHelper's BASE_URL, which
        // must equal the device's baseUrl setting.
        ai.getBaseURL();
        Assert.Equal(device.Settings.baseUrl, WSHelper.sharedInstance.BASE_URL);
    }

    [Fact]
    public void ConnectRunsThroughA2dpToTts_AndUpdateCheckAnswersTheSetting()
    {
        // With updateRequired set, the update check answers with status True.
        var (ai, device) = Start(s => s.updateRequired = true);
        var seen = new List<string>();
        ai.Robotconnect += d => seen.Add("connect " + d.status);
        ai.A2DPinit += d => seen.Add("a2dp " + d.status);
        ai.TTSinit += () => seen.Add("tts");
        ai.AppUpdate += d => seen.Add("update " + d.status);

        // The update check is sent before the connect, and the expected list shows the answers
        // keep that order, with A2DP and then TTS set up only after a successful connect.
        ai.CheckForUpdate("Mico-Black");
        ai.RobotConnect("Mico-Black");
        EngineHost.Wait(0.3f);
        Assert.Equal(new[] { "update True", "connect True", "a2dp True", "tts" }, seen);
        Assert.True(ai.IS_BOT_CONNECTED);
        Assert.Equal("Mico-Black", device.ConnectedRobot);

        seen.Clear();
        // Mico-Elsewhere gives a failed connect, and the test expects no A2DP or TTS event to
        // follow a failure.
        ai.RobotConnect("Mico-Elsewhere");
        EngineHost.Wait(0.3f);
        Assert.Equal(new[] { "connect False" }, seen);
    }

    [Fact]
    public void StatsEnquiryGivesBatteryThenLow_AndUnaskedMessagesArrive()
    {
        var (ai, device) = Start(s => { s.batteryLevel = 37; s.charging = true; s.batteryLow = true; });
        var order = new List<int>();
        // Each handler records the code that device.Send uses for the same message further down
        // (24 for battery status, 62 for low battery), so order holds the sequence in which the
        // events fire.
        ai.OnGetBatteryStatus += d => order.Add(24);
        ai.OnLowBattery += d => order.Add(62);
        // StartStatsEnquiry only sends the requests; batteryLevel stays 0 until the engine runs a
        // frame.
        ai.StartStatsEnquiry();
        Assert.Equal(0, ai.batteryLevel); // answers come a frame later
        EngineHost.Wait(0.1f);
        Assert.Equal(new[] { 24, 62 }, order);
        Assert.Equal(37, ai.batteryLevel);
        Assert.True(ai.isChargerConnect);
        Assert.True(ai.isLowBattery);

        // Unasked messages change the state as well: 24 with false and "90" sets the level to 90
        // and clears the charger flag, and 62 with empty data clears the low-battery flag.
        device.Send(24, false, "90");
        device.Send(62, false, "");
        EngineHost.Wait(0.1f);
        Assert.Equal(90, ai.batteryLevel);
        Assert.False(ai.isChargerConnect);
        Assert.False(ai.isLowBattery);
    }

    /// <summary>
    /// A start block followed by repeat 2 { move forward 1, light red }; the calls below change one
    /// field or one block type in it.
    /// </summary>
    const string Solution =
        "<xml xmlns=\"http://www.w3.org/1999/xhtml\">" +
        "<block type=\"start_block\" id=\"s1\" x=\"10\" y=\"20\" deletable=\"false\"><next>" +
        "<block type=\"controls_repeat_ext\" id=\"r1\">" +
        "<value name=\"TIMES\"><shadow type=\"math_number\" id=\"n1\"><field name=\"NUM\">2</field></shadow></value>" +
        "<statement name=\"DO\"><block type=\"move\" id=\"m1\"><field name=\"DIRECTION\">forward</field><field name=\"STEPS\">1</field><next>" +
        "<block type=\"light\" id=\"l1\"><field name=\"COLOR\">red</field></block></next></block></statement>" +
        "</block></next></block></xml>";

    [Fact]
    public void RunProgramAnswersWhetherItEqualsTheSolution()
    {
        var (ai, device) = Start();
        var results = new List<bool>();
        ai.BlockExeDone += d => results.Add(d.status);

        // As MenuManager.PlayButtonAction: the blocks written back to XML, then "$!$" and the solution.
        BlocklyXmlHelper.writeToXmlImpl(BlocklyXmlHelper.Instance.loadBlocksFromXml(Solution));
        string program = BlocklyXmlHelper.XMLstring;
        // Only this first pair matches; the next three change the colour, the repeat count, or a
        // block type on the program side, and BlockExeDone reports false for each.
        ai.sendXMLToAndroid(program + "$!$" + Solution);
        ai.sendXMLToAndroid(program + "$!$" + Solution.Replace(">red<", ">blue<"));
        ai.sendXMLToAndroid(program + "$!$" + Solution.Replace(">2<", ">3<"));
        ai.sendXMLToAndroid(program.Replace("move", "turn") + "$!$" + Solution);
        EngineHost.Wait(0.1f);
        // One result arrives per call and in the order sent, so the list lines up with the four
        // calls above.
        Assert.Equal(new[] { true, false, false, false }, results);

        // The robot runs the blocks in order, the repeat's statement twice.
        var actions = RobotProgram.Run(program).Select(a => a.Trim().Split(' ')[0]).ToList();
        // The first word of each action string is its block type, so trimming and splitting reduce
        // the actions to the list compared here; with TIMES at 2 the move and light pair appears
        // twice.
        Assert.Equal(new[] { "start_block", "controls_repeat_ext", "move", "light", "move", "light" }, actions);
    }

    [Fact]
    public void ExpressionPlaySendsEachPart_AndHeardSpeechIsSpoken()
    {
        var (ai, device) = Start(s => s.speechHeard = "hello robot");
        var sent = new List<DeviceMessage>();
        // A wrapper replaces the Android bridge, records every getEvent payload as a
        // DeviceMessage, and then hands the call to the device, so the robot still answers.
        EngineHost.Android = (cls, method, args) =>
        {
            if (method == "getEvent") sent.Add(JsonUtility.FromJson<DeviceMessage>((string)args[0]));
            return device.Call(cls, method, args);
        };
        string expression = "<block><expression>{" +
            "\"rx\":{\"seqCount\":1,\"seq\":[{\"pattern\":1,\"color\":3,\"time\":500}]}," +
            "\"ix\":{\"seqCount\":1,\"seq\":[{\"frame\":4,\"rate\":1}]}," +
            "\"mx\":{\"seqCount\":1,\"seq\":[{\"linear\":10,\"angular\":0,\"time\":300,\"type\":1}]}," +
            "\"tx\":{\"seqCount\":1,\"seq\":[{\"data\":\"Hi there\"}]}," +
            "\"ax\":{\"seqCount\":1,\"seq\":[{\"data\":\"yay.wav\"}]}}</expression></block>";
        // ExpressionPlay sends every part during the call, so sent is checked with no engine wait.
        ai.ExpressionPlay(expression);
        // The send order is not the key order rx, ix, mx, tx, ax: the text goes out third as code
        // 1 with its bytes, the sound file name fourth as code 4, and the motion JSON last as code
        // 10.
        Assert.Equal(new[] { 7, 6, 1, 4, 10 }, sent.Select(m => m.code));
        Assert.Equal("Hi there", Encoding.UTF8.GetString(sent[2].bdata));
        Assert.Equal("yay.wav", sent[3].data);
        Assert.Contains("\"linear\":10", sent[4].data);

        sent.Clear();
        ai.RunSpeechReco();
        EngineHost.Wait(0.1f);
        // Recognition sends 15; the text the device reports as heard is then spoken back as a
        // code-1 message carrying the text as bytes, the same code as the expression's text part.
        Assert.Equal(new[] { 15, 1 }, sent.Select(m => m.code));
        Assert.Equal("hello robot", Encoding.UTF8.GetString(sent[1].bdata));
    }
}
