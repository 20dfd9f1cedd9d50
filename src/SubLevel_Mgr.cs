/*
 * Builds the sub-level screen for LevelManager's current chapter, counted from 1. It enables each
 * level button whose level is unlocked and shows a header such as CHAPTER 2 with the chapter's
 * title.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubLevel_Mgr : MonoBehaviour {
	public Transform panel;
	public Text ChapterNumber;

	void Start() {
		setButtons();
		var chapterLabel = "CHAPTER " + LevelManager.Instance.currentChapter.ToString();
		var chapterTitle = getChapterTitle(LevelManager.Instance.currentChapter.ToString());
		ChapterNumber.text = chapterLabel + " : " + chapterTitle;
	}

	public void setButtons() {
		var levels = LevelManager.Instance.mChapterList.mChapterInfoArray[LevelManager.Instance.currentChapter - 1]
			.levels;
		// The i-th child of panel is the i-th level's button, so panel needs at least as many
		// children as there are levels.
		for (var i = 0; i < levels.Count; i++) {
			if (levels[i].isUncloked) {
				panel.GetChild(i).GetComponent<Button>().interactable = true;
			}
			else {
				panel.GetChild(i).GetComponent<Button>().interactable = false;
			}
		}
	}

	/// <summary>
	/// Returns the text between the first '(' and the following ')', e.g. Intro (Lights) gives
	/// Lights; chapterLine must contain '('.
	/// </summary>
	string getChapterTitle(string s) {
		var chap = int.Parse(s);
		var ch = LevelManager.Instance.mChapterList.mChapterInfoArray[chap - 1].chapterLine;
		ch = ch.Split('(')[1];
		ch = ch.Split(')')[0];
		return ch;
	}
}
