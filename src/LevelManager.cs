/*
 * Keeps the player's place across scenes: the current chapter, level and activity, whether a
 * level or an activity is played, the attempts at it and whether its solution was seen. The
 * chapter and activity lists come from JSON data files, and the level data (preset program,
 * solution, toolbox, map and block limit) from xmlSolHelper per chapter and activityHelper per
 * activity. Unlocks are kept in PlayerPrefs under "CH_n" (chapter n open) and "CH_nLVL_m" (level m
 * of chapter n open), and in step in the lists' isUnlocked / isUncloked flags.
 */
using System.Collections;
using UnityEngine;

public class LevelManager : MonoBehaviour {

	private static LevelManager _instance;
	public static LevelManager Instance {
		get { return _instance; }
	}

	public TextAsset chapterData;
	public TextAsset activityData;
	public xmlSolHelper solHelper;
	public activityHelper actHelper;

	public int currentChapter = 1;
	public int currentLevel = 1;
	public int currentActvity = 1;
	public bool isLevel = true;
	public bool isSandboxMode;
	public bool isSolutionSeen;
	public int LevelAttempts;

	public chapterList mChapterList;
	public activityList mActivityList;

	void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		mChapterList = JsonUtility.FromJson<chapterList>(chapterData.text);
		mActivityList = JsonUtility.FromJson<activityList>(activityData.text);
		readUnlocks();
	}

	// The plug-in answers the sandbox question with code 76; the interface needs a frame to start.
	IEnumerator Start() {
		AndroidInterface.INSTANCE.BlocklySandboxParam += OnSandboxParam;
		yield return null;
		AndroidInterface.INSTANCE.getBlocklySandboxParameter();
	}

	void OnSandboxParam(AndroidUnityData audata) {
		isSandboxMode = audata.status;
	}

	/// <summary>
	/// Chapter 1 and the first level of each chapter are open from the start.
	/// </summary>
	void readUnlocks() {
		for (int i = 0; i < mChapterList.mChapterInfoArray.Count; i++) {
			ChapterInfo ch = mChapterList.mChapterInfoArray[i];
			ch.isUnlocked = i == 0 || PlayerPrefs.GetInt("CH_" + ch.chapterNo) == 1;
			for (int j = 0; j < ch.levels.Count; j++) {
				ch.levels[j].isUncloked = j == 0 || PlayerPrefs.GetInt("CH_" + ch.chapterNo + "LVL_" + ch.levels[j].levlNo) == 1;
			}
		}
		setActivityFlags();
	}

	ChapterDataAsset chapterAssets() {
		return solHelper.allChapterData[currentChapter - 1];
	}

	public string getToolBoxBlock() {
		if (isLevel)
			return chapterAssets().ToolBox[currentLevel - 1].text;
		return actHelper.activity_tool[currentActvity - 1].text;
	}

	public string getPresent() {
		if (isLevel)
			return chapterAssets().Present[currentLevel - 1].text;
		return actHelper.activity_present[currentActvity - 1].text;
	}

	public string getSolution() {
		if (isLevel)
			return chapterAssets().Solution[currentLevel - 1].text;
		return actHelper.activity_solution[currentActvity - 1].text;
	}

	public int getMaxBlocks() {
		if (isLevel)
			return chapterAssets().maxBlockLimit[currentLevel - 1];
		return actHelper.activity_maxCount[currentActvity - 1];
	}

	public Sprite getMapSprite() {
		if (isLevel)
			return chapterAssets().mapSprite[currentLevel - 1];
		return actHelper.activity_maps[currentActvity - 1];
	}

	/// <summary>
	/// Opens the level after the current one; the last level of a chapter opens nothing here.
	/// </summary>
	public void NextUnlockLevel() {
		ChapterInfo ch = mChapterList.mChapterInfoArray[currentChapter - 1];
		if (currentLevel >= ch.levels.Count)
			return;
		PlayerPrefs.SetInt("CH_" + currentChapter + "LVL_" + (currentLevel + 1), 1);
		ch.levels[currentLevel].isUncloked = true;
		setActivityFlags();
	}

	/// <summary>
	/// Opens the next chapter and its first level; after the last chapter nothing opens.
	/// </summary>
	public void NextChapterUnlock() {
		int next = currentChapter + 1;
		if (next > mChapterList.mChapterInfoArray.Count)
			return;
		PlayerPrefs.SetInt("CH_" + next, 1);
		PlayerPrefs.SetInt("CH_" + next + "LVL_1", 1);
		ChapterInfo ch = mChapterList.mChapterInfoArray[next - 1];
		ch.isUnlocked = true;
		ch.levels[0].isUncloked = true;
	}

	// An activity opens with "CH_nLVL_10", the key ActivityScreen reads.
	void setActivityFlags() {
		for (int i = 0; i < mActivityList.mActivityInfo.Count; i++) {
			activityInfo act = mActivityList.mActivityInfo[i];
			act.isUnlocked = PlayerPrefs.GetInt("CH_" + act.relatedChapter + "LVL_10") == 1;
		}
	}
}
