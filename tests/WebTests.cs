// Tests of the web services: WSHelper, DashboardManager analytics and DownloadPanel against the web service stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test gets a fresh engine host whose data path is a new temporary directory, a local HTTP
/// server on a free loopback port that serves from a "server" subfolder, and an Android device and
/// WSHelper both pointed at that server. Dispose stops the server once the test ends. Tests advance
/// engine frames with StepUntil while real HTTP traffic runs, and a test fails if its condition is
/// not met within ten seconds. Post turns WSHelper's coroutine callback into a returned pair of
/// response and error. The tests check that analytics from DashboardManager and FAnalytics arrive
/// as server records, that the insert and show endpoints report status and errors, and that
/// DownloadPanel saves a file identical to the server's firmware file.
/// </summary>
public class WebTests : IDisposable
{
    /// <summary>Runs coroutines in tests.</summary>
    public class CoroutineRunner : MonoBehaviour { }

    readonly WebServer.Server server = new WebServer.Server();
    /// <summary>
    /// Picked once per test instance, before the constructor body runs, so the server and base URL
    /// share it.
    /// </summary>
    readonly int port = FreePort();
    readonly string dir = Directory.CreateTempSubdirectory("webtests").FullName;

    public WebTests()
    {
        EngineHost.Reset();
        EngineHost.DataPath = dir;
        // The server root lies inside the same temporary directory as the data path, so the test's
        // files are grouped in one place.
        server.Start(port, Path.Combine(dir, "server"));
        DeviceSettings settings = DeviceSettings.Default;
        settings.baseUrl = "http://127.0.0.1:" + port + "/";
        new AndroidDevice(settings).Install();
        WSHelper.sharedInstance.BASE_URL = settings.baseUrl;
    }

    public void Dispose()
    {
        server.Stop();
    }

