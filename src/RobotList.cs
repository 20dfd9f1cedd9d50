/*
 * The robot names the Android app sends to AndroidInterface.GetRobotList, as JSON {"robotList":[...]}.
 */
using System.Collections.Generic;

[System.Serializable]
public class RobotList
{
    public List<string> robotList;
}
