/*
 * Turns on the scrollbar's slider and handle images one second after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class showScrollbar : MonoBehaviour {

	public Image scroll_slider;
	public Image scroll_handle;
	// Use this for initialization
	void Start () {
		Invoke ("DisplayScroll", 1f);
	}
	
	void DisplayScroll(){
		scroll_handle.enabled = true;
		scroll_slider.enabled = true;
	}
}
