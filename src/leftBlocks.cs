/*
 * Shows blocks used against blocks allowed; setText subtracts one for the start block, so 6 total
 * blocks with 10 allowed shows 5/10.
 */
using UnityEngine;
using UnityEngine.UI;

public class leftBlocks : MonoBehaviour {

	Text leftBlockDisp;
	void Awake () {
		leftBlockDisp = GetComponent<Text>();
	}
	
	public void setText (int totalBlocks, int allowedBlocks) {
		totalBlocks--; //Remove start_block instance from calculations
		leftBlockDisp.text = "Blocks Used : "+ totalBlocks + "/" + allowedBlocks;
	}
}
