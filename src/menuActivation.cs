/*
 * Enables or disables the drawer buttons under this object according to the level's toolbox. Start
 * collects the child buttons. QueryBlock then parses the toolbox XML, records the type of every
 * block along each top-level chain, and calls setMenuR one frame later. Button 1 needs a
 * light_pattern_color block and button 0 needs a move or turn block. Both buttons are greyed out
 * once the used block count reaches the level maximum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class menuActivation : MonoBehaviour {

	public List<string> LevelBlockList;
	private Button[] PanelButtons;
	private string  tag = "Should Enable ";

	void Start () {
		// Button order follows child order, and setMenuR indexes the first two buttons, so at
		// least two children are needed.
		PanelButtons = new Button[transform.childCount] ;
		LevelBlockList = new List<string> (); 
		for (int i = 0; i < transform.childCount; i++) {
			PanelButtons [i] = transform.GetChild (i).GetComponent<Button> ();
		}
		StartCoroutine (QueryBlock ());
	}

	IEnumerator QueryBlock(){
		string xmlToolBox = LevelManager.Instance.getToolBoxBlock ();
		List<Block> info = blockly.BlocklyXmlHelper.Instance.loadBlocksFromXml (xmlToolBox);
		for (int i = 0; i < info.Count; i++) {
			traverse (info [i]);
		}

		yield return new WaitForEndOfFrame( );	
		setMenuR ();
	}

	void traverse(Block b){
		// Follows only the next-block links starting from b, adding each block's type.
		while (b != null) {
			LevelBlockList.Add (b.getType ());
			b = b.getNextBlock ();
		}
	}

	public void setMenuR(){
		int maxB = LevelManager.Instance.getMaxBlocks ();
		int totalUsed = PanelManager.Instance.getPanelBlockCount();
		totalUsed--; //Remove start_block instance from calculations
		// Becomes true once the used blocks, minus the start block, reach the maximum; for
		// example, a maximum of 5 with 6 blocks in the panel gives 5 <= 5.
		bool edgeCase = (maxB <= totalUsed)?true:false;

		//If pattern is not there at all
		if (!isLightDrawer () || edgeCase) {
			PanelButtons [1].interactable = false;
			// Alpha 0.392 dims the label of a disabled button; the enabling branch restores alpha
			// 1.
			PanelButtons [1].GetComponentInChildren<Text> ().color = new Color (0.196f, 0.196f, 0.196f, 0.392f);
		} else if (!edgeCase) {
			PanelButtons [1].interactable = true;
			PanelButtons [1].GetComponentInChildren<Text> ().color = new Color (0.196f, 0.196f, 0.196f, 1f);
		}

		//For Drive

		if (!isDriveDrawer() || edgeCase) {
			PanelButtons [0].interactable = false;
			PanelButtons [0].GetComponentInChildren<Text> ().color = new Color (0.196f, 0.196f, 0.196f, 0.392f);
		} else if(!edgeCase) {
			PanelButtons [0].interactable = true;
			PanelButtons [0].GetComponentInChildren<Text> ().color = new Color (0.196f, 0.196f, 0.196f, 1f);
		}
	}

	bool isLightDrawer(){
		return LevelBlockList.Contains("light_pattern_color")?true:false;
	}

	bool isDriveDrawer(){
		return LevelBlockList.Contains("move") || LevelBlockList.Contains("turn")?true:false;
	}
}
