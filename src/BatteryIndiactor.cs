/*
 * Draws the robot battery as the fill of the status image and swaps backFill for an exclamation
 * mark when the battery is low. Events arrive only between Enable and Disable, which other code
 * calls; BatteryCam calls Disable on disconnect. Enable subscribes, then replays the cached level,
 * charger and low-battery values from AndroidInterface so the display is current at once. When not
 * charging the fill equals level/100; while charging a self-restarting coroutine raises it in
 * tenths every half second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BatteryIndiactor : MonoBehaviour
{
    public Image status, border, exclamation, backFill;
    public Color32 batteryHigh;
    public Color32 batteryLow;
    public Animator anim;

    private bool isCharging = false;
    public int lowBatteryLevel = 10;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        print("Start Called for Battery Indicator");
        StartCoroutine(FillBattery(AndroidInterface.INSTANCE.batteryLevel));
    }

    public void Enable()
    {
        AndroidInterface.INSTANCE.OnGetBatteryStatus += AndroidInterface_INSTANCE_OnGetBatteryStatus;
        AndroidInterface.INSTANCE.OnLowBattery += AndroidInterface_INSTANCE_OnLowBattery;
        isCharging = false;
        AndroidUnityData data = new AndroidUnityData();
        // The level is converted to a string because the handler parses data back into an int.
        data.data = AndroidInterface.INSTANCE.batteryLevel.ToString();
        data.status = AndroidInterface.INSTANCE.isChargerConnect;
        AndroidInterface_INSTANCE_OnGetBatteryStatus(data);

        AndroidUnityData data2 = new AndroidUnityData();
        data2.status = AndroidInterface.INSTANCE.isLowBattery;
        AndroidInterface_INSTANCE_OnLowBattery(data2);
    }

    public void AndroidInterface_INSTANCE_OnLowBattery(AndroidUnityData audata)
    {
        if (audata.status)
            ToggleExclmation(true);
        else
            ToggleExclmation(false);
    }

    void AndroidInterface_INSTANCE_OnGetBatteryStatus(AndroidUnityData audata)
    {
        // Non-integer data makes int.Parse throw, and the handler then exits before changing the
        // display.
        int lvl = int.Parse(audata.data);

        if (!audata.status)
        {
            SetBatteryLevel(lvl);
            isCharging = false;
        }
        else
        {
            // Guards against a second fill loop when charging reports repeat. A non-charging
            // report clears isCharging, which ends the loop at its next step.
            if (!isCharging)
            {
                isCharging = true;
                StopAllCoroutines();
                StartCoroutine(FillBattery(lvl));
            }
        }
        SetBatteryColor(batteryHigh);
    }

    public void Disable()
    {
        print("DIsabled : XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
        AndroidInterface.INSTANCE.OnGetBatteryStatus -= AndroidInterface_INSTANCE_OnGetBatteryStatus;
        AndroidInterface.INSTANCE.OnLowBattery -= AndroidInterface_INSTANCE_OnLowBattery;        
    }

    void SetBatteryLevel(int level)
    {
        // For example, a level of 45 gives a fill of 0.45.
        status.fillAmount = level / 100f;
        SetBatteryColor(batteryHigh);
    }

    void SetBatteryColor(Color32 c)
    {
        status.color = c;
    }

    void ToggleExclmation(bool flag)
    {
        try
        {
            exclamation.gameObject.SetActive(flag);
            backFill.gameObject.SetActive(!flag);
        }
        catch (System.Exception ex)
        {
        }
    }

    IEnumerator FillBattery(int lvl)
    {

        if (isCharging)
        {          
            // The fill is rounded to tenths. Level 37 gives 0.37, then "0.4", then 0.4; the steps
            // continue 47, 57, up to 97, which rounds to 1.0. At 107, 1.1 is clamped to 1 by
            // fillAmount.
            float lvl_ = lvl / 100f;
            status.fillAmount = float.Parse(lvl_.ToString("F1"));

            // Once the level reaches 100 or more, the animation restarts from the real cached
            // battery level.
            if (lvl >= 100)
            {
                lvl = AndroidInterface.INSTANCE.batteryLevel;
                print("isCharging == true then :" + lvl);
            }
            else
                lvl += 10;
            yield return new WaitForSeconds(0.5f);
            // Each step starts a new coroutine 0.5 s later; the chain stops only when isCharging
            // turns false.
            StartCoroutine(FillBattery(lvl));
        }
        else
        {
            yield return null;
        }
    }
}
