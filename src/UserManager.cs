/*
 * Lazily creates one shared UserManager that holds the current User object and wraps PlayerPrefs
 * string storage by key. Other screens read the user's game list through USER, as the robot
 * selection screen does.
 */
using AndroidJSON;
using UnityEngine;
using JSONObject = AndroidJSON.JSONObject;

/// <summary>
/// This Script Is handles the Local User Of the Mighty Zoo With Mapping the PlayerPref with the local device 
/// Date : 12 SEP 2019
/// </summary> 
public class UserManager 
{

    private static UserManager _instance;

    private User user = new User();
    public bool isFirstTime = true;

    // Property
    // gets the Instance of the User or Create a New One if the Instance is not still created
    public static UserManager sharedInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserManager();
            }
            return _instance;
        }

    }

   // sets the User Local Data in the Key Value Pare  
    public void storeData(string key, string value)
    {
        // PlayerPrefs writes the value to disk on its own schedule or when PlayerPrefs.Save is
        // called.
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Gets the User Local Data In The Particular Key
    /// </summary>
    /// <param name="key">Key.</param>
    public string getData(string key)
    {
        // PlayerPrefs.GetString returns an empty string for a key never stored, so callers cannot
        // tell a missing key from a stored empty value.
        return PlayerPrefs.GetString(key);
    }

    public void SetUser(string data)
    {
    }

    public void GetUser(string data)
    {
    }

    // Property Sets and Get the User data
    public User USER
    {
        get
        {
            return user;
        }
        set
        {
            // Setting replaces the whole User object; anything still holding the old one keeps
            // seeing the old data.
            user = value;
        }
    }


    public void SaveUserData()
    {
    }

}
