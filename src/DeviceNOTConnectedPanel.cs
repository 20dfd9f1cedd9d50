/*
 * Sends the user back to the BotSelection scene from the back button, the try-again button, or the
 * Escape key, which the Update poll checks every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeviceNOTConnectedPanel : MonoBehaviour
{
    public GameObject parent;

    //To go back to Bluetooth screen.
    public void OnClick_BackButton_DeviceNotConnected()
    {
        SceneManager.LoadScene("BotSelection");
    }

    //To go back to Connecting Bluetooth screen.
    public void OnClick_TryAgainButton_DeviceNotConnected()
    {
        SceneManager.LoadScene("BotSelection");
        // DisableMe runs 0.05 s later, and only if this object still exists then.
        Invoke("DisableMe", 0.05f);
    }
    void DisableMe()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnClick_BackButton_DeviceNotConnected();
    }
}
