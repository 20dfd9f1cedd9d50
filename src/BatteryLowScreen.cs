/*
 * Opens the low-battery popup with either the red bot (flag true) or the green bot. The green
 * variant closes itself after ten seconds of unscaled time, and OnOk closes it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatteryLowScreen : MonoBehaviour
{
    public RectTransform redBot, greenBot;

    public void OnOk()
    {
        gameObject.SetActive(false);
    }

    public void Togglebots(bool flag)
    {
        gameObject.SetActive(true);
        print("Toggle Bots : " + flag);
        redBot.gameObject.SetActive(flag);
        greenBot.gameObject.SetActive(!flag);
        StopAllCoroutines();
        if (greenBot.gameObject.activeSelf)
        {
            StartCoroutine(callOnOK());
        }
    }

    IEnumerator callOnOK()
    {
        float t = 0;
        // Unscaled time keeps the countdown running even when Time.timeScale is 0.
        while (t < 10)
        {
            print(t);
            t += Time.unscaledDeltaTime;
            yield return null;
        }
        OnOk();
    }
}
