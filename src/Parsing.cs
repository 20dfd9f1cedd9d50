/*
 * Serializable data for chapters, levels and activities. chapterList and activityList wrap lists
 * because Unity's JsonUtility cannot serialize a bare list at top level. Their constructors start
 * the lists empty rather than null. JsonUtility uses field names as JSON keys, so renaming a
 * field, including the spellings levlNo and isUncloked, changes the JSON it reads and writes.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class chapterList
{
	public int totalChapters;

	public List<ChapterInfo> mChapterInfoArray;

	public chapterList()
	{
		mChapterInfoArray = new List<ChapterInfo> ();
	}

	/// <summary>
	/// The JSON includes totalChapters and every chapter, with each chapter's levels nested inside.
	/// </summary>
	public string getJsonForArray()
	{
		return JsonUtility.ToJson (this);
	}

}

[Serializable]
public class activityList
{
	public List<activityInfo> mActivityInfo;

	public activityList()
	{
		mActivityInfo = new List<activityInfo> ();
	}

	public string getJson()
	{
		return JsonUtility.ToJson (this);
	}
}

[Serializable]
public class ChapterInfo
{
	public int chapterNo;
	public int totalLevels;
	public bool isUnlocked;
	public string chapterLine;
	public string chapterDesc;
	public List<LevelInfo> levels;
}

[Serializable]
public class LevelInfo
{
	public int levlNo;
	public bool isUncloked;
	public string levelLine;
    public string levelSolution;
    public string presentBlocks;
}

[Serializable]
public class activityInfo
{
	/// <summary>
	/// Activities are looked up as ActivityNo - 1 by position in the list, so list order must
	/// follow the numbering.
	/// </summary>
	public int ActivityNo;
	public int relatedChapter;
	public bool isUnlocked;
	public string activityLine;
    public string activityDesc;
    public string ActivitySolution;
    public string ActivityPresentBlocks;
}
