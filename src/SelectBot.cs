/*
 * Drives the robot pick screen. On start it checks the user's game list against the current game
 * name and shows a message if the game is disabled or absent. Refreshing asks the Android side to
 * search and hides the connect button. Three seconds later it fills a dropdown from the robots
 * found. Connecting sends the dropdown's shown caption as the robot name.
 */
using AndroidJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This Script handles finding, selecting and connecting a robot
/// </summary>
public class SelectBot : MonoBehaviour
{

    public Text connectingBot;
    public GameObject connectButton;
    public GameObject refreshButton;

    private Dropdown botList;


    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    // Use this for initialization
    void Start()
    {

        bool permission = false;
        // permission is set on any name match, even when flag is 0, so a disabled game gets the
        // enable message rather than the not-available one.
        for (int i = 0; i < UserManager.sharedInstance.USER.userGames.game.Count; i++)
        {
            if (UserManager.sharedInstance.USER.userGames.game[i].gameName == AndroidInterface.INSTANCE.gameName)
            {
                if (UserManager.sharedInstance.USER.userGames.game[i].flag == 0)
                {
                    connectingBot.text = "Please enable game from My Ixtenor app.";
                }
                permission = true;
            }
        }

        if (!permission)
        {
            connectingBot.text = "Game data not available.";
        }

    }

    public void RefreshRobotList()
    {
        AndroidInterface.INSTANCE.FindRobots();
        connectButton.SetActive(false);
        connectingBot.text = "Finding available robots.";

        SetRobotList();

    }


    public void OnBotSelected(Dropdown d)
    {
        print(d.captionText.text);

    }

    public void OnConnect(Dropdown d)
    {

        AndroidInterface.INSTANCE.RobotConnect(d.captionText.text);
        connectingBot.text = "Connecting " + d.captionText.text;
    }

    void SetRobotList()
    {
        // The result is read only after a fixed three-second wait; robots reported later are not
        // picked up until the next refresh.
        LeanTween.delayedCall(3f, () =>
        {

            if (AndroidInterface.INSTANCE.botsList.Count > 0)
            {
                connectButton.gameObject.SetActive(true);
                if (botList == null)
                {
                    // The first Dropdown found in the scene is cached and reused on later
                    // refreshes.
                    botList = FindObjectOfType<Dropdown>();
                }
                botList.ClearOptions();
                botList.AddOptions(AndroidInterface.INSTANCE.botsList);
            }
            else
            {
                connectingBot.text = "No robots found";
            }

        });
    }

    void OnRobotConnected(AndroidUnityData audata)
    {

        if (!audata.status)
        {
        }
    }

}
