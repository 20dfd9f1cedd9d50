/*
 * Tracks quiz play counts and time spent for the current user, saving them to PlayerPrefs and
 * posting time records to an analytics service. The counters live in an AnalyticsField that Start
 * restores from PlayerPrefs as JSON, and the counter methods increase it. TimeSpent writes the
 * record back to PlayerPrefs; it runs on pause and from SessionsPlayed. SessionsPlayed also adds
 * the time elapsed since startup to the restored total and posts it through a WSHelper coroutine,
 * whose reply goes to Callback. The static instance is set in Start, so INSTANCE is null until
 * then.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class FAnalytics : MonoBehaviour {
    static FAnalytics instance;
    public int session = 0;
    public int sessionsPlayed = 0;
    public float timeSpent = 0;
    public int questionAnswered = 0;
    public int questionCorrect = 0;
    public int fiftyfity = 0;
    public int flip = 0;
    public int phoneFriend = 0;
    public int audiencePoll = 0;
    public int totalQuestionAsked = 0;

    string user;
    /// <summary>
    /// The counters that are saved. Start replaces this default record with the saved JSON copy if
    /// one exists.
    /// </summary>
    AnalyticsField analyticsField_Local = new AnalyticsField();
    AnalyticsField analyticsField_Server = new AnalyticsField();
    string CodeMasterAnalytics = "code_master";
    void Awake() {
        AndroidInterface.INSTANCE.getBaseURL();

    }

    // Use this for initialization
    void Start() {
        // Keeps this object across scene loads, so the counters and the timer carry on between
        // scenes.
        DontDestroyOnLoad(gameObject);
        instance = this;
        user = UserManager.sharedInstance.USER.parent_user_id;
        string codeMaster = PlayerPrefs.GetString(CodeMasterAnalytics);
        // PlayerPrefs.GetString returns an empty string when the key is missing, so on a first run
        // the zeroed default record stays.
        if(codeMaster!=string.Empty) {
            analyticsField_Local = JsonUtility.FromJson<AnalyticsField>(codeMaster);
        }

        // GetFloat returns 0 when nothing is saved yet.
        timeSpent = PlayerPrefs.GetFloat("Time spent in game");


    }

    public void SendEvent(string key, string value) {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(key, value);
    }



    public static FAnalytics INSTANCE {
        get {
            return instance;
        }
    }




    /// <summary>
    /// Lets FirstSessionEvent count a session only once per lifetime of this component, however
    /// often it is called.
    /// </summary>
    bool isFirstTime = true;
    public void FirstSessionEvent() {
        if(isFirstTime) {
            isFirstTime = false;
            print("First Session event send");
            analyticsField_Local.Session++;
        }
    }



    public void SessionsPlayed() {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // Adds the seconds since the app started to the restored total. For example, 120.5 s saved
        // plus 30 s elapsed gives 150.5, which the cast to int stores in Total as 150.
        timeSpent += Time.realtimeSinceStartup;
        analyticsField_Local.Total = (int)timeSpent;
        // The value is saved before the request starts, so the stored time does not depend on the
        // server reply.
        TimeSpent();
        print("Total TIme Spent : " + timeSpent);
        print("User Name ::" + user);
        dict.Add("user", user);
        dict.Add("game", "codemaster");
        dict.Add("type", "Time");
        dict.Add("value", this.timeSpent.ToString());
        dict.Add("total", Time.realtimeSinceStartup.ToString());
        print(timeSpent);
        // Runs as a coroutine on this object. Callback receives the parsed response and an error
        // string.
        StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", dict, Callback));

    }

    /// <summary>
    /// These counter methods only increase the record that is saved. The public int sent to
    /// SendEvent is not changed here.
    /// </summary>
    public void QuestionAnswered() {
        analyticsField_Local.Abc_ans++;
        SendEvent("Question Answered", questionAnswered.ToString());
    }

    public void QuestionCorrect() {
        analyticsField_Local.Abc_correct++;
        SendEvent("Question Correct", questionCorrect.ToString());
    }

    public void FiftyFityUsed() {
        analyticsField_Local.Abc_fifty++;
        SendEvent("Fifty fifty used", fiftyfity.ToString());
    }

    public void FlipUsed() {
        analyticsField_Local.Abc_flip++;
        SendEvent("Flip question used", flip.ToString());
    }

    public void AudiencePollUsed() {
        analyticsField_Local.Abc_audience++;
        SendEvent("Audience Poll", audiencePoll.ToString());
    }

    public void PhoneFriendUsed() {
        analyticsField_Local.Abc_phone++;
        SendEvent("Phone a friend", phoneFriend.ToString());
    }

    /// <summary>
    /// Changes to the counters reach PlayerPrefs only when this runs, either directly, from
    /// SessionsPlayed or on pause.
    /// </summary>
    public void TimeSpent() {
        PlayerPrefs.SetFloat("Time spent in game", timeSpent);
        PlayerPrefs.SetString(CodeMasterAnalytics, JsonUtility.ToJson(analyticsField_Local));
    }
    /// <summary>
    /// Saves when the application pauses, so the counts made so far are kept if the app is closed
    /// while in the background.
    /// </summary>
    public void OnApplicationPause() {
        TimeSpent();
    }
    void Callback(JSONNode response, string error) {
        print(response);

    }


    void GetDataFromServer(JSONNode response, string error) {
        print(response);
    }



    void RequestServerdata() {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("User", "demo_user");
        dict.Add("Game", "codemaster");
        dict.Add("Type", "Time");
        dict.Add("Value", "200");
        print(System.DateTime.Now.ToString("d"));
        dict.Add("Date", "12-08-2017");
        StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/show", dict, GetDataFromServer));
    }

    /// <summary>
    /// Posts the time so far as a float value; the reply goes to the same Callback as
    /// SessionsPlayed.
    /// </summary>
    void SendLocalDataToServer() {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("User", user);
        dict.Add("Game", "codemaster");
        dict.Add("Type", "Time");
        dict.Add("Value", timeSpent);
        StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", dict, Callback));
    }

    /// <summary>
    /// Besides the JSON record, also stores the total under its own key straight away.
    /// </summary>
    public void questionAsked() {
        analyticsField_Local.Abc_total_questions++;
        PlayerPrefs.SetInt("TotalAsked", analyticsField_Local.Abc_total_questions);
    }
}

/// <summary>
/// JsonUtility needs this attribute and public fields to round-trip the record through PlayerPrefs.
/// </summary>
[Serializable]
public class AnalyticsField {

 
    public int Session;
    public int Abc_complete;
    public int Abc_total_questions;
    public int Abc_ans;
    public int Abc_correct;
    public int Abc_fifty;
    public int Abc_flip;
    public int Abc_phone;
    public int Abc_audience;
    public int Total;
}
[Serializable]
public class CodeMasterFields {
    public int Session;
    public int Total;
}
