/*
 * When a click lands directly on one of four named objects (MapParent, FillRectForPopups,
 * Solution_BG or CertificatePop), hides every active object in CloseCandidates; clicks on any
 * other object close nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class outsidePressExit : MonoBehaviour, IPointerClickHandler {

	public GameObject[] CloseCandidates;
	// Use this for initialization
	void Start () {
	
	}
	
	public void OnPointerClick(PointerEventData ped){
		if (ped.pointerEnter.name == "MapParent" || ped.pointerEnter.name == "FillRectForPopups" || ped.pointerEnter.name == "Solution_BG" || ped.pointerEnter.name == "CertificatePop" ) {
			for (int i = 0; i < CloseCandidates.Length; i++) {
				if (CloseCandidates [i].activeSelf) {
					CloseCandidates [i].SetActive (false);
				}
			}
		}
	}
}
