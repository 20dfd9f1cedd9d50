/*
 * Sets a loop block's repeat count from a dropdown. setLoop must store the block first.
 * selectedOption then writes the count into the block's times label and into its first input's
 * shadow field, and half a second later hides this panel and the menu's fill rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class loopVariableSet : MonoBehaviour {

	private static loopVariableSet _instance;
	public Dropdown LoopVal;
	public Text times;
	public BlockData loopblock;

	private int loopCounter;

	public static loopVariableSet Instance{
		get{
			return _instance;
		}
	}

	void Awake(){
		_instance = this;
	}

	public void setLoop(BlockData bdata){
		loopblock = bdata;
	}

	public void selectedOption(int count){
		print ("Selected Options is " + count);
		// Dropdown options are 0-based, so option 0 gives a count of 1.
		loopCounter = count+1;
		print ("Block izzzz " + loopblock.name);
		times = loopblock.trans.Find("TIMES/times_value").GetComponent<Text>();
		times.text = loopCounter.ToString ();
		int count2 = loopblock.mBlock.inputGroup.Count;

		print ("BLOCKKKSDKJD ====="+loopblock.mBlock.inputGroup[0].blockInputs.shadow.fields[0].value);
		loopblock.mBlock.inputGroup [0].blockInputs.shadow.fields [0].value = times.text;


		Invoke ("disablee", 0.5f);
	}

	void disablee(){
		this.gameObject.SetActive (false);
		MenuManager.Instance.fillrect.SetActive (false);
	}
}
