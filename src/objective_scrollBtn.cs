/*
 * Splits a long objective string into pages that each fit a horizontally scrolled viewport, and
 * moves between them with next and back buttons. updateText measures the full text, widens the
 * content to a whole number of viewport widths, and derives the scrollbar step per page. It then
 * groups words into pages that each fit one viewport and rebuilds the text with space padding, so
 * each page starts on a viewport boundary. NextPress and BackPress track the page index and start
 * slide, which moves the scrollbar one step and then sets the arrows from the final value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class objective_scrollBtn : MonoBehaviour {

	public Scrollbar objective_scroll;
	public RectTransform contentRect;
	public RectTransform ViewportRect;
	public RectTransform textRect;
	public Button next, prev;
	public Text objText;
	public string objectiveHold;
	public static objective_scrollBtn _instance;

	/// <summary>
	/// True while slide is moving the scrollbar; SetButtons ignores calls during that time.
	/// </summary>
	bool slideX;
	int contentWidth, viewPortWidth;
	/// <summary>
	/// Scrollbar change for one page: the viewport width as a fraction of the scrollable width, set
	/// by GetIncrementValue.
	/// </summary>
	float Increment;
	List<char> myChars;
	int characterCount = 40;
	ContentSizeFitter cf;
	HorizontalLayoutGroup hg;
	/// <summary>
	/// Page texts built by updateText, each a run of words that fits within one viewport width.
	/// </summary>
	List<string> screen = new List<string>();
	/// <summary>
	/// Read in Start, the press handlers and SetArrows; nothing here assigns it, so it keeps its
	/// default 0 and those branches run.
	/// </summary>
	int mode;
	int screen_id;


	void Awake(){
		_instance = this;
		objective_scroll.value = 1f;
		slideX = false;
	}
	// Use this for initialization
	void Start () {
		cf = contentRect.GetComponent<ContentSizeFitter> ();
		hg = contentRect.GetComponent<HorizontalLayoutGroup> ();
		myChars = new List<char> ();
		screen_id = 0;
		if (mode == 0) {
				Debug.LogError("Text ="+objText.text);
				objText.text = string.Empty;
			StartCoroutine (updateText ());
		}
	}

	/// <summary>
	/// Shows page i on its own, then after a frame starts updateText3, which appends and pads every
	/// page after it.
	/// </summary>
	public IEnumerator updateText2(int i){
		Debug.LogError("screen index is "+i);
		objText.text = screen[i];
		yield return new WaitForEndOfFrame ();
		StartCoroutine (updateText3 ());
	}

	public IEnumerator updateText3(){
		string prev = screen[0];
		yield return new WaitForEndOfFrame ();
		for (int i = 0; i < screen.Count; i++) {
			prev = objText.text + " "+ screen[i]; //Set local string as prev value of target text
			objText.text = objText.text + " "+ screen[i];
			while (true) {
				prev = objText.text;
				objText.text = objText.text + " ";
				yield return new WaitForEndOfFrame ();
				Debug.LogError("screen index is "+objText.text +":"+ i);
				// Compares against a single viewport width, so once the text is wider than one
				// viewport, each later page gets only one padding space.
				if (textRect.rect.width >= ViewportRect.rect.width) {
					objText.text = prev;
					yield return new WaitForEndOfFrame ();
					break;
				}
			}
		}
	}

	public IEnumerator updateText() {
		yield return new WaitForSeconds (0.3f);
		objText.text = objectiveHold;
		yield return new WaitForEndOfFrame ();
		contentWidth = Mathf.RoundToInt (contentRect.rect.width);
		viewPortWidth = Mathf.RoundToInt (ViewportRect.rect.width);
		// Rounds the content up to whole viewports, adding one more when it is already exact:
		// content 1500 and viewport 600 give mul 3 and contentWidth 1800.
		int mul = contentWidth / viewPortWidth;
		mul += 1;
		contentWidth = viewPortWidth * mul;
		// The content's x size delta becomes contentWidth - viewPortWidth, which is 1200 in that
		// example, and GetIncrementValue then gives 600 / 1200 = 0.5 per page.
		contentRect.sizeDelta = new Vector2 (contentWidth * 1f - viewPortWidth, contentRect.rect.height);
		GetIncrementValue (contentWidth - viewPortWidth);
		int multiptr;
		multiptr = 1;
		string[] bigT = objectiveHold.Split (' ');
		string prev = string.Empty;
		string prev1 = string.Empty;
		int flag = 0;
		for (int i = 0; i < bigT.Length; i++) {
			// Each candidate line is measured after a frame; prev starts each page empty and gains
			// a leading space with every word.
			objText.text = prev +" "+ bigT[i]; //Set local string as prev value of target text
			yield return new WaitForEndOfFrame ();
			// A word that pushes the line past the viewport closes the page with prev, and i--
			// retries that word on a new page. The empty-prev check lets a single word wider than
			// the viewport form its own page instead of being retried forever.
			if (textRect.rect.width >= ViewportRect.rect.width && prev != string.Empty) {
				screen.Add (prev);
				objText.text = prev;
				prev = string.Empty;
				multiptr++;
				i--;
				flag = 0;
			} else {
				flag =1;
				prev  = prev + " " +bigT[i];
			}
		}

		// flag is 1 when words are still waiting in prev after the loop, so the last page is kept.
		if (flag == 1) {
			screen.Add (prev);
		}
		objText.text = string.Empty;
		yield return new WaitForEndOfFrame ();
		multiptr = 1;
		prev = screen[0];
		for (int i = 0; i < screen.Count; i++) {
			prev = objText.text + " "+ screen[i]; //Set local string as prev value of target text
			objText.text = objText.text + " "+ screen[i];
			// Adds one space per frame until the text reaches the next viewport boundary, then
			// drops the space that crossed it, so page k ends just before k viewport widths.
			while (true) {
				prev = objText.text;
				objText.text = objText.text + " ";
				yield return new WaitForEndOfFrame ();
				if (textRect.rect.width >= multiptr * ViewportRect.rect.width) {
					objText.text = prev;
					multiptr++;
					yield return new WaitForEndOfFrame ();
					break;
				}
			}
		}
	}

	IEnumerator GetSize() {
		yield return new WaitForSeconds (0.3f);
		objText.text = objectiveHold;
		yield return new WaitForEndOfFrame ();
		contentWidth = Mathf.RoundToInt (contentRect.rect.width);
		viewPortWidth = Mathf.RoundToInt (ViewportRect.rect.width);
		yield return new WaitForEndOfFrame ();
		objText.text = string.Empty;

		int mul = contentWidth / viewPortWidth;
		mul += 1;
		contentWidth = viewPortWidth * mul;
		// Turning off the content size fitter stops it from recomputing, from the text, the fixed
		// sizes set next.
		cf.enabled = false;
		contentRect.sizeDelta = new Vector2 (contentWidth*1f - viewPortWidth, contentRect.rect.height);

		textRect.sizeDelta = new Vector2 (contentWidth, textRect.rect.height);

		GetIncrementValue (contentWidth - viewPortWidth);
	}


	/// <summary>
	/// Walks back from ind - 1 to the nearest space in myChars, counting the word's characters in
	/// temp. It then inserts temp + 1 spaces at that space and returns its index. A space must
	/// exist before ind.
	/// </summary>
	int getindex(int ind){
		int pos = ind-1;
		int temp = 0;
		while (myChars[pos] != ' ') {
			print("["+pos+"] ="+ myChars[pos]);
			pos--;
			temp++;
		}

		for (int i = pos; i <= pos+temp; i++) {
			myChars.Insert (i, ' ');
		}
		return pos;
	}

	/// <summary>
	/// Pushes the word containing ind to the right by inserting temp + 1 spaces at the space before
	/// it, then shows the result. Returns early when ind already points at a space.
	/// </summary>
	void shiftWord(int ind) {
		if (myChars [ind] == ' ') {
			return;
		}

		int pos = ind;
		int temp = 0;
		while (myChars[pos] != ' ') {
			pos--;
			temp ++;
			print (myChars [pos]);
		}

		for (int i = pos; i <= pos+temp; i++) {
			myChars.Insert (pos, ' ');
		}

		string newString = new string (myChars.ToArray ());
		objText.text = newString;
	}

	/// <summary>
	/// In updateText, f and max are both the scrollable width; with a viewport of 600 and f of
	/// 1200, InverseLerp gives 0.5. Content no wider than the viewport gives 0, so presses do not
	/// move the scrollbar.
	/// </summary>
	void GetIncrementValue(float f){
		float max = contentWidth-viewPortWidth;
		print (max);
		if (max > 0) {
			Increment = Mathf.InverseLerp(0,f, viewPortWidth);
		} else {
			Increment = 0;
		}
	}

	public void NextPress() {
		// Clamps the page index to 0 .. screen.Count - 1 and sets the arrows for the first, a
		// middle or the last page.
		screen_id = screen_id + 1;
		if (screen_id >= screen.Count) {
			screen_id = screen.Count - 1;
			next.interactable = false;
			prev.interactable = true;
		} else if (screen_id <= 0) {
			screen_id = 0;
			next.interactable = true;
			prev.interactable = false;
		} else {
			next.interactable = true;
			prev.interactable = true;
		}
		// slide runs up to its first yield inside StartCoroutine, so it disables both arrows at
		// once and later sets them again from the final scroll value.
		float begin = objective_scroll.value;
		float end = objective_scroll.value + Increment;
		if (mode == 0) {
			StartCoroutine (slide(begin, end));
		}
	}

	public void BackPress() {
		screen_id = screen_id - 1;
		if (screen_id <= 0) {
			screen_id = 0;
			next.interactable = true;
			prev.interactable = false;
		} else if (screen_id >= screen.Count) {
			screen_id = screen.Count - 1;
			next.interactable = false;
			prev.interactable = true;
		} else {
			next.interactable = true;
			prev.interactable = true;
		}
		float begin = objective_scroll.value;
		float end = objective_scroll.value - Increment;
		if (mode == 0) {
			StartCoroutine (slide(begin, end));
		}
	}
	void SetArrows(bool _next, bool _prev){
		if (mode == 0) {
			next.interactable = _next;
			prev.interactable = _prev;
		}
	}

	IEnumerator slide(float begin, float end) {
		float time = 0.0f;
		begin = Mathf.Clamp (begin, 0f, 1f);
		end = Mathf.Clamp (end, 0f, 1f);
		SetArrows(false, false);
		slideX = true;
		// Lerp clamps time at 1, so the value reaches end after about one second and the loop
		// stops; if the scrollbar already sits at end, the loop is skipped.
		while (!Mathf.Approximately(objective_scroll.value, end)) {
			time += Time.deltaTime;
				objective_scroll.value = Mathf.Lerp(begin,end,time);


			yield return null;
		}
		yield return new WaitForSeconds (0.2f);
		slideX = false;
		SetButtons (objective_scroll.value);
	}

	public void SetButtons(float val) {
		// Returns while a slide is running, so calls made during it leave both arrows disabled; at
		// 0 only next is enabled, and at 1 only prev is enabled.
		if (slideX) return;
		if (Mathf.Approximately (val, 0f)) {
			SetArrows (true, false);
		} else if (Mathf.Approximately (val, 1f)) {
			SetArrows (false, true);
		} else {
			SetArrows (true, true);
		}
	}
}
