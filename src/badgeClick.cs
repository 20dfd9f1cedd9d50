/*
 * Handles clicks on objects whose names contain Badge and carry a chapter number after a dash. A
 * fully transparent badge opens a popup asking the player to finish that chapter and closes it
 * after three seconds. A fully opaque badge fills in the certificate's chapter number and title
 * and shows the certificate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class badgeClick : MonoBehaviour,IPointerClickHandler {

	public Scrollbar vScroll;
	public GameObject popUp;
	public GameObject Certificate;
	public Text PopUptex;
	public Text chapterNumber;
	public Text chapterTitle;

	public void OnPointerClick(PointerEventData ped){
		if (ped.pointerEnter.name.Contains ("Badge")) {
			// Alpha is compared as text, so only an exact 0 or 1 matches; a badge with partial
			// alpha does nothing.
			string alphaVal = ped.pointerEnter.GetComponent<Image> ().color.a.ToString();
			string badgeInfo = ped.pointerEnter.name;
			if (alphaVal == "0") {
				vScroll.value = 0f;
				PopUptex.text = "Complete chapter " + badgeInfo.Split ('-') [1] + " to receive this badge";
				popUp.SetActive (true);
				// Cancelling first restarts the three-second timer when badges are clicked in
				// quick succession.
				CancelInvoke ("ClosePopup");
				Invoke ("ClosePopup", 3f);
			} else if (alphaVal == "1") {
				chapterNumber.text = "chapter " + badgeInfo.Split ('-') [1];
				chapterTitle.text =	getChapterTitle(badgeInfo.Split ('-') [1]);
				Certificate.SetActive (true);
			}
		}
	}

	string getChapterTitle(string s){
		int no = int.Parse (s);
		string title = LevelManager.Instance.mChapterList.mChapterInfoArray[no-1].chapterLine;
		// Keeps the text between the first '(' and the next ')'; for example, 'A (B) C' gives 'B'.
		title = title.Split ('(')[1];
		title = title.Split (')')[0];
		return title;
	}

	void ClosePopup(){
		popUp.SetActive (false);
		PopUptex.text = string.Empty;
	}
}
