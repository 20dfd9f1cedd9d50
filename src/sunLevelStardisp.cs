/*
 * Shows a level's star rating on three Images each time the object is enabled, reading the chapter
 * from LevelManager and the count from PlayerPrefs.
 */
using UnityEngine;

using UnityEngine.UI;

public class sunLevelStardisp : MonoBehaviour {

	public Image s1, s2, s3;

	public int chapter;
	public int Level;

	bool first, second, third;

	public Sprite son, soff;

	void OnEnable()
	{
		SetAllStars ();
	}

	void SetAllStars()
	{
		chapter = LevelManager.Instance.currentChapter;

		son = LevelImage.Instance.starOn;
		soff = LevelImage.Instance.StarOff;

		string starKey = "CH_" + chapter + "LVL_" + Level + "StarCount";
		// A missing key becomes -1, and any count other than 1, 2 or 3 turns all stars off; a
		// count of 2 lights s1 and s2.
		int stars = (PlayerPrefs.HasKey (starKey)) ? PlayerPrefs.GetInt (starKey) : -1;
		if (stars == 3) {
			first = second = third = true;
		} else if (stars == 2) {
			first = second = true;
			third = false;
		} else if (stars == 1) {
			second = third = false;
			first = true;
		} else {
			first = second = third = false;
		}

		s1.sprite = (first) ? son : soff;
		s2.sprite = (second) ? son : soff;
		s3.sprite = (third) ? son : soff;

	}
}
