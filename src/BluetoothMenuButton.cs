/*
 * Tinting the tapped entry and passing its btnID to the connection screen starts the update check
 * that comes before connecting. btnID holds the bot name it was given when the list was built.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bluetooth menu button.
/// On click of menu button, menu button will trigger to connect existing device.
/// </summary>
public class BluetoothMenuButton : MonoBehaviour {

    #region PUBLIC_VARIABLES
    public Image menuIcon;
    public Text title;
    public string btnID;
    #endregion
    #region ON_CLICK_FUNCTIONS
    //Connect to Bluetooth
    public void OnClick_MenuButton()
    {
        // The tint marks the selected entry and is not reset here.
        GetComponent<Image>().color = new Color32(46, 159, 216, 255);
        BluetoothConnectionScreen.instance.OnClick_MenuButton(btnID);
        print("Selected bot is " + btnID);
    }
    #endregion

}
