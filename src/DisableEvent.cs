/*
 * Activates the linked OnBoarding object only on this object's first disable; the counter makes
 * later disables do nothing.
 */
using UnityEngine;

public class DisableEvent : MonoBehaviour {

	public OnBoarding mOnBoarding;
	private int enable;

	private void Awake()
	{
		enable = 0;
	}

	private void OnDisable () {
		if (enable == 0) {
			mOnBoarding.gameObject.SetActive(true);
			enable ++;
		}
	}
}
