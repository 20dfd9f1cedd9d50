/*
 * Runs the hand-and-message tutorial overlay for the first levels of chapters 1 and 4, only while
 * a level is open and has no stored stars. OnEnable picks a level-specific coroutine, and clicks
 * on the overlay advance clickCount through per-level steps that restart animations or hide the
 * overlay. Public entry points reposition the hand, board and message and restart a looping hand
 * animation. All animations are coroutines on this object, so both StopAllCoroutines and
 * SetActive(false) end them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.EventSystems;

public class OnBoarding : MonoBehaviour, IPointerClickHandler {

	/// <summary>
	/// Set in Awake, so the last OnBoarding to wake becomes the shared instance.
	/// </summary>
	public static OnBoarding _instance;
	/// <summary>
	/// Never reset, so each click step depends on the total number of clicks since this component
	/// was created, across every enable.
	/// </summary>
	private int clickCount = 0;

	public RectTransform Parent, Hand, board;
	public GameObject block, runBtn, trash;
	public Text onboarding_message;
	public Text blockText1, blockText2;
	/// <summary>
	/// Each flag is set on its level's final click step; only _4_OB_Done is read here, where it
	/// stops CH4_run from replaying.
	/// </summary>
	public bool _1_OB_Done, _2_OB_Done, _3_OB_Done, _4_OB_Done;

	/// <summary>
	/// Starts false, so the first OnEnable in chapter 4 hides the overlay; on every later enable
	/// the overlay stays shown.
	/// </summary>
	public bool _4flag;

	/// <summary>
	/// The hand's starting world position, saved by StartOB_1 and restored on the first level-1
	/// click.
	/// </summary>
	Vector3 initPos;
	Image myImg;

	private int currChapter;
	private int currLevel;
	private int starCount;

	/// <summary>
	/// Indexed by step with entries 1 to 7 and 9, so the array needs at least ten entries.
	/// </summary>
	public string[] OnBoardingText;


	void Awake(){

		_instance   = this;
		_1_OB_Done  = false;
		_2_OB_Done  = false;
		_3_OB_Done  = false;
		_4_OB_Done  = false;

		_4flag	= false;

	}

	void OnEnable(){

		// Outside a level the overlay hides itself at once, and returning skips the star lookup.
		if (!LevelManager.Instance.isLevel) {
			this.gameObject.SetActive (false);
			return;
		}


		currChapter = LevelManager.Instance.currentChapter;
		currLevel   = LevelManager.Instance.currentLevel;
		// Chapter 1 level 2 gives CH_1LVL_2StarCount; a missing key reads as 0, so a level never
		// scored still shows onboarding.
		string starKey = "CH_" + currChapter + "LVL_" + currLevel +"StarCount";
		starCount = PlayerPrefs.GetInt (starKey);

		// Any earned star means the level was completed before, so no tutorial is shown.
		if (starCount > 0) {

			this.gameObject.SetActive (false);
			return;
		}

		if (currChapter == 1) {

			if (currLevel == 1 || currLevel == 2 || currLevel == 3) {

				print ("Showing  OnBoarding Here");
				if (currLevel == 1) {
					StartCoroutine (StartOB_1 ());
				} else if (currLevel == 2) {

					StartCoroutine (StartOB_2 ());

				} else if (currLevel == 3) {
					StartCoroutine (StartOB_3 ());

				}
			} else {

				this.gameObject.SetActive (false);
			}

		} else if (currChapter == 4) {

			this.gameObject.SetActive (_4flag);
			_4flag = true;

		} else {
			this.gameObject.SetActive (false);
		}
		

	}

		
	/// <summary>
	/// Blinks the hand between its start and 0.5, 0.4 world units up-right, 20 times at 0.4 s per
	/// pose, about 16 s in total.
	/// </summary>
	IEnumerator StartOB_1()
	{
		print ("Stopping Coroutine");
		initPos  = Hand.position;
		Vector3 pos2  = initPos + new Vector3 (0.5f, 0.4f, 0.0f);

		for(int i = 0; i <20; i++)
		{
			Hand.position = initPos;
			yield return new WaitForSeconds(0.4f);
			Hand.position = pos2;
			yield return new WaitForSeconds(0.4f);
		}
	}

	IEnumerator StartOB_2()
	{
		// Plays only before any click has been counted; otherwise the coroutine ends after one
		// frame.
		if (clickCount == 0) {
			block.SetActive(false);
			onboarding_message.text = OnBoardingText [3];
			Vector3 pos1   = new Vector2 (-26, 58.3f);
			board.localPosition = pos1;

			Hand.localPosition = new Vector2 (-273f, 56f);
			Hand.eulerAngles   = new Vector3(0,0 ,0);
			Hand.localScale    = new Vector3(-1,1,1);
			Vector3 initPos			= Hand.position;
			// This offset is in world units, unlike runPress, which moves the hand in local units.
			Vector3 pos2 			= Hand.position + new Vector3 (-0.1f, 0.0f, 0.0f);

			for(int i = 0; i <20; i++)
			{
				Hand.position = initPos;
				yield return new WaitForSeconds(0.4f);
				Hand.position = pos2;
				yield return new WaitForSeconds(0.4f);
			}


		}

		yield return null;
	}

	/// <summary>
	/// Sets up the level-3 drag hint and hands the motion to runPress; this coroutine itself ends
	/// after one frame.
	/// </summary>
	IEnumerator StartOB_3()
	{
		onboarding_message.text = OnBoardingText [6]; //  Drag and Drop any Block here.

		float x_pos 	= -117f;
		float y_pos 	= -138f;
		Vector3 pos1   = new Vector2 (x_pos, y_pos);
		board.localPosition = pos1;

		RectTransform rT = block.GetComponent<RectTransform> ();
		rT.localPosition = new Vector2 (38.3f, 67f);
		Hand.localPosition = new Vector3 (-30f, 18);
		Hand.eulerAngles    = new Vector3(0,0 ,0);

		Vector3 pos1H = Hand.localPosition;
		// The hand toggles between its placed spot and 10 local units to the left.
		Vector3 pos2 = Hand.localPosition - new Vector3 (10f, 0, 0f);

		StartCoroutine(runPress(pos1H, pos2));

		yield return null;

	}

	public void OnPointerClick(PointerEventData ped){
		if (LevelManager.Instance.isLevel && starCount <= 0) {

			// clickCount advances on every click that passes the guard, whatever the chapter and
			// level.
			clickCount++;

			int choice = clickCount;

			// Level 1: click 1 stops the blink, resets the hand and starts the sliding hint with
			// message 1; clicks 2 and 3 hide the overlay, and only click 3 marks the level done.
			if (currChapter == 1 && currLevel == 1) {
				switch (choice) {
				case 1:
					StopAllCoroutines ();
					Hand.position = initPos;

					// Show MessageBox with new message

					Vector3 pos1L11    = Parent.localPosition;
					Vector3 pos2L11 	= new Vector3 (-119f, 100.2f, 0f);

					StartCoroutine (secondOnBoarding (pos1L11, pos2L11, 1));

					break;
				case 2:

					this.gameObject.SetActive (false);
					break;
				case 3:

					this.gameObject.SetActive (false);

					_1_OB_Done = true;

					break;
				default:
					break;
				}
			}

			// Level 2: every click stops animations and hides the overlay, and from click 3 on the
			// level is marked done.
			if (currChapter == 1 && currLevel == 2) {
				switch (choice) {
				case 1:  // No onBoarding for this state

					StopAllCoroutines ();
					this.gameObject.SetActive(false);
					break;

				case 2: // No onBoarding for this state

					StopAllCoroutines ();
					this.gameObject.SetActive(false);
					break;

				default:

					StopAllCoroutines ();
					this.gameObject.SetActive (false);

					_2_OB_Done = true;

					break;
				}
			} 

			// Level 3: click 1 switches to the trash drag hint, click 2 also hides the trash,
			// click 3 marks the level done; later clicks match no case and do nothing.
			if (currChapter == 1 && currLevel == 3) {
				switch (choice) {
				case 1:  // Show Drag and drop Points

					StopAllCoroutines ();
					ch3Onboard();
					break;

				case 2:

					StopAllCoroutines ();
					trash.SetActive (false);
					this.gameObject.SetActive (false);
					break;

				case 3:

					StopAllCoroutines ();

					this.gameObject.SetActive (false);

					_3_OB_Done = true;

					break;
				}
			}

			// Chapter 4 level 1 finishes on its first click.
			if (currChapter == 4 && currLevel == 1) {

				StopAllCoroutines ();
				this.gameObject.SetActive(false);
				_4_OB_Done = true;

			}


		}

			
	}

	void ch3Onboard()
	{
		if (LevelManager.Instance.isLevel && starCount <= 0) {

			Vector3 initP		= new Vector3 (32.9f, -7.44f, 0.0f);
			Hand.localPosition  = initP;
			// Tilts the hand 36 degrees about z for the drag toward the trash.
			Quaternion rot 		= Quaternion.Euler (new Vector3 (0f, 0f, 36f));
			Hand.rotation       = rot;

			Vector3 pos1K        = Vector3.zero;
			Vector3 pos2K 		= new Vector3 (274.78f, -238.6f, 0f);
			// Slides Parent from the origin toward the trash corner with message 7, which also
			// makes secondOnBoarding show and move the trash lid.
			StartCoroutine (secondOnBoarding (pos1K, pos2K, 7));

		}
	}

	/// <summary>
	/// Repeats a slide of Parent toward pos2s 51 times (animCount 0 to 50); each slide ends when
	/// Parent's distance from the origin approximately equals that of pos2s, and Parent then jumps
	/// back to pos1s.
	/// </summary>
	IEnumerator secondOnBoarding (Vector3 pos1s, Vector3 pos2s, int ob) {
		
		int animCount = 0;
		onboarding_message.text = OnBoardingText [ob];
		while (animCount <= 50) {  // control how many times the arrow should be point to the end

			bool animDone = false;
			while (animDone == false) {
				// Only distances from the origin are compared, not directions, so any point with
				// the same magnitude as pos2s ends the slide.
				if(Mathf.Approximately(Parent.localPosition.magnitude, pos2s.magnitude))
				{
					animDone = true;
				}
				else
				{
					if(ob == 7){
						trash.SetActive(true);
						float diff = Parent.localPosition.magnitude - pos2s.magnitude;
						// With pos2s at (274.78, -238.6), magnitude about 363.9, Parent at
						// magnitude 362 gives -diff 1.9 and the lid opens to -30 degrees; at
						// magnitude 300, -diff is 63.9 and the lid stays flat.
						bool leftOpen = (-diff <= 2.5f) ? true : false;
						trash.transform.GetChild(0).rotation = (leftOpen) ? Quaternion.Euler(0, 0, -30) : Quaternion.Euler(0,0,0);
					}
					// At 60 fps t is about 0.067, so each frame closes roughly a fifteenth of the
					// remaining gap and the slide slows as it nears the target.
					Parent.localPosition = Vector3.Slerp (Parent.localPosition, pos2s, Time.deltaTime * 4f);
					yield return null;
				}
			}

			animCount++;
			// Snapping back to pos1s makes each repeat start from the same point.
			Parent.localPosition = pos1s;
		
		}
	}

	/// <summary>
	/// Shows the press-play hint: it resets Parent, hides the dragged block, shows the run button
	/// and blinks the hand between hl and 20 local units left of it.
	/// </summary>
	public void Ch1Run()
	{
		if (!LevelManager.Instance.isLevel || starCount > 0) {
			return;
		}
		Vector3 initP = Vector3.zero;
		Parent.localPosition 			    = initP;

		Vector3 hl 						    = new Vector3 (-274.4f, 190.7f, 0);

		Hand.localScale    				    = new Vector3(-1,1,1);
		Hand.eulerAngles                    = new Vector3(0,0 ,0);

		block.SetActive (false);
		runBtn.SetActive (true);
		// If the object was inactive, this runs OnEnable again, which for levels 1 to 3 of chapter
		// 1 also starts that level's coroutine.
		this.gameObject.SetActive (true);

		Vector3 pos1   = new Vector2 (-96.17f, 77.6f);
		board.localPosition = pos1;
		onboarding_message.text = OnBoardingText[2]; // Press Play to Run the Program.

		Vector3 pos2 		= hl - new Vector3 (20f, 0, 0f);

		StartCoroutine(runPress(hl, pos2));
	}


	public void Ch1Lvl2Run()
	{
		if (!LevelManager.Instance.isLevel || starCount > 0) {
			return;
		}

		// Stops the earlier hint so that only dragTurn moves the hand.
		StopAllCoroutines ();

		blockText1.text = "Turn";
		blockText2.text = "Right";


		Vector3 blocktobeDragged  = new Vector2 (-329.2f, 206.8f);
		RectTransform rT = block.GetComponent<RectTransform> ();
		rT.localPosition = blocktobeDragged;
		block.SetActive (true);

		Vector3 pos1   = new Vector2 (74.6f, -51.12f);
		board.localPosition = pos1;

		onboarding_message.text = OnBoardingText[4]; //  Drag the Right Turn Command into the Empty Area

		Vector3 pos1x 			   	 	    = new Vector2 (-68f, 95f);
		Hand.localPosition 					= pos1x;
		Hand.eulerAngles    = new Vector3(0,0 , -34.85f);
		block.SetActive (true);

		print ("Running CH1 Level2 Onboarding after drive clicked.....");
		this.gameObject.SetActive (true);

		// The hand is placed in local units but captured in world units, so dragTurn's 0.2, -0.2
		// offset is a world offset.
		Vector3 pos1xy = Hand.position;
		Vector3 pos2xy = Hand.position + new Vector3 (0.2f, -0.2f, 0f);

		StartCoroutine(dragTurn(pos1xy, pos2xy));

	}


	/// <summary>
	/// Same setup as Ch1Run, but the hand is placed at hl first and message 5 is shown.
	/// </summary>
	public void CH1_Lvl2_2()
	{
		if (!LevelManager.Instance.isLevel || starCount > 0) {
			return;
		}

		Vector3 initP = Vector3.zero;
		Parent.localPosition 			    = initP;

		Vector3 hl 						    = new Vector3 (-274.4f, 190.7f, 0);
		Hand.localPosition 					= hl;
		Hand.localScale    				    = new Vector3(-1,1,1);
		Hand.eulerAngles    = new Vector3(0,0 ,0);

		block.SetActive (false);
		runBtn.SetActive (true);
		this.gameObject.SetActive (true);

		Vector3 pos1   = new Vector2 (-96.17f, 77.6f);
		board.localPosition = pos1;

		onboarding_message.text = OnBoardingText [5];

		Vector3 posxy 		= hl - new Vector3 (20f, 0, 0f);

		StartCoroutine(runPress(hl, posxy));

	}

	public void CH4_run()
	{
		// Once chapter 4's onboarding is done, later calls leave the overlay hidden.
		if (!LevelManager.Instance.isLevel || starCount > 0 || _4_OB_Done == true) {
			return;
		}
		print ("OnBoarding Start.....");
		block.SetActive (false);
		this.gameObject.SetActive (true);

		Hand.localScale    				    = new Vector3(-1,1,1);
		Hand.rotation       = Quaternion.Euler(new Vector3(0,0 ,-35));

		Vector3 pos1 			   	 	    = new Vector3 (-108f, 118f, 0);
		Vector3 pos2 		= pos1 + new Vector3 (20f, -20f, 0f);

		Vector3 pos1xy   = new Vector2 (141.3f, -12.21f);
		board.localPosition = pos1xy;
		onboarding_message.text = OnBoardingText [9]; // Drag and Drop Play Sticker after clicking on Drive Button.

		StartCoroutine(runPress(pos1, pos2));


	}

	/// <summary>
	/// Alternates the hand between two local positions 20 times at 0.4 s per pose and leaves it at
	/// p2.
	/// </summary>
	IEnumerator runPress(Vector3 p1, Vector3 p2)
	{
		for(int i = 0; i <20; i++)
		{
			Hand.localPosition = p1;
			yield return new WaitForSeconds(0.4f);
			Hand.localPosition = p2;
			yield return new WaitForSeconds(0.4f);
		}


	}

	IEnumerator dragTurn(Vector3 p1, Vector3 p2)
	{
		// Runs 21 cycles (i from 0 to 20 inclusive), one more than runPress, and uses world
		// positions.
		for(int i = 0; i <=20; i++)
		{
			Hand.position = p1;
			yield return new WaitForSeconds(0.4f);
			Hand.position = p2;
			yield return new WaitForSeconds(0.4f);
		}


	}

}
