// Stand-in for the Unity engine: the host API that steps frames and holds the engine's settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Fixed frame length in seconds (unscaled).
        public static float FrameLength = 1f / 30f;

        // Raised once a frame after Update and coroutines, with Time.deltaTime set (tween stand-ins).
        public static event Action OnFrame;
        // Raised at the end of Reset(), for stand-ins that keep static state.
        public static event Action OnReset;
        // Every player-log line (also written to stderr).
        public static event Action<string> Logged;

        // The Android bridge: (className, method or field, args) -> result.
        public static Func<string, string, object[], object> Android;
        // WWW host name -> "127.0.0.1:PORT".
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
        // Set by Application.Quit().
        public static bool QuitRequested { get; internal set; }

        // Frames stepped since start / Reset.
        public static int FrameCount { get; internal set; }
        internal static double unscaledTime, scaledTime;
        internal static float timeScale = 1f;

        static string dataPath, resourcesPath;
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static GameObject prefabRoot;
        static readonly List<(string obj, string method, string text)> messages = new List<(string, string, string)>();

        // Application.persistentDataPath; setting it (re)loads PlayerPrefs from playerprefs.json there.
        public static string DataPath
        {
            get => dataPath ??= Path.Combine(AppContext.BaseDirectory, "PersistentData");
            set { dataPath = value; PlayerPrefs.Reload(); }
        }

        // Folder read by Resources.Load/LoadAll (default: src/Resources next to project.slnx).
        public static string ResourcesPath
        {
            get
            {
                if (resourcesPath != null) return resourcesPath;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "project.slnx")))
                        return resourcesPath = Path.Combine(d.FullName, "src", "Resources");
                return resourcesPath = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
            set => resourcesPath = value;
        }

        // Builder run by SceneManager.LoadScene(name).
        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        // Inactive root whose children are prefabs (no Awake, not found).
        public static GameObject PrefabRoot
        {
            get
            {
                if (prefabRoot == null)
                    prefabRoot = new GameObject("PrefabRoot", false, new Transform()) { isPrefabRoot = true };
                return prefabRoot;
            }
        }

        // Resources.Load(prefab.name) returns the prefab.
        public static void RegisterPrefab(GameObject prefab) => prefabs[prefab.name] = prefab;

        // Name of the loaded scene ("" before the first load).
        public static string ActiveScene { get; internal set; } = "";

        // Root objects of the loaded scene and DontDestroyOnLoad, in creation order.
        public static IEnumerable<GameObject> SceneRoots => Lifecycle.Roots();

        // UnitySendMessage: delivered on the next frame.
        public static void SendMessage(string objectName, string method, string text)
        {
            lock (messages) messages.Add((objectName, method, text));
        }

        // Input.GetKeyDown(key) during the next frame, GetKeyUp the frame after.
        public static void PressKey(KeyCode key) => Input.Press(key);

        // The player log: one line to standard error.
        public static void Log(string message)
        {
            Console.Error.WriteLine(message);
            Logged?.Invoke(message);
        }

        // One frame.
        public static void Step()
        {
            FrameCount++;
            unscaledTime += FrameLength;
            scaledTime += FrameLength * timeScale;
            Input.NewFrame();
            WWW.PaceFrame();
            DeliverMessages();
            Lifecycle.RunPendingStarts();
            Lifecycle.RunUpdate();
            Coroutines.RunFrame();
            Invokes.Run();
            if (OnFrame != null)
                foreach (Action a in OnFrame.GetInvocationList())
                {
                    try { a(); } catch (Exception e) { Log("Exception in OnFrame: " + e); }
                }
            // Destroys are done after the updates, before rendering and the end of frame.
            Lifecycle.ProcessDestroy();
            // End of frame.
            Lifecycle.RunPendingStarts();
            UI.ContentSizeFitter.FitAll();
            Coroutines.RunEndOfFrame();
            Lifecycle.ProcessDestroy();
            Lifecycle.RunPendingSceneLoad();
        }

        // Steps frames until that much unscaled time has passed (at least one frame).
        public static void Wait(float seconds)
        {
            double end = unscaledTime + seconds - 1e-6;
            do Step(); while (unscaledTime < end);
        }

        // Forgets every object, scene, message, coroutine, invoke, OnFrame hook and key;
        // keeps scene builders and prefabs unless forgetRegistrations.
        public static void Reset(bool forgetRegistrations = false)
        {
            Lifecycle.ForgetAll(forgetRegistrations ? prefabRoot : null);
            if (forgetRegistrations)
            {
                sceneBuilders.Clear();
                prefabs.Clear();
                prefabRoot = null;
            }
            lock (messages) messages.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Input.Clear();
            SceneManager.ClearHandlers();
            OnFrame = null;
            FrameCount = 0;
            unscaledTime = scaledTime = 0;
            timeScale = 1f;
            ActiveScene = "";
            QuitRequested = false;
            OnReset?.Invoke();
        }

        static void DeliverMessages()
        {
            (string obj, string method, string text)[] list;
            lock (messages) { list = messages.ToArray(); messages.Clear(); }
            foreach (var (obj, method, text) in list)
            {
                var go = Lifecycle.ActiveObjects().FirstOrDefault(g => g.name == obj);
                if (go == null) { Log("SendMessage: object " + obj + " not found!"); continue; }
                bool received = false;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                    var m = Messages.Find(mb.GetType(), method, 1);
                    if (m == null || m.GetParameters()[0].ParameterType != typeof(string)) continue;
                    received = true;
                    Messages.Invoke(mb, m, new object[] { text }, method);
                }
                if (!received) Log("SendMessage " + method + " has no receiver on " + obj + "!");
            }
        }
    }

    public sealed class Time
    {
        public static float deltaTime => EngineHost.FrameLength * EngineHost.timeScale;
        public static float unscaledDeltaTime => EngineHost.FrameLength;
        public static float time => (float)EngineHost.scaledTime;
        public static float unscaledTime => (float)EngineHost.unscaledTime;
        public static float realtimeSinceStartup => (float)EngineHost.unscaledTime;
        public static int frameCount => EngineHost.FrameCount;
        public static float timeScale { get => EngineHost.timeScale; set => EngineHost.timeScale = Math.Max(0, value); }
    }
}
