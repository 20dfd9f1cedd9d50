/*
 * One second after start, tweens this rect's anchored Y to 290 over 0.7 s with DOTween, snapped to
 * whole pixels and eased by the curve.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SlideInBar : MonoBehaviour {

	public AnimationCurve ac;

	IEnumerator Start () {
		yield return new WaitForSeconds(1f);
		GetComponent<RectTransform>().DOAnchorPosY(290f, 0.7f, true).SetEase (ac) ;
	}
}
