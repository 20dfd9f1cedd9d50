/*
 * Bridges Unity and a Java object on Android. Outgoing commands are packed by GetControlString
 * into the JSON of an AndroidUnityData (a code, optional bytes, a data string and a status flag)
 * and passed to that object's getEvent method. Replies come back as JSON strings into getMessage,
 * whose switch on the code raises the matching C# event. OnEnable subscribes handlers that chain
 * robot setup: a successful connect reply leads to InitA2DP, its success reply leads to InitTTS,
 * and that reply leads to InitAudio. ExpressionPlay splits one expression into RGB, image, TTS,
 * audio and motion commands and polls three completion flags that the TTS, audio and motion reply
 * handlers set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Text;
using UnityEngine.SceneManagement;

/// <summary>
/// Serialized by CheckForUpdate and sent as the data string of code 36; the same instance is reused
/// by StartUpdateProcess.
/// </summary>
[System.Serializable]
public class UpdateCheckData
{
    public string botname;
    public string username;
    public string password;
}

/// <summary>
/// Envelope used in both directions: code picks the operation, and the meaning of bdata, data and
/// status depends on that code.
/// </summary>
[System.Serializable]
public class AndroidUnityData
{
    public int code;
    /// <summary>
    /// Filled with the UTF-8 bytes of the text by SpeakTTS, and with caller bytes by MotionPlay2
    /// and RawData; the other senders pass null.
    /// </summary>
    public byte[] bdata;
    public string data;
    public bool status;
}

public class AndroidInterface : MonoBehaviour
{
    /// <summary>
    /// Stays null until Start looks it up, so every command method needs Start to have run first; a
    /// Call on null throws NullReferenceException.
    /// </summary>
    private AndroidJavaObject ixtenorAndroidInterface = null;
    /// <summary>
    /// Taken from UnityPlayer.currentActivity in Start.
    /// </summary>
    private AndroidJavaObject activityContext = null;  // Android Activity Context

    private static AndroidInterface instance;
    /// <summary>
    /// Lazily returns the component already in the scene, or builds a new GameObject named
    /// AndroidInterface with one; Unity then runs Start on that new component, which does the Java
    /// lookup.
    /// </summary>
    public static AndroidInterface INSTANCE
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AndroidInterface>();
                if (instance == null)
                {
                    GameObject go = new GameObject("AndroidInterface");
                    instance = go.AddComponent<AndroidInterface>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Set from the code-24 reply, together with isChargerConnect from its status flag.
    /// </summary>
    public int batteryLevel;
    public bool isChargerConnect;

    /// <summary>
    /// Stored by RobotConnect and sent as the data of InitA2DP; it is still null if InitA2DP runs
    /// before any RobotConnect.
    /// </summary>
    string botName;

    public string gameName;

    #region delegates

    public delegate void ttsInit();
    public delegate void ttsComplete(AndroidUnityData pdata);
    public delegate void ttsShutDown();
    public delegate void audioInit();
    public delegate void audioPlay();
    public delegate void audioShutdown();
    public delegate void imagePlay();
    public delegate void rgbPlay();
    public delegate void robotConnect(AndroidUnityData pdata);
    public delegate void robotDisconnect();
    public delegate void motion1();
    public delegate void motion2();
    public delegate void a2dpInit(AndroidUnityData pdata);
    public delegate void a2dpConnect(AndroidUnityData pdata);
    public delegate void a2dpDisconnect();
    public delegate void speechRecoInit();
    public delegate void speechRecoRun(AndroidUnityData pdata);
    public delegate void speechRecoDisconnect();
    public delegate void expressionEnd();
    public delegate void ttsStarted();
    public delegate void onGetUserData();
    public delegate void onGetBatteryStatus(AndroidUnityData audata);
    public delegate void onLowBattery(AndroidUnityData audata);
    public delegate void appUpdate(AndroidUnityData audata);
    public delegate void appUpdateComplete(AndroidUnityData audata);
    public delegate void blockExecutionDone(AndroidUnityData audata);
    public delegate void blocklySandbox(AndroidUnityData audata);

    /// <summary>
    /// Raised from getMessage when a reply with the matching code arrives; only the handlers
    /// attached in OnEnable live in this class.
    /// </summary>
    public event ttsInit TTSinit;
    public event ttsComplete TTScomplete;
    public event ttsStarted TTSstarted;
    public event ttsShutDown TTSshutdown;
    public event audioInit AudioInit;
    public event audioPlay AudioPlay;
    public event audioShutdown AudioShutDown;
    public event imagePlay Imageplay;
    public event rgbPlay RGBplay;
    public event robotConnect Robotconnect;
    public event robotDisconnect Robotdisconnect;
    public event motion1 Motion_1;
    public event motion2 Motion_2;
    public event a2dpInit A2DPinit;
    public event a2dpConnect A2DPConnect;
    public event a2dpDisconnect A2DPdisconnect;
    public event speechRecoInit SpeechRecoInit;
    public event speechRecoRun SpeechRecoRun;
    public event speechRecoDisconnect SpeechRecoDisconnect;
    public event expressionEnd ExpressionEnd;
    public event onGetUserData Userdata;
    public event onGetBatteryStatus OnGetBatteryStatus;
    public event onLowBattery OnLowBattery;
    public event appUpdate AppUpdate;
    public event appUpdateComplete OnUpdateComplete;
     public event blockExecutionDone BlockExeDone;
    public event blocklySandbox BlocklySandboxParam;

    #endregion
    [HideInInspector]
    public List<string> botsList = new List<string>();
    void Awake()
    {

    }

    #region OnEnable/OnDisable

    /// <summary>
    /// Must mirror OnDisable exactly; a subscription added here without a matching removal there
    /// would fire twice after the component is disabled and enabled again.
    /// </summary>
    private void OnEnable()
    {
        Robotconnect += OnRobotConnected;
        Robotdisconnect += OnRobotDisconnected;
        A2DPinit += OnA2DPInit;
        A2DPConnect += OnA2DPConnect;
        TTSinit += OnInitTTS;
        TTScomplete += OnSpeakTTS;
        SpeechRecoRun += OnRunSpeechReco;
        AudioPlay += OnAudioPlayed;
        Motion_1 += OnMotionEnd;

        OnGetBatteryStatus += _OnGetBatteryStatus;
        OnLowBattery += AndroidInterface_INSTANCE_OnLowBattery;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
    }

    /// <summary>
    /// Fakes a failed connect reply: raising Robotconnect with status false sends OnRobotConnected
    /// down its disconnect branch, which clears isBotConnected.
    /// </summary>
    void DisconnectEvent()
    {
        AndroidUnityData aud = new AndroidUnityData();
        aud.status = false;
        Robotconnect.Invoke(aud);
    }

    private void OnDisable()
    {
        Robotconnect -= OnRobotConnected;
        Robotdisconnect -= OnRobotDisconnected;
        A2DPinit -= OnA2DPInit;
        A2DPConnect -= OnA2DPConnect;
        TTSinit -= OnInitTTS;
        TTScomplete -= OnSpeakTTS;
        SpeechRecoRun -= OnRunSpeechReco;
        AudioPlay -= OnAudioPlayed;
        Motion_1 -= OnMotionEnd;
        OnGetBatteryStatus -= _OnGetBatteryStatus;
        OnLowBattery -= AndroidInterface_INSTANCE_OnLowBattery;
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;

    }

    #endregion

    #region Unity View Lifecycle

    // Use this for initialization
    void Start()
    {
        // Get Android Java Object Intance
        if (ixtenorAndroidInterface == null)
        {
            // The using blocks release only the Java class handles; the activity and the interface
            // objects taken from them are kept in the fields.
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activityContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            using (var ixtenorInterfaceClass = new AndroidJavaClass("belletix.acattsandroidsdkdemo.AndroidUnityInterface"))
            {
                if (ixtenorInterfaceClass != null)
                {
                    // getInstance is called statically, so the Java side hands back its shared
                    // object rather than a new one per call.
                    ixtenorAndroidInterface = ixtenorInterfaceClass.CallStatic<AndroidJavaObject>("getInstance");
                }
            }
        }


        // Both calls go straight to the Java object, so they work only if the lookup above found
        // it.
        FindRobots();
        GetUserData();

        // Keeps this object, and so the reply handling and connection state, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    #endregion
    #region Android Interface

    // create the event call back for Android
    string GetControlString(int code, byte[] bdata, string data, bool status)
    {
        // For example, InitTTS arrives here as code 0, null bytes, an empty data string and status
        // false, and the JSON of that object is what getEvent receives.
        AndroidUnityData controlMsg = new AndroidUnityData();
        controlMsg.code = code;
        controlMsg.bdata = bdata;
        controlMsg.data = data;
        controlMsg.status = status;

        string json = JsonUtility.ToJson(controlMsg);
        return json;
    }

    public void _OnGetBatteryStatus(AndroidUnityData audata)
    {
        // The data string must hold a plain integer, such as "87" giving 87; any other text makes
        // int.Parse throw FormatException.
        batteryLevel = int.Parse(audata.data);
        isChargerConnect = audata.status;
    }

    public bool isBotConnected = false;
    public bool isLowBattery = false;
    private void AndroidInterface_INSTANCE_OnLowBattery(AndroidUnityData audata)
    {
        // The low-battery flag is always recorded, but the battery camera toggle is only driven
        // while a robot is connected.
        isLowBattery = audata.status;
        print("Battery Low from Android INterface");
        if(isBotConnected)
            BatteryCam._instance.BatteryLowToggle(audata.status);

    }
    public void getMessage(string s)
    {
        AndroidUnityData message = JsonUtility.FromJson<AndroidUnityData>(s);
        // A code-31 reply carries the user record, so the log shows a placeholder instead of its
        // raw JSON.
        print ("Callback " + message.code+ " Response is: " + (message.code == 31 ? "(user data)" : s));

        // Codes without a case are ignored; 12 and 57 are matched but do nothing here.
        switch (message.code)
        {
            case 0:
                TTSinit.Invoke();
                break;
            case 1:
                TTScomplete.Invoke(message);
                break;
            case 2:
                TTSshutdown.Invoke();
                break;
            case 3:
                AudioInit.Invoke();
                break;
            case 4:
                AudioPlay.Invoke();
                break;
            case 5:
                AudioShutDown();
                break;
            case 6:               
                Imageplay.Invoke();
                break;
            case 7:                
                RGBplay.Invoke();
                break;
            case 8:
                Robotconnect.Invoke(message);
                break;
            case 9:
                Robotdisconnect.Invoke();
                break;
            case 10:
                Motion_1.Invoke();
                break;
            case 11:
                Motion_2.Invoke();
                break;
            case 12:
                break;
            case 13:
                SpeechRecoInit.Invoke();
                break;
            case 14:
                SpeechRecoDisconnect.Invoke();
                break;
            case 15:
                SpeechRecoRun.Invoke(message);
                break;
            case 16:
                A2DPinit.Invoke(message);
                break;
            case 17:
                A2DPdisconnect.Invoke();
                break;
            case 18:
                TTSstarted.Invoke();
                break;
            case 24:
                OnGetBatteryStatus.Invoke(message);
                break;
            case 29:
                print("Game data is " + message.data);
                break;
            case 31:
                print("User data received");
                // The data string holds a nested JSON user record, which is parsed into
                // UserManager; Userdata is raised only when that parse gives a non-null user.
                UserManager.sharedInstance.USER = JsonUtility.FromJson<User>(message.data);
                if (UserManager.sharedInstance.USER != null)
                {
                    Userdata.Invoke();
                }
                break;
            case 35:
                ExpressionEnd.Invoke();
                break;
            case 36:
                AppUpdate.Invoke(message);
                break;
            case 52:
                // Code 52 replays the last expression string, which ExpressionPlay stored with its
                // tags already removed.
                if (last_exp != null)
                    ExpressionPlay(last_exp);
                break;
            case 57:
                break;
            case 62:
                OnLowBattery.Invoke(message);
                break;
            case 75:
                BlockExeDone.Invoke(message);
                break;
            case 76:
                BlocklySandboxParam.Invoke(message);
                break;
        }
    }

    public bool IS_BOT_CONNECTED
    {
        get
        {
            return isBotConnected;
        }
    }


    /// <summary>
    /// Last expression JSON handed to ExpressionPlay, kept for the code-52 replay.
    /// </summary>
    string last_exp;


    public GameObject botDisconnectScreen;
	public void GetRobotList(string list)
	{
        // Expects JSON with a robotList string array; the names are copied one by one into a fresh
        // list.
        RobotList robotlist = JsonUtility.FromJson<RobotList>(list);
        botsList = new List<string>();
        foreach (string i in robotlist.robotList)
        {
            botsList.Add(i);
        } 
	}

    /// <summary>
    /// Shared by CheckForUpdate and StartUpdateProcess; StartUpdateProcess sends ucd.botname, which
    /// stays null until CheckForUpdate has set it.
    /// </summary>
    UpdateCheckData ucd = new UpdateCheckData();

    public void StartStatsEnquiry()
    {
        ixtenorAndroidInterface.Call("getEvent", GetControlString(64, null, string.Empty, false));
    }

    public void InitTTS()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(0, null, string.Empty, false));
    }

    public void SpeakTTS(string s)
    {
        // The text goes in bdata as UTF-8 bytes, not in the data string, which is left empty.
        byte[] b = Encoding.UTF8.GetBytes(s);
        ixtenorAndroidInterface.Call("getEvent", GetControlString(1, b, string.Empty, false));
    }

    public void ShutDownTTS()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(2, null, string.Empty, false));
    }

    public void InitAudio()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(3, null, string.Empty, false));
    }

    public void PlayAudio(string audioClip)
    {
        ixtenorAndroidInterface.Call("getEvent", GetControlString(4, null, audioClip, false));
        }

    public void ShutDownAudio()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(5, null, string.Empty, false));
    }

    public void ImagePlay(ImageMsg image)
    {
        string json = JsonUtility.ToJson(image);
        ixtenorAndroidInterface.Call("getEvent", GetControlString(6, null, json, false));
    }

    public void RGBPlay(RGBMsg rgbMsg)
    {
        string json = JsonUtility.ToJson(rgbMsg);
        ixtenorAndroidInterface.Call("getEvent", GetControlString(7, null, json, false));   
    }

    public void RobotConnect(string data)
    {
        // The name is remembered here because InitA2DP sends it later, after the connect reply
        // arrives.
        botName = data;
      ixtenorAndroidInterface.Call("getEvent", GetControlString(8, null, data, false));
    }

    public void _RobotDisconnect()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(9, null, string.Empty, false));
    }

    public void Motion1(MotionMsg m)
    {
        string json = JsonUtility.ToJson(m);
      ixtenorAndroidInterface.Call("getEvent", GetControlString(10, null, json, false));
    }

    /// <summary>
    /// Raw motion bytes go out under code 11, while Motion1 sends a MotionMsg as JSON under code
    /// 10.
    /// </summary>
    public void MotionPlay2(byte[] bdata)
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(11, bdata, string.Empty, false));
    }

    public void RawData(byte[] bdata)
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(12, bdata, string.Empty, false));
    }

    public void InitSpeechReco()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(13, null, string.Empty, false));
    }

    public void ShutDownSpeechReco()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(14, null, string.Empty, false));
    }

    public void RunSpeechReco()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(15, null, string.Empty, false));
    }

    public void PauseSpeechReco()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(18, null, string.Empty, false));
    }

    public void StopSpeechReco()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(19, null, string.Empty, false));
    }

    public void InitA2DP()
    {
        // Sends the name stored by the last RobotConnect call.
        print("Bot name " + botName);
        ixtenorAndroidInterface.Call("getEvent", GetControlString(16, null, botName, false));
    }

    public void DisconnectA2DP()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(17, null, string.Empty, false));
    }

  public void PlayExpressionAndroid(string message)
  {
    print("In PlayExpression");
    // Passes the whole expression string to Android under code 57, unlike ExpressionPlay, which
    // splits it into channel commands on this side.
    ixtenorAndroidInterface.Call("getEvent", GetControlString(57, null, message, false));
  }

    public void FindRobots()
    {
        ixtenorAndroidInterface.Call("findRobots");
    }

    public void GetUserData()
    {
      ixtenorAndroidInterface.Call("getEvent", GetControlString(31, null, string.Empty, false));
    }

    public int CheckLoginStatus()
    {
        // Returns whatever integer the Java CheckLoggedIn method gives; it is written out with
        // Debug.LogError.
        int status = ixtenorAndroidInterface.Call<int>("CheckLoggedIn");
        Debug.LogError("LOGIN=" + status);
        return status;
    }

    public void ExpressionPlay(string s)
    {
        // Strips the block and expression tags so the rest parses as one JSON object; for example
        // "<expression>{...}</expression>" becomes "{...}".
        s = s.Replace("<block>", string.Empty);
        s = s.Replace("<expression>", string.Empty);
        s = s.Replace("</block>", string.Empty);
        s = s.Replace("</expression>", string.Empty);

        // Saved after stripping, so a code-52 replay reparses the same clean JSON.
        last_exp = s;

        ExpressionMsg e = JsonUtility.FromJson<ExpressionMsg>(s);
        RGBMsg rgbmsg = e.rx;
        ImageMsg imsg = e.ix;
        MotionMsg mmsg = e.mx;
        TTSMsg ttsmsg = e.tx;
        AudioMsg amsg = e.ax;

        // RGB and image commands are always sent; only TTS, audio and motion are gated by seqCount
        // and tracked for completion.
        RGBPlay(rgbmsg);
        ImagePlay(imsg);
        // Only the first TTS frame is spoken, and ttsEnd stays false until the code-1 reply
        // reaches OnSpeakTTS.
        if (ttsmsg != null && ttsmsg.seqCount > 0)
        {
            SpeakTTS(ttsmsg.seq[0].data);
            ttsEnd = false;
            print("TTS expr false");
        }
        else
        {
            ttsEnd = true;
            print("TTS expr true");
        }

        // As with TTS, only seq[0] plays, and audioEnd waits for the code-4 reply handled by
        // OnAudioPlayed.
        if (amsg != null && amsg.seqCount > 0)
        {
            PlayAudio(amsg.seq[0].data);
            audioEnd = false;
            print("audio expr false");
        }
        else
        {
            audioEnd = true;
            print("audio expr true");
        }

        // The whole MotionMsg is sent, and motionEnd waits for the code-10 reply handled by
        // OnMotionEnd.
        if (mmsg != null && mmsg.seqCount > 0)
        {
            Motion1(mmsg);
            motionEnd = false;
            print("motion expr false");
        }
        else
        {
            motionEnd = true;
            print("motion expr true");
        }
        expression = true;
        // When no channel is pending, all three flags are already true, so no coroutine is
        // started.
        if (ttsEnd == true && audioEnd == true && motionEnd == true)
        {
        }
        else
            StartCoroutine(OnExpressionEnd());
    }

    /// <summary>
    /// True while an expression's channels are outstanding; the polling coroutine clears it once
    /// all three end flags are true.
    /// </summary>
    private bool expression = false;
    bool motionEnd = false, ttsEnd = false, audioEnd = false;
    /// <summary>
    /// Checks the three flags once per frame and leaves the loop after clearing expression; each
    /// extra ExpressionPlay call starts another loop over the same shared flags.
    /// </summary>
    IEnumerator OnExpressionEnd()
    {
        while (expression)
        {
            if (ttsEnd == true && audioEnd == true && motionEnd == true)
            {
                print("Expression Finished");
                expression = false;
                yield return null;
            }
            yield return null;
        }
        yield return null;
    }

    public void LoadMusicFromResource()
    {

        // Loads every AudioClip under the Resources folder SFX and hands each to SavWav.Save under
        // the clip's own name.
        AudioClip[] clips = Resources.LoadAll("SFX", typeof(AudioClip)).Cast<AudioClip>().ToArray();
        for (int i = 0; i < clips.Length; i++)
        {
            SavWav.Save(clips[i].name, clips[i]);
        }
        print("Loading music completed");
    }
    #endregion

    #region Event CallBack

    /// <summary>
    /// A true status marks the bot connected and starts the A2DP step; false goes to the disconnect
    /// path.
    /// </summary>
    void OnRobotConnected(AndroidUnityData audata)
    {
        print("Robot connection status " + audata.status);
        if (audata.status)
        {
            isBotConnected = true;
            InitA2DP();
        }
        else
        {
            OnRobotDisconnected();
        }
    }

    public  void OnRobotDisconnected()
    {
        isBotConnected = false;
    }

    /// <summary>
    /// Second step of the setup chain: success moves on to TTS, failure marks the bot disconnected.
    /// </summary>
    void OnA2DPInit(AndroidUnityData audata)
    {
        print("A2dp init complete");
        if (audata.status)
        {
            InitTTS();
        }
        else
        {
            OnRobotDisconnected();
        }

    }

    void OnA2DPConnect(AndroidUnityData audata)
    {
    }

    /// <summary>
    /// Last step of the chain: the TTS ready reply triggers audio setup.
    /// </summary>
    void OnInitTTS()
    {
        print("TTS init complete");
        InitAudio();
    }

    void OnSpeakTTS(AndroidUnityData pdata)
    {
        print("Speak TTS complete " + pdata.data);
        // Releases the TTS part of a pending expression.
        ttsEnd = true;
    }

    /// <summary>
    /// A recognition reply whose data is non-null is spoken straight back through SpeakTTS.
    /// </summary>
    void OnRunSpeechReco(AndroidUnityData pdata)
    {
        print("Robot run speech complete");
        string data = pdata.data;
        if (data != null)
        {
            print("Speaking");
            SpeakTTS(pdata.data);
        }
        else
        {
            print("Running speech reco again");
        }
    }

    public void AtGameStart()
    {
        print("Welcome to Game");
      // Sends code 49 with no payload.
      ixtenorAndroidInterface.Call("getEvent", GetControlString(49, null, string.Empty, false));
    }

    public void AtGameExit()
    {
        print("Outtta Game");
      // Code 50 is sent first, then the motionNull expression is played through the normal
      // expression path.
      ixtenorAndroidInterface.Call("getEvent", GetControlString(50, null, string.Empty, false));
        ExpressionPlay(Expressions.Instance.motionNull.text);
    }

    public void CheckForUpdate(string robotId)
    {
        ucd.botname = robotId;
        // Reads the current user's email and password, so the user record from the code-31 reply
        // must already be loaded.
        ucd.username = UserManager.sharedInstance.USER.email;
        ucd.password = UserManager.sharedInstance.USER.password;
        string s = JsonUtility.ToJson(ucd);
        ixtenorAndroidInterface.Call("getEvent", GetControlString(36, null, s, false));
    }

	public void StartUpdateProcess()
	{
		// Reuses the robot id stored by the last CheckForUpdate.
		ixtenorAndroidInterface.Call("getEvent", GetControlString(37, null, ucd.botname, false));	
	}

        
    void OnMotionEnd()
    {
        print("Motion Finished");
        // Releases the motion part of a pending expression.
        motionEnd = true;
    }

    void OnAudioPlayed()
    {
        print("Audio Played");
        // Releases the audio part of a pending expression.
        audioEnd = true;
    }

    /// <summary>
    /// Get BaseURL from Android App
    /// </summary>
    public void getBaseURL()
    {
      WSHelper.sharedInstance.BASE_URL = ixtenorAndroidInterface.Call<string>("getBaseURL");
      // Any returned address without "http" in it brings up the parental login panel.
      if (!WSHelper.sharedInstance.BASE_URL.Contains("http"))
        BluetoothConnectionScreen.instance.parentalLogin.gameObject.SetActive(true);
    }

    public void sendXMLToAndroid(string xmlString)
    {
        print ("Sendinfg to Android : " + xmlString);
        // The code-75 reply to this request raises BlockExeDone; the outgoing status flag is true
        // here.
        ixtenorAndroidInterface.Call("getEvent", GetControlString(75, null, xmlString, true));
    }

    public void BluetoothCompatibility(bool status)
    {
        print ("SENDING COMPATIBILITY =" + status);
        // The compatibility flag travels in the status field, with an empty data string.
        ixtenorAndroidInterface.Call("getEvent", GetControlString(88, null, string.Empty, status));
    }

    public void getBlocklySandboxParameter()
    {
        // The code-76 reply raises BlocklySandboxParam with the returned message.
        ixtenorAndroidInterface.Call("getEvent", GetControlString(76, null, string.Empty, false));
    }
    #endregion
}
