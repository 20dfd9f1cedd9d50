/*
 * Plays a chapter's cut scene. Start sends the player straight to DemoScene when LevelManager
 * reports no level; otherwise it sets the chapter background, places and sizes the sprite target,
 * and starts two coroutines that run side by side. One cycles the chapter's frame sprites twice.
 * The other types the chapter description into the text. The chapter number is 1-based, so it
 * indexes every per-chapter array as chapter - 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CutSceneMGR : MonoBehaviour {
	int CurrentChapter;
	public Image CutSceneMain;
	public Image spriteTarget;
	public Text display;
	public Sprite[] cutSceneBG;
	public Sprite[] ch1;
	public Sprite[] ch2;
	public Sprite[] ch3;
	public Sprite[] ch4;
	public Sprite[] ch5;

	List<Sprite> tempSprite;

	/// <summary>
	/// Frame delay in seconds for each chapter, indexed by chapter - 1, with five entries for
	/// chapters 1 to 5.
	/// </summary>
	float[] delays = new float[5] {0.5f,0.5f,0.5f,0.5f,0.5f};

	RectTransform targetRect;
	void Start () {
		// Without the level flag, nothing else is set up and the coroutines never start.
		if (!LevelManager.Instance.isLevel) {
			GoToFirstLevel();
			return;
		}
		// The list must exist before setTargetRect runs, because setRenderSprite fills it with the
		// chapter frames.
		tempSprite = new List<Sprite> ();
		CurrentChapter = LevelManager.Instance.currentChapter;
		CutSceneMain.sprite = cutSceneBG [CurrentChapter - 1];
		targetRect = spriteTarget.GetComponent<RectTransform> ();
		setTargetRect(CurrentChapter);
		StartCoroutine (chapterText ());
	}

	/// <summary>
	/// Only chapters 1 to 5 have a case; any other value leaves the rect as it was and starts no
	/// frame animation. Chapter 5 also moves and resizes the description text.
	/// </summary>
	void setTargetRect(int ch){
		
		switch (ch) {
		case 1:			
			targetRect.localPosition = new Vector3(46.6f, 53.2f, 0f);
			targetRect.sizeDelta = new Vector2(21f, 8f);
			setRenderSprite (ch1);
			break;
		case 2:
			targetRect.localPosition = new Vector3(-217.1f, -36.2f, 0f);
			targetRect.sizeDelta = new Vector2(76f, 103.6f);
			setRenderSprite (ch2);
			break;
		case 3:
			targetRect.localPosition = new Vector3(-23.038f, -33.1f, 0f);
			targetRect.sizeDelta = new Vector2(46.075f, 61.1f);
			setRenderSprite (ch3);
			break;
		case 4:
			targetRect.localPosition = new Vector3(248.7f, 109f, 0f);
			targetRect.sizeDelta = new Vector2(195.2f, 245.7f);
			setRenderSprite (ch4);
			break;
		case 5:
			targetRect.localPosition = new Vector3(-254.34f, 22.1f, 0f);
			targetRect.sizeDelta = new Vector2(50f, 16f);
			RectTransform tempr = display.GetComponent<RectTransform>();
			tempr.localPosition = new Vector3(111f, 70f, 0f);
			tempr.sizeDelta = new Vector2(309f,234f);
			setRenderSprite (ch5);
			break;
		}
	}

	void setRenderSprite(Sprite[] s){
		for (int i = 0; i < s.Length; i++) {
			tempSprite.Add (s [i]);
		}
		StartCoroutine (FrameAnimation ());
	}

	IEnumerator FrameAnimation(){
		// Holds the first frame for one second before looping; an empty frame array makes this
		// index fail.
		spriteTarget.sprite = tempSprite [0];
		int count = 0;
		yield return new WaitForSeconds (1f);
		// Runs two full passes and leaves the last frame showing: with 4 frames at 0.5 s, the
		// animation lasts 1 + 2 * 4 * 0.5 = 5 seconds.
		while (count < 2) {
			for (int i = 0; i < tempSprite.Count; i++) {
				spriteTarget.sprite = tempSprite [i];
				yield return new WaitForSeconds (delays [CurrentChapter - 1]);
			}
			count++;
		}
	}

	public void GoToFirstLevel(){
		SceneManager.LoadScene ("DemoScene");
	}

	IEnumerator chapterText(){
		yield return null;
		string s = LevelManager.Instance.mChapterList.mChapterInfoArray[CurrentChapter-1].chapterDesc;
		char[] allText = s.ToCharArray ();
		for (int i = 0; i < allText.Length; i++) {
			// Appends to any text already shown, one character every 0.1 s, so a 40-character
			// description takes about 4 seconds.
			display.text += allText [i];
			yield return new WaitForSeconds (0.1f);

		}
	}
}
