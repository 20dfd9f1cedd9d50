/*
 * Keeps one object across scene loads: the first instance calls DontDestroyOnLoad and later
 * duplicates destroy themselves in Awake. It listens for robot connect, disconnect and battery
 * reports. A disconnect, or a connect report with a false status, shows RobotDiscon, unsubscribes
 * the battery indicator and closes the low-battery popup. On each scene load it hides
 * BatteryIndicator for HomeScreen and BotSelection and shows it everywhere else. Other code can
 * call it for the low-battery popup and the short shield display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BatteryCam : MonoBehaviour
{
    public static BatteryCam _instance;
    public GameObject lowBattry;
    public GameObject BatteryIndicator;
    public GameObject RobotDiscon;
    public GameObject shield;
    public bool isQuestionDisplay;
    public int cycle;
    public int callback24 = 0;
    bool flag;

    void Awake()
    {
        cycle++;
        flag = false;
        callback24 = 0;
        // The duplicate check runs before DontDestroyOnLoad, so only the first instance persists.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
            _instance = this;
        DontDestroyOnLoad(gameObject);
        isQuestionDisplay = false;

    }

    void OnEnable()
    {
        AndroidInterface.INSTANCE.Robotconnect += AndroidInterface_INSTANCE_Robotconnect;
        AndroidInterface.INSTANCE.Robotdisconnect += AndroidInterface_INSTANCE_Robotdisconnect;
        AndroidInterface.INSTANCE.OnGetBatteryStatus += AndroidInterface_INSTANCE_OnGetBatteryStatus;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void AndroidInterface_INSTANCE_Robotdisconnect()
    {
        RobotGotDisconnected();
    }

    /// <summary>
    /// A scene named "Settings", for example, shows the indicator, while "HomeScreen" hides it.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (arg0.name == "HomeScreen" || arg0.name == "BotSelection")
            BatteryIndicator.SetActive(false);
        else
            BatteryIndicator.SetActive(true);
    }

    private void AndroidInterface_INSTANCE_OnGetBatteryStatus(AndroidUnityData audata)
    {
        // The first report sets flag, and later reports update it only when it changes, so flag
        // always ends equal to the latest status; for reports true, true, false it goes true,
        // true, false.
        callback24++;
        if (callback24 <= 1)
        {
            flag = audata.status;
        }
        else if (flag != audata.status)
        {
            flag = audata.status;
        }
    }

    void OnLevelWasLoaded()
    {
    }

    public void AndroidInterface_INSTANCE_Robotconnect(AndroidUnityData audata)
    {
        print("ROBOT CONNECTEDDDD ======" + audata.status);
        if (!audata.status)
            RobotGotDisconnected();
    }

    void OnDisable()
    {
        AndroidInterface.INSTANCE.Robotconnect -= AndroidInterface_INSTANCE_Robotconnect;
        AndroidInterface.INSTANCE.Robotdisconnect -= AndroidInterface_INSTANCE_Robotdisconnect;
        AndroidInterface.INSTANCE.OnGetBatteryStatus -= AndroidInterface_INSTANCE_OnGetBatteryStatus;
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    public void BatteryLowToggle(bool flag)
    {
        // True shows the red bot; false shows the green one, which closes itself after ten
        // seconds.
        lowBattry.GetComponent<BatteryLowScreen>().Togglebots(flag);
    }

    public void RobotGotDisconnected()
    {
        RobotDiscon.SetActive(true);
        // The indicator gets no battery updates until its Enable is called again.
        BatteryIndicator.GetComponent<BatteryIndiactor>().Disable();
        if (isBettryPopUp())
            lowBattry.SetActive(false);
    }

    public bool isBettryPopUp()
    {
        // Uses activeSelf, so it reports the popup's own flag even if a parent is inactive.
        return lowBattry.activeSelf;
    }

    public void shieldPlay()
    {
        StartCoroutine(shieldPlay_());
    }
    /// <summary>
    /// The shield stays visible for one second of scaled time.
    /// </summary>
    IEnumerator shieldPlay_()
    {
        shield.SetActive(true);
        yield return new WaitForSeconds(1);
        shield.SetActive(false);
    }
}
