/*
 * Rebuilds the bot list on request: refresh clears the existing buttons through
 * BluetoothConnectionScreen.instance, asks AndroidInterface to find robots, waits two seconds,
 * then has the screen rebuild the buttons from botsList. The screen also reads
 * mBTCompatibility.Status here to decide whether a single found bot is auto-selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bluetooth device list panel.
/// On click of Refresh btn goes to search device.
/// </summary>
public class BluetoothDeviceListPanel : MonoBehaviour
{

    #region PUBLIC_VARIABLES
    public Transform content;
    public GameObject backButton;
    public GameObject loadingText;
    public BTCompatibility mBTCompatibility;
    public bool isAndroid;
    #endregion

    #region LIFE_CYCLE_FUNCTIONS
    void OnEnable()
    {
        Debug.LogError("LIST PANEL ACTIVATED....");
    }

    void Start()
    {
    }
    #endregion

    #region ON_CLICK_FUNCTIONS

    public void OnClick_RefreshDeviceListButton()
    {
        // Reload Device View
        BluetoothConnectionScreen.instance.ClearDeviceList();
        StartCoroutine(ShowDeviceListPanel());
    }

    public void OnClick_BackButton()
    {
    }

    private void OnexitApp()
    {
        Application.Quit();
    }
    #endregion

    IEnumerator ShowDeviceListPanel()
    {
            AndroidInterface.INSTANCE.FindRobots();
        // botsList is read two seconds after FindRobots, so only bots listed by then get buttons.
        yield return new WaitForSeconds(2);
        BluetoothConnectionScreen.instance.On_RecieveDeviceList() ;
    }
}
