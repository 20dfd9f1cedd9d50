/*
 * Grades a finished level when the result panel is enabled, using LevelManager's attempt count and
 * whether the solution was shown. It saves the best star count per chapter and level, animates the
 * stars and plays the star sound. Only then does it make the menu and next buttons interactive. A
 * first-try solve without the solution also saves an extra-credit flag.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StarAndAppriciation : MonoBehaviour {
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public GameObject extraCredit;
	public Button menu;
	public Button next;
	private int aquiredStars;
	private int currentLevel;
	private int currentChapter;
	public float buttonEnableDelay;


	private void OnEnable() {
		aquiredStars = 0;
		currentChapter = LevelManager.Instance.currentChapter;
		currentLevel = LevelManager.Instance.currentLevel;
		menu.interactable = false;
		next.interactable = false;
		// Reset on every enable, so the inspector value is overridden.
		buttonEnableDelay = 4f;
		StartCoroutine(setStarsAndRewards());
	}

	IEnumerator setStarsAndRewards() {
		var at = LevelManager.Instance.LevelAttempts;
		yield return new WaitForSeconds(0.5f);
		// First attempt without the solution gives three stars plus extra credit, with the buttons
		// unlocked about 7.4 s after enabling (0.5 + 0.2 + 0.7 + 6).
		if (at == 1 && LevelManager.Instance.isSolutionSeen == false) {
			print("3 stars with extra Credits");
			aquiredStars = 3;
			SaveStarInfo();
			star1.transform.DOScale(Vector3.one, 0.2f);
			star2.transform.DOScale(Vector3.one, 0.2f);
			star3.transform.DOScale(Vector3.one, 0.2f);
			yield return new WaitForSeconds(0.2f);
			extraCredit.transform.localScale=new Vector3(10,10,10);
			extraCredit.transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutElastic);
			yield return new WaitForSeconds(0.7f);
			SoundMrg.Instance.PlayStars(3,true);
			yield return new WaitForSeconds(buttonEnableDelay+2f);
			setExtraCreditForLevel();
			enableButtons();
		} else if (at > 1 && at <= 3 && LevelManager.Instance.isSolutionSeen == false) {
			print("three Stars");
			aquiredStars = 3;
			SaveStarInfo();
			star1.transform.DOScale(Vector3.one, 0.2f);
			star2.transform.DOScale(Vector3.one, 0.2f);
			star3.transform.DOScale(Vector3.one, 0.2f);
			yield return new WaitForSeconds(0.2f);
			SoundMrg.Instance.PlayStars(3,false);
			yield return new WaitForSeconds(buttonEnableDelay);
			enableButtons();
		}
		else if (at > 3 && at <= 6 && LevelManager.Instance.isSolutionSeen == false) {
			aquiredStars = 2;
			SaveStarInfo();
			print("2 stars");
			star1.transform.DOScale(Vector3.one, 0.2f);
			star2.transform.DOScale(Vector3.one, 0.2f);
			yield return new WaitForSeconds(0.2f);
			SoundMrg.Instance.PlayStars(2,false);
			yield return new WaitForSeconds(buttonEnableDelay);
			enableButtons();
		}
		else if (at > 6 || LevelManager.Instance.isSolutionSeen == false) {
			aquiredStars = 1;
			SaveStarInfo();
			print("1 Star");
			star1.transform.DOScale(Vector3.one, 0.2f);
			yield return new WaitForSeconds(0.2f);
			SoundMrg.Instance.PlayStars(1,false);
			yield return new WaitForSeconds(2F);
			enableButtons();
		}
		else if (LevelManager.Instance.isSolutionSeen ==true) {
			aquiredStars = 1;
			SaveStarInfo();
			print("1 Star");
			star1.transform.DOScale(Vector3.one, 0.2f);
			yield return new WaitForSeconds(0.2f);
			SoundMrg.Instance.PlayStars(1,false);
			yield return new WaitForSeconds(buttonEnableDelay);
			enableButtons();			
		}

		print("Aquired Stars In Level :" + aquiredStars);
		
	}

	/// <summary>
	/// Keeps the best result: with 3 saved and 2 earned, 3 stays. SceneNavigation reads the same
	/// key to decide on the cut scene.
	/// </summary>
	void SaveStarInfo() {
		var starKey = "CH_" + currentChapter.ToString()+ "LVL_" + currentLevel.ToString() +"StarCount";
		if (PlayerPrefs.HasKey(starKey)) {
			var savedStars = PlayerPrefs.GetInt(starKey);
			if (savedStars <= aquiredStars) {
				PlayerPrefs.SetInt(starKey, aquiredStars);
			}
		}
		else {
			
			PlayerPrefs.SetInt(starKey, aquiredStars);
		}
	}

	void enableButtons() {
		print("Setting Buttons Interactive...");
		next.interactable = true;
		menu.interactable = true;
	}

	void setExtraCreditForLevel() {
		var extraCreditKey = "CH_" + currentChapter.ToString()+ "LVL_" + currentLevel.ToString() +"EC";
		PlayerPrefs.SetInt(extraCreditKey, 1);
	}
}
