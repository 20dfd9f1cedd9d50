using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects. One instance lives across scenes; its AudioSources
/// and clips are assigned in the Splash scene.
/// </summary>
public class SoundMrg : MonoBehaviour {

	private static SoundMrg _instance;

	public AudioSource BGAudio;
	public AudioSource FXAudio;

	public AudioClip buttonClick;
	public AudioClip oneStar, twoStars, threeStars, extraCredit;
	public AudioClip snapFX;
	public AudioClip trashSound;
	public AudioClip switchTab;
	public AudioClip executionStart;
	public AudioClip correctCode;
	public AudioClip wrongCode;
	public AudioClip levelCompleted;
	public AudioClip levelFailed;

	public static SoundMrg Instance {
		get { return _instance; }
	}

	void Awake () {
		if (_instance != null && _instance != this) {
			Destroy (gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void PlayFX (AudioClip clip) {
		FXAudio.PlayOneShot (clip);
	}

	public void PlayButtonClick () {
		PlayFX (buttonClick);
	}

	public void PlayStars (int stars, bool extraCredit) {
		if (extraCredit)
			PlayFX (this.extraCredit);
		else if (stars >= 3)
			PlayFX (threeStars);
		else if (stars == 2)
			PlayFX (twoStars);
		else
			PlayFX (oneStar);
	}

	public void PlaysnapFX () {
		PlayFX (snapFX);
	}

	public void PlayTrashSound () {
		PlayFX (trashSound);
	}

	public void playSwithcTab () {
		PlayFX (switchTab);
	}

	public void executionStartVocal () {
		PlayFX (executionStart);
	}

	public void playCorrectCodeFX () {
		PlayFX (correctCode);
	}

	public void playWrongCodeFX () {
		PlayFX (wrongCode);
	}

	public void PlaylevelCompleted () {
		PlayFX (levelCompleted);
	}

	public void playLevelFailed () {
		PlayFX (levelFailed);
	}
}
