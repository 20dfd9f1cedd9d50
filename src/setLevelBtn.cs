/*
 * Sets a level button's look from its stored flag, keyed as CH_2LVL_3 for chapter 2 level 3: 1
 * unlocks the button, any other value locks it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class setLevelBtn : MonoBehaviour {

	public int LevelNo;

	void Start () {
		
		int ch		= LevelManager.Instance.currentChapter;
		string key  = "CH_" + ch.ToString () + "LVL_" + LevelNo.ToString();

		int stat 	= PlayerPrefs.GetInt (key);

		if (stat == 1) { // Unlocked Level
		
			transform.GetChild (1).gameObject.SetActive (false);
			GetComponent<Image> ().sprite = LevelImage.Instance.levelUnlocked;
			GetComponent<Button> ().interactable = true;

		} else { // Locked

			// Level 1 keeps its scene look even without a stored flag.
			if(LevelNo == 1)
				return;

			GetComponent<Image>().sprite = LevelImage.Instance.levelLocked;
			transform.GetChild (1).gameObject.SetActive (true);
			GetComponent<Button> ().interactable = false;
		}
	}
}
