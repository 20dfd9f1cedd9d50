/*
 * Shows one chapter button on the chapter screen: it slides in from alternating sides and looks
 * locked or unlocked according to the saved CH_ flag. Clicking a locked chapter opens a pop-up for
 * three seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetChapter : MonoBehaviour, IPointerClickHandler {
	public int ChapterNo;
	public Transform trans;
	public Vector3 initPos;
	public bool isLeft;
	public AnimationCurve ac;
	public GameObject popUp;
	public Text popupText;
	public Sprite spr;
	private Image img;

	private void Awake() {
		trans = transform;
		// Captured before Start shifts the button, so the tween returns it to its layout position.
		initPos = trans.localPosition;
		img = popUp.GetComponent<Image>();
	}


	void Start() {
		var chapterStr = "CH_" + ChapterNo.ToString();
		var siblingIndex = transform.GetSiblingIndex();
		// Even sibling indices start 480 units left, odd ones 480 units right.
		if (siblingIndex % 2 == 0)
			trans.localPosition += new Vector3(-480, 0, 0);
		else
			trans.localPosition += new Vector3(480, 0, 0);
		var isChapterUnlocked = PlayerPrefs.GetInt(chapterStr);
		trans.DOLocalMoveX(initPos.x, 0.5f).SetEase(ac);
		if (isChapterUnlocked == 1) {
			trans.GetChild(1).gameObject.SetActive(false);
			GetComponent<Image>().sprite = LevelImage.Instance.chapterUnlocked;
			GetComponent<Button>().interactable = true;
		}
		else {
			// Chapter 1 with no saved flag keeps the prefab's own look and stays usable.
			if (ChapterNo == 1)
				return;
			GetComponent<Image>().sprite = LevelImage.Instance.chapterLocked;
			trans.GetChild(1).gameObject.SetActive(true);

			GetComponent<Button>().interactable = false;
		}
	}

	public void OnPointerClick(PointerEventData ped) {
		var chapterStr = "CH_" + ChapterNo.ToString();
		var isChapterUnlocked = PlayerPrefs.GetInt(chapterStr);
		// Chapter 6 shows a coming-soon message and chapters 2 to 5 ask for the previous chapter.
		// Any other number except 1 opens the pop-up with its current content.
		if (isChapterUnlocked == 0)
			if (ChapterNo != 1) {
				if (ChapterNo == 6) {
					popupText.text = "New exciting chapters coming soon!!!";
					img.sprite = spr;
					img.color = new Color(1, 1, 1, 1);
				}
				else if (ChapterNo >1 && ChapterNo<6) {
					popupText.text = "Complete the previous chapter to unlock";
					img.sprite = null;
					img.color = new Color(0.325f, 0.325f, 0.325f, 1f);
				}
				
				popUp.SetActive(true);
				Invoke("ClosePopUp", 3f);
			}
	}

	void ClosePopUp() {
		popupText.text = string.Empty;
		popUp.SetActive(false);
	}
}
