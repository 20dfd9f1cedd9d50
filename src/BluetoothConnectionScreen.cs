/*
 * Runs the connection flow: login check, bot search, update check, connect, then a success or
 * failure panel. Start shows the parental login panel when the login check fails; otherwise it
 * shows the searching panel and builds one button per name in AndroidInterface.botsList. Picking a
 * bot saves its id in robotId, shows the loader and asks for an update check. The AppUpdate
 * callback then shows mandetoryUpdate or starts the connect coroutine with that saved id. A
 * TTSinit callback leads to the connected panel, which slides away and loads HomeScreen; a failed
 * Robotconnect or A2DPinit report shows the not-connected panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Bluetooth connection screen.
/// Controls screens and device list that are fetching data from android interface.
/// </summary>
public class BluetoothConnectionScreen : MonoBehaviour
{

    #region PUBLIC_VARIABLES
    /// <summary>
    /// Set in Awake, so the most recently awoken screen wins; the device list panel and menu
    /// buttons reach this screen through it.
    /// </summary>
    public static BluetoothConnectionScreen instance;

    /// <summary>
    /// connectingPanel, deviceConnectedPanel and deviceNOTConnectedPanel may be left unassigned,
    /// because the code loads them from Resources the first time they are needed while null.
    /// </summary>
    public GameObject searchingDevicePanel;
    public GameObject deviceListPanel;
    public GameObject connectingPanel;
    public GameObject deviceConnectedPanel;
    public GameObject deviceNOTConnectedPanel;
    public GameObject parentalLogin;
    public GameObject enableGame;
    public GameObject mandetoryUpdate;
    public GameObject loaderPanel;
    public GameObject noDeviceFound;

    public TextAsset defaultRim;

    /// <summary>
    /// Replaced in On_ConnectionEstablished by the Animator found under deviceConnectedPanel.
    /// </summary>
    public Animator deviceConnectedAnimationPanel;


    public GameObject bluetoothMenuButtonPrefab;
    public Transform deviceListContent;

    #endregion

    #region PRIVATE_VARIABLES

    /// <summary>
    /// True while the success panel is up; the back button clears it so the delayed slide-out is
    /// skipped.
    /// </summary>
    bool isConnectionEstablishScreen = false;
    /// <summary>
    /// True from the start of the slide-out tween until the scene load, and the back button is
    /// ignored meanwhile.
    /// </summary>
    bool isRobotMoving = false;
    bool flag;
    /// <summary>
    /// Carries the chosen bot id across the async update check, from OnClick_MenuButton to the
    /// AppUpdate callback.
    /// </summary>
    string robotId = string.Empty;
    [SerializeField]
    private string[] botNames = {
        "Mico-Black"
    };
    #endregion

    #region LIFE_CYCLE_FUNCTIONS
    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // Each handler added here is removed in OnDisable, so a disabled screen gets no callbacks
        // and re-enabling does not double-subscribe.
        AndroidInterface.INSTANCE.Robotconnect += OnRobotConnected;
        AndroidInterface.INSTANCE.SpeechRecoInit += OnSpeechRecoInit;
        AndroidInterface.INSTANCE.A2DPinit += OnA2DPInit;
        AndroidInterface.INSTANCE.TTSinit += OnInitTTS;
        AndroidInterface.INSTANCE.AppUpdate += AndroidInterface_INSTANCE_AppUpdate;
    }

    void OnDisable()
    {
        Debug.LogError("Disabling Bluetooth Screen");
        AndroidInterface.INSTANCE.Robotconnect -= OnRobotConnected;
        AndroidInterface.INSTANCE.SpeechRecoInit -= OnSpeechRecoInit;
        AndroidInterface.INSTANCE.A2DPinit -= OnA2DPInit;
        AndroidInterface.INSTANCE.TTSinit -= OnInitTTS;
        AndroidInterface.INSTANCE.AppUpdate -= AndroidInterface_INSTANCE_AppUpdate;
    }

    void Start()
    {
        int status = AndroidInterface.INSTANCE.CheckLoginStatus();
        print(Application.version + "  Login status is" + status);
        // A zero status or an empty email is enough to send the user to parental login, and the
        // device search then never starts.
        if (status == 0 || UserManager.sharedInstance.USER.email == string.Empty)
        {
            Debug.LogError("ERRoR: null mail=" + UserManager.sharedInstance.USER.email + "nullLogin" + status);
            parentalLogin.SetActive(true);
        }
        else
        {
            searchingDevicePanel.SetActive(true);
            // The device list is built five seconds after the searching panel appears.
            StartCoroutine(ShowDeviceListPanel());
        }
    }
    #endregion

    #region MY_FUNCTIONS
    //When my device is recieved establish a connection with mico.
    public void On_RecieveDeviceList()
    {

        print("Device List panel " + deviceListPanel);
        deviceListPanel.SetActive(true);
        searchingDevicePanel.SetActive(false);
        // Compatibility is read before the list is rebuilt, because it decides the auto-connect
        // below.
        BTCompatibility devicecompatibilty = deviceListPanel.GetComponent<BluetoothDeviceListPanel>().mBTCompatibility;
        // Removes old buttons so a refresh does not add duplicates.
        ClearDeviceList();
        // With no bots the list panel stays shown but empty.
        if (AndroidInterface.INSTANCE.botsList.Count == 0)
        {
            return;
        }
        else
        {
            for (int i = 0; i < AndroidInterface.INSTANCE.botsList.Count; i++)
            {
                print("Instantiating 2" + bluetoothMenuButtonPrefab.name);
                GameObject tempGutton = Instantiate(bluetoothMenuButtonPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                tempGutton.transform.SetParent(deviceListContent, false);
                BluetoothMenuButton tempButton = tempGutton.GetComponent<BluetoothMenuButton>();
                // The button shows the bot name, and the same string becomes btnID, which is what
                // gets passed on to connect.
                tempButton.title.text = AndroidInterface.INSTANCE.botsList[i];
                tempButton.btnID = tempButton.title.text;
            }
        }

        // Auto-selects only when there is exactly one bot, Status is true and ShouldRetry returns
        // true. With two bots, or with Status false, the user must tap a button.
        if (AndroidInterface.INSTANCE.botsList.Count == 1 && devicecompatibilty.Status && DashboardManager.Instance.ShouldRetry())
        {
            OnClick_MenuButton(AndroidInterface.INSTANCE.botsList[0]);
        }
    }
    //When Connection is established to mico.
    public void On_ConnectionEstablished()
    {
        isConnectionEstablishScreen = true;
        // Lazy path: loads the prefab from Resources, parents it to this screen and zeroes
        // anchoredPosition to centre it. On this path connectingPanel is not hidden.
        if (deviceConnectedPanel == null)
        {
            GameObject deviceConnectedPanelPrefab = Resources.Load("DeviceConnectedPanel") as GameObject;
            GameObject deviceConnectedPanelg = Instantiate(deviceConnectedPanelPrefab, deviceConnectedPanelPrefab.transform.position, Quaternion.identity) as GameObject;
            deviceConnectedPanelg.transform.SetParent(transform, false);
            deviceConnectedPanelg.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            deviceConnectedPanel = deviceConnectedPanelg;
        }
        else
        {
            deviceConnectedPanel.SetActive(true);
            connectingPanel.SetActive(false);
        }

        // Fetched again each time because the panel may have just been instantiated.
        deviceConnectedAnimationPanel = deviceConnectedPanel.GetComponentInChildren<Animator>();
        StartCoroutine(OnClick_NextButton_DeviceConnected());
    }
    //If something goes wrong or if connection is not establish.
    public void On_ConnectionFailed()
    {
        if (deviceNOTConnectedPanel == null)
        {
            GameObject deviceNOTConnectedPanelPrefab = Resources.Load("DeviceNOTConnectedPanel") as GameObject;
            GameObject deviceNOTConnectedPanelg = Instantiate(deviceNOTConnectedPanelPrefab, deviceNOTConnectedPanelPrefab.transform.position, Quaternion.identity) as GameObject;
            deviceNOTConnectedPanelg.transform.SetParent(transform, false);
            deviceNOTConnectedPanelg.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            deviceNOTConnectedPanel = deviceNOTConnectedPanelg;
        }
        else
        {
            deviceNOTConnectedPanel.SetActive(true);
        }
    }

    public void ClearDeviceList()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during the loop
        // and every child is visited.
        for (int i = 0; i < deviceListContent.childCount; i++)
        {
            Destroy(deviceListContent.GetChild(i).gameObject);
        }

    }
    #endregion

    #region ON_CLICK_FUNCTIONS
    //Trigger android interface to connect with mico.
    public void OnClick_MenuButton(string btnID)
    {
        // The loader stays up until the AppUpdate callback hides it.
        loaderPanel.gameObject.SetActive(true);
        robotId = btnID;
        // The connection is not started here; it waits for the AppUpdate reply.
        AndroidInterface.INSTANCE.CheckForUpdate(robotId);
    }

    IEnumerator Start_ConnectingToRobotProcess(string btnID)
    {
        yield return new WaitForSeconds(0.1f);
        // Show/Instantiate Connecting Panel
        if (connectingPanel == null)
        {
            GameObject connectingPanelPrefab = Resources.Load("ConnectingPanel") as GameObject;
            GameObject connectingPanelg = Instantiate(connectingPanelPrefab, connectingPanelPrefab.transform.position, Quaternion.identity) as GameObject;
            connectingPanelg.transform.SetParent(transform, false);
            connectingPanelg.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            connectingPanel = connectingPanelg;

            // Destroy takes effect at the end of the frame, so the SetActive call below still
            // reaches the object in this frame.
            Destroy(deviceListPanel);
        }
        else
            connectingPanel.SetActive(true);
        deviceListPanel.SetActive(false);
        // Trigger To Connect
        AndroidInterface.INSTANCE.RobotConnect(btnID);
    }
    //Back Button on Connection established screen.
    public void OnClick_BackButton_DeviceConnected()
    {
        if (!isRobotMoving)
        {
            // Clearing this makes the pending OnClick_NextButton_DeviceConnected skip its tween
            // and scene load.
            isConnectionEstablishScreen = false;
            deviceConnectedPanel.SetActive(false);
        }
    }

    public void OnClick_BackButton_DeviceNOTConnected()
    {
        deviceNOTConnectedPanel.SetActive(false);
    }

    public void OnClick_TryAgainButton_DeviceNOTConnected()
    {
        // Asks the robot to connect again; its reply leads to the success or the failure panel.
        connectingPanel.SetActive(true);
        AndroidInterface.INSTANCE.RobotConnect(robotId);
        deviceNOTConnectedPanel.SetActive(false);
    }

    public void OnClickOkExit()
    {

        Application.Quit();
    }

    public void OnClick_RefreshDeviceListButton()
    {
    }
    public void OnExit()
    {
        Application.Quit();
    }

    public void GameUpdate()
    {
        Application.Quit();
    }
    #endregion

    #region IEnumerators
    //This method is used to check whether connection is successful or not.
    IEnumerator ShowRobotConnectedPanel()
    {
        //Timer for robot to speak defualt rim expression.
        yield return new WaitForSeconds(0.5f);
        // Frees unused assets and waits one frame before building the success panel.
        Resources.UnloadUnusedAssets();
        yield return null;
        On_ConnectionEstablished();
        // The default expression text is sent to the robot after the success panel is shown.
        AndroidInterface.INSTANCE.ExpressionPlay(defaultRim.text);
    }

    IEnumerator ShowDeviceListPanel()
    {
        yield return new WaitForSeconds(5f);
        On_RecieveDeviceList();
    }

    //For Connection establish screen
    IEnumerator On_DeviceConnectedAnimationFinish()
    {
        yield return new WaitForSeconds(0.0f);

        isRobotMoving = false;
        deviceConnectedAnimationPanel.enabled = false;
        // Loading HomeScreen ends this scene, and this screen with it.
        SceneManager.LoadScene("HomeScreen");

    }

    IEnumerator On_DeviceConnectedAnimationFinish_VerifyRobot()
    {
        yield return new WaitForSeconds(0.5f);
        deviceConnectedAnimationPanel.enabled = false;
        gameObject.SetActive(false);
    }

    IEnumerator OnClick_NextButton_DeviceConnected()
    {
        // After 1.8 s the flag is checked again, so a back press during the wait cancels the
        // slide.
        yield return new WaitForSeconds(1.8f);
        if (isConnectionEstablishScreen)
        {
            isRobotMoving = true;
            // Slides the animation panel to local x = 800 over 0.6 s at a linear rate, then loads
            // HomeScreen from the completion callback.
            LeanTween.moveLocalX(deviceConnectedAnimationPanel.gameObject, 800, 0.6f).setEase(LeanTweenType.linear).setOnComplete(() =>
            {
                StartCoroutine(On_DeviceConnectedAnimationFinish());
            });
        }
    }
    #endregion

    #region PLUGIN_CALLBACKS
    void OnRobotConnected(AndroidUnityData audata)
    {
        // A true status only starts PlayExpr, which waits 0.5 s; the success panel is driven by
        // the TTSinit callback instead.
        if (audata.status)
    {
            StartCoroutine(PlayExpr());
    }
    else
        On_ConnectionFailed();
    }

    /// <summary>
    /// Reached from OnA2DPInit when A2DP setup reports failure.
    /// </summary>
    void AndroidInterface_INSTANCE_Robotdisconnect()
    {
            On_ConnectionFailed();
    }

    //After A2DP is Intialized TTS will be called
    void OnInitTTS()
    {
        // TTS initialisation is the event this screen treats as a completed connection.
        StartCoroutine(ShowRobotConnectedPanel());
    }

    void OnSpeechRecoInit()
    {
    }
    void OnA2DPInit(AndroidUnityData audata)
    {
        if (!audata.status)
            AndroidInterface_INSTANCE_Robotdisconnect();
    }
    void OnGetUserData()
    {
    }
    IEnumerator PlayExpr()
    {
        yield return new WaitForSeconds(0.5f);
    }
    #endregion



    /// <summary>
    /// Always hides the loader first. A status of true shows mandetoryUpdate and no connection is
    /// attempted; false connects to the saved robotId. Any exception in this block also falls
    /// through to connecting.
    /// </summary>
    private void AndroidInterface_INSTANCE_AppUpdate(AndroidUnityData audata)
    {
        loaderPanel.gameObject.SetActive(false);
        print("APPPPP UPPPPDDAATTEEEE     :::" + audata.status);
        try
        {
            if (audata.status)
                mandetoryUpdate.SetActive(true);
            else
                StartCoroutine(Start_ConnectingToRobotProcess(robotId));
        }
        catch (System.Exception ex)
        {
            print("Exception in app update " + ex.StackTrace);
            StartCoroutine(Start_ConnectingToRobotProcess(robotId));
        }
    }
}
