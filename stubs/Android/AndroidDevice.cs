// Stand-in for the Android app and robot: answers the game's Android plug-in calls through EngineHost.Android.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Android
{
    /// <summary>The message the game and the app exchange (the game's AndroidUnityData).</summary>
    [Serializable]
    public class DeviceMessage
    {
        public int code;
        public byte[] bdata;
        public string data;
        public bool status;
    }

    /// <summary>The robot list the app sends to GetRobotList (the game's RobotList).</summary>
    [Serializable]
    public class RobotNames
    {
        public List<string> robotList = new List<string>();
    }

    /// <summary>
    /// The Android app with the robot behind it. Install() sets EngineHost.Android, so the game's
    /// AndroidJavaClass/AndroidJavaObject calls arrive at Call; answers go back as
    /// EngineHost.SendMessage("AndroidInterface", "getMessage" or "GetRobotList", json), which
    /// arrive on a later frame.
    /// </summary>
    public class AndroidDevice
    {
        public const string Receiver = "AndroidInterface";

        public DeviceSettings Settings;
        /// <summary>The robot connected by code 8, null when none.</summary>
        public string ConnectedRobot;

        public AndroidDevice(DeviceSettings settings = null)
        {
            Settings = settings ?? DeviceSettings.Default;
        }

        /// <summary>Makes a device from the settings file (null: the default settings) and installs it.</summary>
        public static AndroidDevice Install(string settingsFile)
        {
            AndroidDevice device = new AndroidDevice(settingsFile == null ? null : DeviceSettings.Load(settingsFile));
            device.Install();
            return device;
        }

        public void Install()
        {
            EngineHost.Android = Call;
        }

        /// <summary>The bridge: a static or instance call or static field read on the Java side.</summary>
        public object Call(string className, string method, object[] args)
        {
            switch (method)
            {
                case "getInstance":
                    return new AndroidJavaObject(className);
                case "currentActivity":
                    return new AndroidJavaObject("android.app.Activity");
                case "findRobots":
                    EngineHost.Log("Robot: searching, in range: " + string.Join(", ", Settings.robots));
                    EngineHost.SendMessage(Receiver, "GetRobotList", JsonUtility.ToJson(new RobotNames { robotList = new List<string>(Settings.robots) }));
                    return null;
                case "CheckLoggedIn":
                    return Settings.loggedIn ? 1 : 0;
                case "getBaseURL":
                    return Settings.baseUrl;
                case "getEvent":
                    string json = args != null && args.Length > 0 ? args[0] as string : null;
                    OnEvent(json == null ? new DeviceMessage() : JsonUtility.FromJson<DeviceMessage>(json));
                    return null;
            }
            EngineHost.Log("Android: no such call " + className + "." + method);
            return null;
        }

        /// <summary>Sends a message the app may send unasked (robot lost 9, battery 24, low battery 62, ...).</summary>
        public void Send(int code, bool status, string data)
        {
            if (code == 9) ConnectedRobot = null;
            Answer(code, status, data);
        }

        void Answer(int code, bool status, string data)
        {
            DeviceMessage message = new DeviceMessage { code = code, status = status, data = data ?? string.Empty };
            EngineHost.SendMessage(Receiver, "getMessage", JsonUtility.ToJson(message));
        }

        void OnEvent(DeviceMessage m)
        {
            string data = m.data ?? string.Empty;
            switch (m.code)
            {
                case 0:
                    EngineHost.Log("Robot: speech ready");
                    Answer(0, true, "");
                    break;
                case 1:
                    string text = m.bdata == null ? "" : Encoding.UTF8.GetString(m.bdata);
                    EngineHost.Log("Robot: says \"" + text + "\"");
                    Answer(1, true, text);
                    break;
                case 3:
                    EngineHost.Log("Robot: audio ready");
                    break;
                case 4:
                    EngineHost.Log("Robot: plays audio " + data);
                    Answer(4, true, data);
                    break;
                case 6:
                    EngineHost.Log("Robot: shows image " + data);
                    break;
                case 7:
                    EngineHost.Log("Robot: lights " + data);
                    break;
                case 8:
                    bool inRange = Settings.robots.Contains(data);
                    ConnectedRobot = inRange ? data : null;
                    EngineHost.Log("Robot: " + (inRange ? "connected to " : "cannot reach ") + data);
                    Answer(8, inRange, data);
                    break;
                case 9:
                    EngineHost.Log("Robot: disconnected from " + ConnectedRobot);
                    ConnectedRobot = null;
                    Answer(9, false, "");
                    break;
                case 10:
                    EngineHost.Log("Robot: moves " + data);
                    Answer(10, true, data);
                    break;
                case 11:
                    EngineHost.Log("Robot: moves (" + (m.bdata == null ? 0 : m.bdata.Length) + " bytes of motion)");
                    break;
                case 13:
                    EngineHost.Log("Robot: listening ready");
                    Answer(13, true, "");
                    break;
                case 15:
                    EngineHost.Log("Robot: hears \"" + Settings.speechHeard + "\"");
                    Answer(15, true, Settings.speechHeard);
                    break;
                case 16:
                    EngineHost.Log("Robot: audio link " + (ConnectedRobot != null ? "up" : "down"));
                    Answer(16, ConnectedRobot != null, data);
                    break;
                case 31:
                    Answer(31, true, Settings.UserJson());
                    break;
                case 36:
                    EngineHost.Log("Robot: update check " + data + " -> " + (Settings.updateRequired ? "required" : "up to date"));
                    Answer(36, Settings.updateRequired, "");
                    break;
                case 37:
                    EngineHost.Log("Robot: updating " + data);
                    break;
                case 49:
                    EngineHost.Log("Robot: game started");
                    break;
                case 50:
                    EngineHost.Log("Robot: game exited");
                    break;
                case 57:
                    EngineHost.Log("Robot: plays expression " + data);
                    break;
                case 64:
                    Answer(24, Settings.charging, Settings.batteryLevel.ToString());
                    Answer(62, Settings.batteryLow, "");
                    break;
                case 75:
                    RunProgram(data);
                    break;
                case 76:
                    Answer(76, Settings.sandboxMode, "");
                    break;
                case 88:
                    EngineHost.Log("Robot: bluetooth compatibility " + (m.status ? "on" : "off"));
                    break;
                default:
                    EngineHost.Log("Robot: event " + m.code + " " + data);
                    break;
            }
        }

        void RunProgram(string data)
        {
            int cut = data.IndexOf("$!$", StringComparison.Ordinal);
            string program = cut < 0 ? data : data.Substring(0, cut);
            string solution = cut < 0 ? "" : data.Substring(cut + 3);
            try
            {
                foreach (string action in RobotProgram.Run(program))
                    EngineHost.Log("Robot: " + action.Substring(0, action.Length - action.TrimStart().Length) + "runs " + action.TrimStart());
            }
            catch (System.Xml.XmlException e)
            {
                EngineHost.Log("Robot: cannot read the program: " + e.Message);
            }
            bool same = RobotProgram.SameProgram(program, solution);
            EngineHost.Log("Robot: program " + (same ? "matches" : "does not match") + " the solution");
            Answer(75, same, "");
        }
    }
}
