/*
 * On every enable, tweens the mask's anchored Y to -788 over three seconds, snapped to whole
 * pixels.
 */
using UnityEngine;
using DG.Tweening;

public class solutionANim : MonoBehaviour {

	public RectTransform mask;
	public GameObject solutionMsg;

	void OnEnable(){
		mask.DOAnchorPosY (-788f, 3f, true);
	}

}