    static int FreePort()
    {
        // Binding to port 0 makes the operating system choose an unused port, which is read back
        // before the listener is released for the server to bind.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    /// <summary>Steps frames until the condition holds (real HTTP runs meanwhile), at most ten seconds.</summary>
    static void StepUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineHost.Step();
            // A short sleep gives the HTTP work time between frames instead of spinning.
            System.Threading.Thread.Sleep(5);
        }
        // The condition is checked again so that an expired clock fails the test with "timed out".
        Assert.True(done(), "timed out");
    }

    (JSONNode response, string error) Post(string path, Dictionary<string, object> fields)
    {
        // Coroutines need a MonoBehaviour to run on, so each call creates its own runner object.
        var runner = new GameObject("runner").AddComponent<CoroutineRunner>();
        bool called = false;
        JSONNode response = null;
        string error = null;
        runner.StartCoroutine(WSHelper.sharedInstance.getResponseFromURl(path, fields, (r, e) => { called = true; response = r; error = e; }));
        // The callback sets the flag for both success and error, so a request that fails to
        // connect still ends the wait.
        StepUntil(() => called);
        return (response, error);
    }

    static Dictionary<string, object> Record(string type)
    {
        // The second test removes "total" from this record to provoke an error status.
        return new Dictionary<string, object> { { "user", "u1" }, { "game", "codemaster" }, { "type", type }, { "value", 3.5f }, { "total", "0" } };
    }

    [Fact]
    public void DashboardAnalyticsReachTheServerAndResetLocalRecords()
    {
        var go = new GameObject("DashboardManager");
        // The object stays inactive until the serialized fields are assigned, so its startup code
        // sees them filled.
        go.SetActive(false);
        var dm = go.AddComponent<DashboardManager>();
        dm.blankData = new TextAsset("{\"levelTimeSpent\":0,\"win\":0,\"lose\":0,\"levelPlay\":0,\"session\":0,\"total\":0}");
        dm.uBlank = new TextAsset("{\"uData\":[]}");
        dm.dataSet = new AnalyticsData(); // serialized fields the Inspector fills
        dm.uldata = new UserLevelData();
        go.SetActive(true);
        EngineHost.Wait(0.2f); // AndroidInterface and DashboardManager start; the user (code 31) arrives
        AndroidInterface.INSTANCE.getBaseURL();
        Assert.Equal(1, PlayerPrefs.GetInt("TimesPlayed"));

        dm.UserLevel(1, 2, 30f, true);
        dm.SendAnalytics();
        dm.SendUserArrayAnalytics();
        // All three conditions must hold together: six records on the server, the local user array
        // emptied and TimesPlayed reset to 0.
        StepUntil(() => server.Records().Count == 6 && dm.uArray.uData.Count == 0 && PlayerPrefs.GetInt("TimesPlayed") == 0);

        var records = server.Records();
        // Types are compared after an ordinal sort, so arrival order does not matter.
        Assert.Equal(new[] { "CH_1L_2", "level_time", "lose", "played_levels", "session", "win" },
            records.Select(r => (string)r["type"]).OrderBy(t => t, StringComparer.Ordinal));
        Assert.All(records, r => Assert.Equal("parent-1", (string)r["user"]));
        Assert.Equal("1", (string)records.Single(r => (string)r["type"] == "CH_1L_2")["value"]);
        Assert.Equal("{\"uData\":[]}", PlayerPrefs.GetString("uArray"));
    }

    [Fact]
    public void MissingFieldGetsErrorStatus_ShowFindsStoredRecords_ServerDownGivesError()
    {
        var ok = Post("orientdb/analytics/insert", Record("win"));
        Assert.Null(ok.error);
        Assert.Equal("success", (string)ok.response["status"]);

        var fields = Record("lose");
        fields.Remove("total");
        var bad = Post("orientdb/analytics/insert", fields);
        Assert.Equal("error", (string)bad.response["status"]);

        var shown = Post("orientdb/analytics/show", new Dictionary<string, object> { { "User", "u1" } });
        Assert.Equal("success", (string)shown.response["status"]);
        // Only the first insert is counted here, because the insert without "total" was refused.
        Assert.Equal(1, shown.response["data"].AsArray.Count);
        // The float 3.5f comes back as the string "3.5".
        Assert.Equal("3.5", (string)shown.response["data"][0]["value"]);

        // Stopping here makes the next post fail to connect, and Dispose stops the server again
        // afterwards.
        server.Stop();
        var down = Post("orientdb/analytics/insert", Record("win"));
        Assert.False(string.IsNullOrEmpty(down.error));
        Assert.Null(down.response);
    }

    [Fact]
    public void FAnalyticsSessionTimeReachesTheServer()
    {
        new GameObject("AndroidInterface").AddComponent<AndroidInterface>();
        EngineHost.Wait(0.2f); // the user (code 31) arrives
        var fa = new GameObject("FAnalytics").AddComponent<FAnalytics>();
        // One frame lets FAnalytics start before SessionsPlayed is called.
        EngineHost.Step();
        fa.SessionsPlayed();
        StepUntil(() => server.Records().Count == 1);
        var record = server.Records()[0];
        Assert.Equal(("Time", "parent-1"), ((string)record["type"], (string)record["user"]));
        Assert.Equal(fa.timeSpent, PlayerPrefs.GetFloat("Time spent in game"));
    }

    [Fact]
    public void FirmwareDownloadFillsTheSliderAndSavesTheFile()
    {
        // Requests to the host firmware.example are routed to the local server.
        EngineHost.HostMap["firmware.example"] = "127.0.0.1:" + port;
        var go = new GameObject("DownloadPanel");
        go.SetActive(false);
        var panel = go.AddComponent<DownloadPanel>();
        panel.downloadingSlider = new GameObject("Slider").AddComponent<Slider>();
        panel.downloadingText = new GameObject("Text").AddComponent<Text>();
        panel.downloadedImage = new GameObject("Image").AddComponent<Image>();
        go.SetActive(true);
        // The null check covers the text before the panel first writes to it.
        StepUntil(() => (panel.downloadingText.text ?? "").StartsWith("Download Complete"));

        string saved = Path.Combine(dir, "diff.bin");
        Assert.Equal(File.ReadAllBytes(WebServer.Server.FirmwareFile), File.ReadAllBytes(saved));
        Assert.Equal(1f, panel.downloadingSlider.value);
        Assert.Contains("Total Size = " + new FileInfo(saved).Length, panel.downloadingText.text);
    }
}
