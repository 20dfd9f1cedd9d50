/*
 * Holds one user's data as flat public fields: account details, up to two robots with up to two
 * child profiles each, plus lists of robot names and of games with enabled flags. CreateFromJSON
 * builds a User from a JSON string with Unity's JsonUtility. JsonUtility matches JSON keys to
 * these public field names, so renaming a field stops its key from being read. The nested classes
 * are marked Serializable so that JsonUtility fills them too.
 */
using System.Collections.Generic;
using AndroidJSON;
using UnityEngine;
using JSONObject = AndroidJSON.JSONObject;

/// <summary>
/// This Script Is the User Object Which referes to the All the User Data
/// Date : 12 SEP 2019
/// </summary>
public class User  {


	//Software Version
	public int bootLoaderUpdate;
	public int appUpdate;


    //basic data
    public string username = string.Empty;
    public string email = string.Empty;
    public string phonenumber = string.Empty;
    public string password = string.Empty;

    //child data of the Login user
    public string parent_user_id = string.Empty;
    public string parent_robot_id = string.Empty;
    public string isAutoLogin = string.Empty;

    //Robot 1 Child1
    public string robot1User1Username = string.Empty;
    public string robot1User1Dateofbirth = string.Empty;
    public string robot1User1Password = string.Empty;
    public string robot1User1_child_profile_id = string.Empty;

    //Robot 1 Child2
    public string robot1User2Username = string.Empty;
    public string robot1User2Dateofbirth = string.Empty;
    public string robot1User2Password = string.Empty;
    public string robot1User2_child_profile_id = string.Empty;
     
    //Robot 2 Child1
    public string robot2User1Username = string.Empty;
    public string robot2User1Dateofbirth = string.Empty;
    public string robot2User1Password = string.Empty;
    public string robot2User1_child_profile_id = string.Empty;

    //Robot 2 Child2
    public string robot2User2Username = string.Empty;
    public string robot2User2Dateofbirth = string.Empty;
    public string robot2User2Password = string.Empty;
    public string robot2User2_child_profile_id = string.Empty;

    // Robots
    public string robot1Robotname = string.Empty;
    public string robot1Robotid = string.Empty;

    public string robot2Robotname = string.Empty;
    public string robot2Robotid = string.Empty;

    //UserRobots
    public UserRobots userRobots = new UserRobots();

    //Games
    public UserGames userGames = new UserGames();


    //Use to parse from Json to User Object
    public static User CreateFromJSON(string jsonString)
    {
        return  JsonUtility.FromJson<User>(jsonString);
    }



}

[System.Serializable]
public class GameData
{
    /// <summary>
    /// The robot selection screen treats a flag of 0 as the game being switched off for this user.
    /// </summary>
    public int flag;
    public int id;
    /// <summary>
    /// Compared by exact string equality with the game name from the Android interface.
    /// </summary>
    public string gameName = string.Empty;
    public string data = string.Empty;
}

[System.Serializable]
public class UserRobots
{
    public List<string> userRobots= new List<string>();
}

[System.Serializable]
public class UserGames
{
    public string botName = string.Empty;
    /// <summary>
    /// The robot selection screen walks this whole list and acts on every entry whose name matches,
    /// not just the first.
    /// </summary>
    public List<GameData> game = new List<GameData>();
}
