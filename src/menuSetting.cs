/*
 * Settings panel that mirrors and changes the SoundMrg background and effects volumes through its
 * two sliders. Opening it hides the main settings object and sets the header to Settings; closing
 * it reverses both.
 */
using UnityEngine;
using UnityEngine.UI;

public class menuSetting : MonoBehaviour {

	public Text menuText;
	public Slider music;
	public Slider sfx;


	public GameObject mainSettings;
	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Reads the volumes on every enable, so the sliders show values that were changed while the
	/// panel was hidden.
	/// </summary>
	void OnEnable(){
		music.value = SoundMrg.Instance.BGAudio.volume;
		sfx.value = SoundMrg.Instance.FXAudio.volume;
	}

	public void OnCkickSetting(){
		this.gameObject.SetActive (true);
		mainSettings.SetActive (false);
		menuText.text = "Settings";
	}

	public void OnCloseSettings(){
		this.gameObject.SetActive (false);
		// Only restores the main panel and the Menu header when a main settings object is
		// assigned.
		if (mainSettings != null) {
			mainSettings.SetActive (true);
			menuText.text = "Menu";
		}
		
	}
	public void changeMusic(float f){
		SoundMrg.Instance.BGAudio.volume = f;
	}

	public void changeSFX(float f){
		SoundMrg.Instance.FXAudio.volume = f;
	}
}
