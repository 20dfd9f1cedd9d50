/*
 * Runs the play screen for a level or an activity. OnEnable subscribes to the Android interface's
 * BlockExeDone event and starts dashboard timing. Start then loads the objective, map sprite,
 * starting blocks and solution, and begins counting play seconds. When a run result arrives, a
 * clear or fail sound plays after 0.2 s. About 4 s later the win or lose popup opens, the result
 * goes to the dashboard, and the blink expression follows 1 s after that. The public methods
 * handle navigation, popups, the hamburger menu and the solution button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using System.Collections;
using System.Collections.Generic;

public class GameHandler : MonoBehaviour
{

	public Text levelObjective, level_chapter_text, leftBlocks;

	public TextAsset blink;

	public GameObject WinPopUp, LosePopUp, SolutionPopUp, winActivityPopup, Hamburger, Chapter_Finish_popup, solBtn;
	public Transform chapterBtn, achievementBtn, activityBtn;

	public Image LevelMap;

	private MenuManager mMgr;

	private bool isSandbox, isActivity, isLevelCleared;

	//DashBoard

	int playtime;

	void OnEnable()
	{
		// The handler is added here and removed in OnDisable, so results are handled only while
		// this component is enabled.
		AndroidInterface.INSTANCE.BlockExeDone += AndroidInterface_INSTANCE_BlockExeDone;
        
        LevelManager.Instance.isSolutionSeen = false;
        DashboardManager.Instance.LevelStart();

	}
	/// <summary>
	/// A true status counts as success. Timeline from the callback: sound at 0.2 s, popup and
	/// dashboard writes at 4 s, blink expression at about 5 s.
	/// </summary>
	void AndroidInterface_INSTANCE_BlockExeDone (AndroidUnityData audata)
	{
		print ("Call Back from Android :::::" + audata.status);
		StartCoroutine (LevelClearFX (audata.status));
        LeanTween.delayedCall(4f, () =>
		{
			if (audata.status)
			{
				if (LevelManager.Instance.isLevel)
				{
					int attemps = LevelManager.Instance.LevelAttempts;
					int level = LevelManager.Instance.currentLevel;
					WinPopUp.SetActive (true);
					LevelManager.Instance.NextUnlockLevel ();
					// Level 10 is treated as the last level of a chapter, which matches
					// NextLevel's limit, so clearing it also triggers the chapter unlock.
					if (level == 10)
					{
						print ("Next Chapter unlocked");
						LevelManager.Instance.NextChapterUnlock ();
					}
					
				}
				else
				{
					winActivityPopup.SetActive (true);
				}
				SoundMrg.Instance.playCorrectCodeFX ();
			}
			else
			{
				print ("CallBack + 75 ---- > " + LevelManager.Instance.LevelAttempts);
				LosePopUp.SetActive (true);
				// Invoke finds the method by its string name, so this text must match
				// PlayWrongSound exactly.
				Invoke ("PlayWrongSound", 0.5f);
			}
			// The order is end timing, record the outcome, save, then write the per-level entry
			// with the elapsed seconds.
			DashboardManager.Instance.LevelEnd ();
			DashboardManager.Instance.WinOrLose (audata.status);
			DashboardManager.Instance.Save ();
			saveToDashboard (audata.status);
            Invoke ("Blink_Expression", 1f);
        });
		
	}

	void PlayWrongSound()
	{
		SoundMrg.Instance.playWrongCodeFX ();
	}

	public void saveToDashboard(bool success)
	{
		int chapter = LevelManager.Instance.currentChapter;
		int lvl = LevelManager.Instance.currentLevel;
		// playtime holds whole seconds counted since Start, so the time passed here is always an
		// integer value.
		float time = playtime;
		DashboardManager.Instance.UserLevel (chapter, lvl, time, success);
	}

	IEnumerator LevelClearFX(bool isClear)
	{
        yield return new WaitForSeconds (0.2f);
        if (isClear)
			SoundMrg.Instance.PlaylevelCompleted ();
		else
			SoundMrg.Instance.playLevelFailed ();
	}

    void Blink_Expression()
	{
        print("-----------------Sending Default Blink Expressionnssssssss-------------");

        AndroidInterface.INSTANCE.ExpressionPlay (blink.text);
	}

	void OnDisable()
	{
		AndroidInterface.INSTANCE.BlockExeDone -= AndroidInterface_INSTANCE_BlockExeDone;
	}

	// Use this for initialization
	void Start ()
	{
		mMgr = MenuManager.Instance;
        
        isSandbox = LevelManager.Instance.isSandboxMode;

        

		GC.Collect ();
		if (LevelManager.Instance.isLevel)
		{
			setLevelObjective ();

			// Levels reset their attempt count here; setActivityObjective resets its own.
			LevelManager.Instance.LevelAttempts = 0;
		}
		else
		{
			print ("Coming From Activity Screen");
			setActivityObjective ();
		}

        

        playtime = 0;
		// The first tick comes after 1 s and repeats each second, so playtime reads 75 after 75 s
		// on the screen.
		InvokeRepeating ("PlayTimeCalculate", 1, 1);
	}

	void PlayTimeCalculate()
	{
		playtime++;
	}

	public void setLevelObjective()
	{
		int chapterNo = LevelManager.Instance.currentChapter;
		int levelNo = LevelManager.Instance.currentLevel;
		isActivity = false;
		// For chapter 2, level 3 the key is "CH_2LVL_3StarCount". Only the key's presence is
		// checked, not the star value stored under it.
		string levelKey = "CH_" + chapterNo.ToString () + "LVL_" + levelNo.ToString () + "StarCount";
		isLevelCleared = PlayerPrefs.HasKey (levelKey);
		// Level 888 returns before any lookup, so no workspace, map or objective is loaded,
		// although isLevelCleared has already been set.
		if (levelNo == 888)
		{
			return;
		}
		// Chapter and level numbers are 1-based, hence the -1. A number past the list size throws.
		LevelInfo inf = LevelManager.Instance.mChapterList.mChapterInfoArray [chapterNo - 1].levels [levelNo - 1];
        inf.presentBlocks = LevelManager.Instance.getPresent();
        
        LevelMap.sprite = LevelManager.Instance.getMapSprite();

		SceneNavigation.Instance.LoadWorkSpace (inf.presentBlocks);

        
        // For levels the objective text goes only to the scroll holder, while activities also set
        // levelObjective.text.
        string levDesc = "OBJECTIVE :" + inf.levelLine;
        objective_scrollBtn._instance.objectiveHold = levDesc;

		level_chapter_text.text = "Chapter   " + chapterNo.ToString () + "  :  Level   " + levelNo.ToString ();

        // LevelInfo is a class, so these assignments change the entry held in the chapter list
        // itself.
        inf.levelSolution = LevelManager.Instance.getSolution ();
	}

	public void setActivityObjective()
	{
		isActivity = true;
		int actv = LevelManager.Instance.currentActvity;
		LevelManager.Instance.LevelAttempts = 0;
		activityInfo inf = LevelManager.Instance.mActivityList.mActivityInfo [actv - 1];
		inf.ActivityPresentBlocks = LevelManager.Instance.getPresent ();
		
        LevelMap.sprite = LevelManager.Instance.getMapSprite();

		SceneNavigation.Instance.LoadWorkSpace (inf.ActivityPresentBlocks);
        
        string actDesc = "OBJECTIVE : " + inf.activityDesc;

        objective_scrollBtn._instance.objectiveHold = actDesc;

        levelObjective.text = actDesc;
		level_chapter_text.text = "Activity - " + actv;

        inf.ActivitySolution = LevelManager.Instance.getSolution ();
	}

	public void NextLevel()
	{
		int lvl = LevelManager.Instance.currentLevel + 1;
		int chapter = LevelManager.Instance.currentChapter;
		// Levels run 1 to 10, so moving on from level 10 gives 11 and leaves the chapter.
		if (lvl <= 10)
			SceneNavigation.Instance.GoToPlayArea (lvl);
		else
		{
			// isLevelCleared reflects PlayerPrefs when the screen started. The first clear of
			// level 10 shows the chapter-finish popup; a replay returns to the level screen.
			if (!isLevelCleared)
			{
                LevelManager.Instance.NextChapterUnlock ();
                Chapter_Finish_popup.SetActive(true);
                StartCoroutine(AnimatePopups());
			}
			else
				SceneNavigation.Instance.GoToLevelScreen ();
		}
	}

    IEnumerator AnimatePopups()
    {
        // The chapter and activity buttons slide to x = ∓328.7 and ±328.7 in 0.3 s. The
        // achievement button starts its 0.5 s Y move 0.05 s later.
        chapterBtn.DOLocalMoveX(-328.7f, 0.3f);
        activityBtn.DOLocalMoveX(328.7f, 0.3f);
        yield return new WaitForSeconds(0.05f);
        achievementBtn.DOLocalMoveY(6.9f, 0.5f);
    }

	public void Reset()
	{
		int lvl = LevelManager.Instance.currentLevel;
		SceneNavigation.Instance.GoToPlayArea (lvl);
	}

	public void LvlScreen()
	{
        int chapter = LevelManager.Instance.currentChapter;
        SceneNavigation.Instance.GoToSubLevelScreen(chapter);
	}

	public void DisableYouLose()
	{
		MenuManager.Instance.runPopUp.SetActive (false);
		MenuManager.Instance.objectivePanel.SetSiblingIndex (22);
		int attempts = LevelManager.Instance.LevelAttempts;
		print ("TotalAttemps ==="+attempts);
		// From the fifth attempt on, the solution button bounces up to full scale, and its label
		// changes 3 s later.
		if (attempts >= 5)
		{
			solBtn.GetComponent<RectTransform> ().DOScale (Vector3.one, 0.5f).SetEase(Ease.OutBounce);
            
			Invoke ("SolText", 3f);
		}
		// Dashboard timing restarts for the retry, as OnEnable does on entry.
		DashboardManager.Instance.LevelStart ();
        
        LosePopUp.SetActive (false);
	}

	void SolText()
	{
		solBtn.GetComponentInChildren<Text> ().text = "Solution";
	}

	public void DispalySolutionPop()
	{
		SolutionPopUp.SetActive (true);
	}

	public void CloseSolutionPop()
	{
		SolutionPopUp.SetActive (false);
	}

	public void HamburgerMenu()
	{
		// fillrect is shown and hidden together with the hamburger panel.
		mMgr.fillrect.SetActive (true);
		Hamburger.SetActive (true);
	}
	public void closeHamburger()
	{
		mMgr.fillrect.SetActive (false);
		Hamburger.SetActive (false);
	}

	public void saveDashboard(float f)
	{
		DashboardManager.Instance.invokeSave (f);
	}

	public void dashboardLevel()
	{
		DashboardManager.Instance.SetLevelPlay ();
	}
}
