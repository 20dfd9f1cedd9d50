/*
 * Locks or unlocks each child of the activity parent from saved progress. Child i is unlocked when
 * the PlayerPrefs key CH_<i+1>LVL_10 holds 1; for example, the second child checks CH_2LVL_10.
 * Clicking a locked activity shows a popup naming the chapter to finish, and the popup hides after
 * three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class activityUnlock : MonoBehaviour,IPointerClickHandler {

	public Sprite activity_lock;
	public Sprite activity_unlocked;
	public RectTransform activityParent;
	public GameObject popUp;
	public Text popText;

	// Use this for initialization
	void Start () {
		setActivities ();
	}

	void setActivities(){
		for (int i = 0; i < activityParent.childCount; i++) {
			string s = "CH_" + (i+1).ToString()+ "LVL_10";
			// A missing key reads as 0, so an activity stays locked until its key is saved as 1.
			int done = PlayerPrefs.GetInt(s);
			print (s + "   In Unlocked:  " + done) ;
			if (done==1) {
				activityParent.GetChild (i).GetComponent<Image> ().sprite = activity_unlocked;
				activityParent.GetChild (i).GetComponent<Button> ().enabled = true;
			} else {
				activityParent.GetChild (i).GetComponent<Image> ().sprite = activity_lock;
				activityParent.GetChild (i).GetComponent<Button> ().enabled = false;
			}
		}
	}

	public void OnPointerClick(PointerEventData ped){
		if (ped.pointerEnter.name.Contains ("Activity")) {
			// The sibling index must follow the same child order as setActivities, so the click
			// checks the same key that set the lock.
			int index = ped.pointerEnter.transform.GetSiblingIndex ();
			string s = "CH_" + (index+1)+ "LVL_10";
			int done = PlayerPrefs.GetInt(s);
			// Only a stored 0 shows the popup; other values leave the click to the child's own
			// Button.
			if (done == 0) {
				popText.text = "Complete chapter " + (index + 1) + " to open this activity.";
				popUp.SetActive (true);
				Invoke ("DisablePopUp", 3f);
			}
		}
	}

	void DisablePopUp(){
		popText.text = string.Empty;
		popUp.SetActive (false);
	}
}
