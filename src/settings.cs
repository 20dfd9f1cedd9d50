/*
 * Binds the music and sound sliders to SoundMrg's background and effects volumes. OnEnable copies
 * the current volumes into the sliders, and the change handlers write slider values back through
 * the manager cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class settings : MonoBehaviour {

	public Slider musicSlider;
	public Slider soundSlider;
	private SoundMrg sndMgr;

	void Awake(){
		sndMgr = SoundMrg.Instance;
	}

	void OnEnable(){
		musicSlider.value = SoundMrg.Instance.BGAudio.volume;
		soundSlider.value = SoundMrg.Instance.FXAudio.volume;
	}

	public void ChangeMusic(float f){
		sndMgr.BGAudio.volume = f;
	}

	public void ChangeSFX(float f){
		sndMgr.FXAudio.volume = f;
	}
}
