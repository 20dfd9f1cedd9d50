/*
 * After a 0.3 s delay, writes the Objective_holder string into the objective text one word per
 * frame, so the layout can report the text rect's width after each word. The text is cleared once
 * all words are done. The next and previous handlers are empty. The static INSTANCE property
 * returns whichever instance last ran Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ObjectivePort : MonoBehaviour {

	public RectTransform contentRect;
	public RectTransform ViewportRect;
	public RectTransform textRect;
	public Button next, prev;
	public Text objectiveText;
	public string Objective_holder;

	//Variables
	public List<string> splitwords;
	public List<string> sections;

	static ObjectivePort Instance;
	public static ObjectivePort INSTANCE{
		get{
			return Instance;
		}
	}

	void Awake(){
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		splitwords = new List<string> ();
		sections = new List<string> ();
		StartCoroutine (computeSections ());
	}

	public void OnNextPress() {

	}

	public void OnPreviousPress() {

	}

	/// <summary>
	/// Entry point - initiates all Functions in proper sequecne
	/// </summary>
	/// <returns>The sections.</returns>
	IEnumerator computeSections(){
		yield return new WaitForSeconds (0.3f);

		splitwords = Objective_holder.Split (' ').ToList ();
		for (int i = 0; i < splitwords.Count; i++) {
			objectiveText.text = objectiveText.text + splitwords[i] + " ";
			// Waiting for the end of the frame lets the text rect's width include the word just
			// added before it is compared.
			yield return new WaitForEndOfFrame ();


			if (textRect.rect.width >= 620f) {



				splitwords.Remove (splitwords [i]);
			}
		}

		objectiveText.text = string.Empty;
	}
}
