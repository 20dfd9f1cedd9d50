/*
 * Fills a dropdown from the options of a block definition's first argument and writes the picked
 * option back to the block. setForExpression must run first: it shows the panel, stores the block
 * and caches the options array that the other methods read. Each option is a pair of label and
 * stored value.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class setExpression : MonoBehaviour {

	public static setExpression _instance;

	public Dropdown expdropdown;
	public Text expValue;
	public BlockData expBlock;

	public int choice;


	JSONArray jArray;


	void Awake() {
		_instance = this;
	}

	void OnEnable()
	{

	}

	public void selectedOption(int selection)
	{
		expValue = expBlock.trans.Find ("Image/ExpValue").GetComponent<Text> ();
		expValue.text = expdropdown.options[selection].text; 
		string blockType = expBlock.mBlock.getType ();

		if (blockType == "play_stickers") {
			
			expBlock.mBlock.inputGroup [0].field.name = "STICKERVALUE";

		}

		if (blockType == "plays_emoticons") {

			expBlock.mBlock.inputGroup [0].field.name = "EMOTICONVALUE";
		}

		// The first option whose label matches the shown text supplies the value; with no match,
		// the field keeps its previous value.
		for (int i = 0; i < jArray.Count ; i++) {

			if (expValue.text == jArray [i] [0]) {
				expBlock.mBlock.inputGroup [0].field.value = jArray [i] [1];
				break;

			}
		}
			

		Invoke ("DisableThis", 0.5f);
	}

	void DisableThis()
	{
		this.gameObject.SetActive (false);
	}

	public void setForExpression(BlockData b) {
		this.gameObject.SetActive (true);
		expBlock = b;
		jArray = expBlock.mBlockDefinition.args [0] ["options"].AsArray;
		setDropdownOptions (jArray);
	}

	void setDropdownOptions(JSONArray data)
	{
		List<string> tmpList = new List<string> ();
		for(int i = 0 ; i < data.Count ; i++)
		{
			tmpList.Add (jArray [i] [0]);
		}

		expdropdown.options.Clear ();
		expdropdown.options.TrimExcess ();
		expdropdown.AddOptions (tmpList);
	}

}
