// Stand-in for the Unity engine: Debug, Application, Screen, Input, Camera, audio, sprites and other small types.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates small Unity engine types: logs, sound notices and Quit go to EngineHost instead of
    /// a console or audio device, and Input reads keys queued for the next frame.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => EngineHost.Log("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => EngineHost.Log("Error: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => EngineHost.Log("Exception: " + e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public sealed class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// This stub always gives 1280x720, unlike Unity, which reports the real screen size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

    public sealed class Application
    {
        public static string version => "1.0";
        public static string persistentDataPath => EngineHost.DataPath;
        /// <summary>
        /// This stub always gives LinuxPlayer, whatever the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static void Quit()
        {
            EngineHost.Log("Application.Quit()");
            // This stub only logs and raises the flag, unlike Unity, where Quit ends the player.
            EngineHost.QuitRequested = true;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319, Mouse0 = 323
    }

    public sealed class Input
    {
        static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// This reads the same set as GetKeyDown, so a key counts as held only during the frame
        /// after Press, unlike Unity, where GetKey stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
        internal static void Press(KeyCode key) => pending.Add(key);
        internal static void NewFrame()
        {
            up = down;
            down = pending;
            pending = new HashSet<KeyCode>();
        }
        internal static void Clear() { pending.Clear(); down.Clear(); up.Clear(); }
    }

    public sealed class Camera : Behaviour
    {
        internal const float WorldPerPixel = 0.014f;
        static Camera defaultCamera;
        // A default camera always exists (not a scene object).
        public static Camera main => defaultCamera ??= MakeDefault();
        static Camera MakeDefault()
        {
            var go = new GameObject("Main Camera", true, new Transform());
            var cam = new Camera { gameObject = go };
            go.components.Add(cam);
            return cam;
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3((p.x - Screen.width / 2f) * WorldPerPixel, (p.y - Screen.height / 2f) * WorldPerPixel, 0);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x / WorldPerPixel + Screen.width / 2f, p.y / WorldPerPixel + Screen.height / 2f, 0);
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Animator : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        /// <summary>
        /// This is always false and Stop does nothing, unlike Unity; Play and PlayOneShot here only
        /// log.
        /// </summary>
        public bool isPlaying => false;
        public void Play() => EngineHost.Log("AudioSource " + name + ": play " + (clip != null ? clip.name : "null"));
        public void PlayOneShot(AudioClip c) => EngineHost.Log("AudioSource " + name + ": play " + (c != null ? c.name : "null"));
        public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
        public void Stop() { }
    }

    public sealed class AudioClip : Object
    {
        float[] data;
        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        // Blank clip: samples per channel, interleaved data.
        public AudioClip(string name, int samples, int channels, int frequency)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
            data = new float[samples * channels];
        }

        public bool GetData(float[] target, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int n = Math.Max(0, Math.Min(target.Length, data.Length - start));
            Array.Copy(data, start, target, 0, n);
            return true;
        }
        public bool SetData(float[] source, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int n = Math.Max(0, Math.Min(source.Length, data.Length - start));
            Array.Copy(source, 0, data, start, n);
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        readonly byte[] raw;
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text ?? ""; }
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            raw = bytes;
            text = Encoding.UTF8.GetString(bytes);
            if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
        }
        public string text { get; }
        public byte[] bytes => raw ?? Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    public class AnimationCurve { }
}
