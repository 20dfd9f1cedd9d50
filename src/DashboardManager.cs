/*
 * Gathers play analytics across scenes and uploads them. A persistent singleton counts sessions,
 * play time, levels played, wins and losses, stores them as JSON in PlayerPrefs and posts them to
 * a web service. Start merges the saved totals into dataSet, and a one-second repeating call
 * counts total play time. LevelStart and LevelEnd bound a per-level timer, WinOrLose records the
 * outcome, and Save folds both into dataSet. Per-level records collect in uArray and go out one
 * request each, and any successful response resets the stored data to the blank templates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;
using System.Collections.Generic;
using System.Collections;
using System;

public class DashboardManager : MonoBehaviour {

	private static DashboardManager _instance;
	public TextAsset blankData;
	public TextAsset uBlank;

	public float avg_session_time;
	public float avg_level_time;
	public int times_played;
	public int chapers_done;
	public int activities_done;
	public int three_stars;
	public int one_attempt;
	public int earned_stars;
	public int certificates;
	public int levelEnter;
	public int EnterGame;

	public bool playArea;
	public float totalTimeSicneStart;
	public AnalyticsData dataSet;
	public AnalyticsData localData;
	public UserDataArray uArray;
	public UserLevelData uldata;
	int ConnectionSuccess, ConnectionFail,Entry,win,lose;

	public static DashboardManager Instance 
	{
		get { return _instance; }
	}
	/// <summary>
	/// A second copy that arrives with a later scene destroys itself, so the first instance and its
	/// counters survive scene loads.
	/// </summary>
	void Awake()
	{
		if (_instance!=null)
		{
			Destroy (gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad (gameObject);
		ConnectionSuccess = 0;
		ConnectionFail = 0;
		Entry = 0;
	}

	void OnEnable()
	{
		SceneManager.sceneLoaded+= SceneManager_sceneLoaded;
		AndroidInterface.INSTANCE.Robotconnect += AndroidInterface_INSTANCE_Robotconnect;
	}

	/// <summary>
	/// Entry counts every connection report, and ConnectionFail counts the ones whose status is
	/// false. ShouldRetry reads both.
	/// </summary>
	void AndroidInterface_INSTANCE_Robotconnect (AndroidUnityData pdata)
	{
		Entry++;
		if (!pdata.status)
		ConnectionFail++;
	}

	/// <summary>
	/// Win and lose are cleared on every load. Any scene other than "DemoScene" stops the level
	/// timer, while loading "DemoScene" counts as a connection success.
	/// </summary>
	void SceneManager_sceneLoaded (Scene arg0, LoadSceneMode arg1)
	{
		EnterGame++;
		win = 0;
		lose = 0;


		if(arg0.name!="DemoScene")
		{
			LevelEnd ();
		}

		if(arg0.name=="DemoScene")
		{
		ConnectionSuccess++;
		}
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
		AndroidInterface.INSTANCE.Robotconnect -= AndroidInterface_INSTANCE_Robotconnect;
	}
		
	void Start () {
        // Saved JSON takes priority, and the bundled blank templates are used only when a key has
        // never been saved.
        string gdata = PlayerPrefs.HasKey("analytics") ? PlayerPrefs.GetString("analytics") : blankData.text;
		string udata = PlayerPrefs.HasKey("uArray") ? PlayerPrefs.GetString("uArray") : uBlank.text;
        localData = JsonUtility.FromJson<AnalyticsData>(gdata);
		uArray = JsonUtility.FromJson<UserDataArray>(udata);

		// The saved total is added with += to whatever the field already holds, such as an
		// Inspector value.
		totalTimeSicneStart += PlayerPrefs.HasKey("totalPlayTime") ? PlayerPrefs.GetFloat("totalPlayTime") : 0;
		SetTimesPlayed();

		// Saved counts are added onto dataSet's current values, but the session count is replaced
		// by times_played instead of summed.
		dataSet.levelTimeSpent += localData.levelTimeSpent;
		dataSet.session = times_played;
		dataSet.levelPlay += localData.levelPlay;
		dataSet.win += localData.win;
		dataSet.lose += localData.lose;
		dataSet.total = totalTimeSicneStart;
		// Starting one second after Start, this adds one second every second, calling the method
		// by its string name.
		InvokeRepeating("AssingTotalTime",1,1);
	}

	void AssingTotalTime()
	{
		totalTimeSicneStart++;
	}
		
	/// <summary>
	/// Reads, increments and writes back TimesPlayed, so each call counts one session: a saved 4
	/// becomes 5. Start calls it once per run.
	/// </summary>
	public void SetTimesPlayed () {
		string key = "TimesPlayed";
		print ("Getting From Local Data");
		times_played = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : 0;

		times_played++;
		print ("Settiong in Local Data");
		PlayerPrefs.SetInt (key, times_played);
	}

	public void SetAverageLevelTime (float avgT) {
		avg_level_time = avgT;
	}

	public void LevelStart() {
		levelEnter++;
		playArea=true;
		SetLevelPlay ();
		StartCoroutine(AvgLevelTime());
	}

	/// <summary>
	/// Counts whole seconds while playArea is true but checks only after each one-second wait, so a
	/// level that ends 2.5 s in records 3. The result overwrites avg_level_time; it is not averaged
	/// with earlier values.
	/// </summary>
	IEnumerator AvgLevelTime()
	{
		float LevelTime=0;
		while(playArea)
		{
			yield return new WaitForSeconds(1f);
			LevelTime++;
		}


		SetAverageLevelTime (LevelTime);
		yield return new WaitForEndOfFrame ();
	}

	public void LevelEnd()
	{
		playArea = false;
	}

	/// <summary>
	/// levelPlay goes up at once, and Save runs f seconds later.
	/// </summary>
	public void invokeSave(float f)
	{
		Invoke("Save", f);
		dataSet.levelPlay++;
	}
		
	public void SetLevelPlay()
	{
		dataSet.levelPlay++;
	}

	/// <summary>
	/// Adds the last level's seconds and its 0-or-1 win and lose to dataSet. It then saves dataSet
	/// as JSON and saves the running total play time separately.
	/// </summary>
	public void  Save () {
		dataSet.levelTimeSpent += avg_level_time;
		dataSet.win += win;
		dataSet.lose += lose;
		print (times_played);
		dataSet.session =  times_played;
		dataSet.total = totalTimeSicneStart;
		string dataToSave = JsonUtility.ToJson(dataSet);
		PlayerPrefs.SetString ("analytics", dataToSave);
		print ("saving analytics " + dataToSave);
		PlayerPrefs.SetFloat ("totalPlayTime", totalTimeSicneStart);
	}

	public void UserLevel(int uChapter, int uLevel, float uTime, bool isComp )
	{
		string laststatus = isComp ? "1" : "0";
		// The key is written without a separator, so chapter 2, level 5 gives "CH_2L_5". keyinfo
		// is "1" for completed and "0" otherwise.
		uldata.keyvalue = "CH_" + uChapter + "L_" + uLevel;
		uldata.keyinfo = laststatus;
		uldata.time = uTime;

		AddToUserAnalyticsData();
	}

	/// <summary>
	/// Nothing is sent while the session count is 0. Otherwise it posts five records to one
	/// endpoint: level_time, session, win, lose and played_levels, each with user, game, type,
	/// value and total. Only the session record carries a real total. Each request runs as its own
	/// coroutine with its own callback, so responses can arrive in any order.
	/// </summary>
	public void SendAnalytics () { 
		if(dataSet.session == 0)
		return;

		Dictionary<string,object> timespent = new Dictionary <string, object> ();
		Dictionary<string,object> session = new Dictionary <string, object> ();
		Dictionary<string,object> levelWon = new Dictionary <string, object> ();
		Dictionary<string,object> levelLost = new Dictionary <string, object> ();
		Dictionary<string,object> playLevel = new Dictionary <string, object> ();

		timespent.Add ("user", GetUser());
		timespent.Add ("game", "codemaster");
		timespent.Add ("type", "level_time");
		timespent.Add ("value", dataSet.levelTimeSpent.ToString());
		timespent.Add ("total", "0");

		session.Add ("user", GetUser());
		session.Add ("game", "codemaster");
		session.Add ("type", "session");
		session.Add ("value", dataSet.session.ToString());
		session.Add ("total", totalTimeSicneStart.ToString());

		levelWon.Add("user", GetUser());
		levelWon.Add("game", "codemaster");
		levelWon.Add("type", "win");
		levelWon.Add("value", dataSet.win.ToString());
		levelWon.Add("total", "0");

		levelLost.Add("user", GetUser());
		levelLost.Add("game", "codemaster");
		levelLost.Add("type", "lose");
		levelLost.Add("value", dataSet.lose.ToString());
		levelLost.Add("total", "0");

		playLevel.Add("user", GetUser());
		playLevel.Add("game", "codemaster");
		playLevel.Add("type", "played_levels");
		playLevel.Add("value", dataSet.levelPlay.ToString());
		playLevel.Add("total", "0");

		StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", timespent, Callback1));
		StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", session, Callback2));
		StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", levelWon, Callback3));
		StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", levelLost, Callback4));
		StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", playLevel, Callback5));
	}

	/// <summary>
	/// Sends one request per stored record, using the level key as type, the completion flag as
	/// value and the time as total.
	/// </summary>
	public void SendUserArrayAnalytics()
	{
		Dictionary<string,object> uData;
		for (int i = 0; i < uArray.uData.Count; i++)
		{	
			uData = new Dictionary <string, object> ();

			uData.Add("user", GetUser());
			uData.Add("game", "codemaster1");
			uData.Add("type", uArray.uData[i].keyvalue);
			uData.Add("value", uArray.uData[i].keyinfo);
			uData.Add("total", uArray.uData[i].time.ToString());

			StartCoroutine(WSHelper.sharedInstance.getResponseFromURl("orientdb/analytics/insert", uData, UserCallback));
		}
	}

	/// <summary>
	/// Exactly one of win and lose becomes 1.
	/// </summary>
	public void WinOrLose(bool b)
	{
		win = b == true? 1:0;
		lose = b == true? 0:1;
	}



	/// <summary>
	/// A response counts as success when its text contains "success" anywhere. Any one of the five
	/// successful callbacks resets both dataSet and localData to the blank template.
	/// </summary>
	void Callback1(JSONNode response, string error) {
		print ("timespent callback:" + response.ToString ());
		if (response.ToString ().Contains ("success")) {
			dataSet = JsonUtility.FromJson<AnalyticsData>(blankData.text);
			localData = JsonUtility.FromJson<AnalyticsData>(blankData.text);

		}
	}	
	/// <summary>
	/// Beyond the shared reset, a successful session callback also zeroes times played and total
	/// play time, both in memory and in PlayerPrefs.
	/// </summary>
	void Callback2(JSONNode response, string error) {
		print ("session callback:" + response.ToString ());
		if (response.ToString ().Contains ("success")) {
			dataSet = JsonUtility.FromJson<AnalyticsData>(blankData.text);
			localData = JsonUtility.FromJson<AnalyticsData>(blankData.text);
			times_played = 0;
			totalTimeSicneStart = 0;
			PlayerPrefs.SetInt ("TimesPlayed", 0);
			PlayerPrefs.SetFloat ("totalPlayTime", 0);
			string dataToSave = JsonUtility.ToJson(blankData.text);
			PlayerPrefs.SetString ("analytics", dataToSave);
		}
	}	
	void Callback3(JSONNode response, string error) {
		print ("win callback:" + response.ToString ());
		if (response.ToString ().Contains ("success")) {
			dataSet = JsonUtility.FromJson<AnalyticsData>(blankData.text);
			localData = JsonUtility.FromJson<AnalyticsData>(blankData.text);

		}
	}	
	void Callback4(JSONNode response, string error) {
		print ("lsoe callback:" + response.ToString ());
		if (response.ToString ().Contains ("success")) {
			dataSet = JsonUtility.FromJson<AnalyticsData>(blankData.text);
			localData = JsonUtility.FromJson<AnalyticsData>(blankData.text);

		}
	}

	void Callback5(JSONNode response, string error) {
		print ("played level callback:" + response.ToString ());
		if (response.ToString ().Contains ("success")) {
			dataSet = JsonUtility.FromJson<AnalyticsData>(blankData.text);
			localData = JsonUtility.FromJson<AnalyticsData>(blankData.text);

		}
	}

	/// <summary>
	/// Each record has its own request, so the first successful response clears the whole list in
	/// memory and in PlayerPrefs.
	/// </summary>
	void UserCallback(JSONNode resp, string err)
	{
		if(resp.ToString().Contains("success"))
		{
			uArray = JsonUtility.FromJson<UserDataArray>(uBlank.text);
			PlayerPrefs.SetString("uArray",uBlank.text);
		}
	}

	/// <summary>
	/// After saving the whole array, uldata is replaced by a new instance so later UserLevel calls
	/// do not change the record just appended.
	/// </summary>
	public void AddToUserAnalyticsData()
	{
		uArray.uData.Add(uldata);
		string dataToSave = JsonUtility.ToJson(uArray);
		Debug.LogError(dataToSave);
		PlayerPrefs.SetString("uArray", dataToSave);
		uldata = new UserLevelData();
	}

	/// <summary>
	/// Returns false only when no "DemoScene" load was counted and at least one connection report
	/// failed. For example, Entry 2, ConnectionFail 2 and ConnectionSuccess 0 give false, while
	/// Entry 0 always gives true.
	/// </summary>
	public bool ShouldRetry()
	{
		bool retry = ConnectionSuccess == 0 && ConnectionFail > 0 ? false:true;

		if(Entry == 0)
		retry = true;
		
		return retry;

	}

	string GetUser()
	{
		// This needs UserManager.sharedInstance.USER to be set before any upload runs.
		return UserManager.sharedInstance.USER.parent_user_id;
	}

	[ContextMenu("printJson")]
	public void printJson()
	{

		string dataToSave = JsonUtility.ToJson(dataSet);
		print(dataToSave);
	}

	[ContextMenu("userdataJson")]
	public void userdataJson()
	{
		string dataToSave = JsonUtility.ToJson(uArray);
		print(	dataToSave);
	}
}

[Serializable]
public class AnalyticsData
{
	public float levelTimeSpent;
	public int win;
	public int lose;
	public int levelPlay;
	public int session;
	public float total;
}

[Serializable]
public class UserDataArray
{
	public List<UserLevelData> uData;

	public UserDataArray()
	{
		uData = new List<UserLevelData>();
	}
}

[Serializable]
public class UserLevelData
{
	public float time;
	public string keyvalue;
	public string keyinfo;
	//0 false
	//1 true
	public UserLevelData()
	{
		time = 0;
		keyvalue = string.Empty;
		keyinfo = string.Empty;
	}
}
