/*
 * Rebuilds the toolbox panel each time it is enabled. It first destroys the block objects spawned
 * last time, then parses the level's toolbox XML into chains of Block objects. For every block in
 * every chain it instantiates each panel prefab whose name equals the block's type. A coroutine
 * then configures each copy at end of frame: it detaches the copy's connections, shows option
 * labels, colours and visibility from the block's field values, parents it under the panel and
 * sizes the dummy spacer. spawnData owns the spawned copies until the next enable or disablePanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using blockly;
using SimpleJSON;
using System.Linq;

public class GameToolBox : MonoBehaviour {

	public string[] allowed_type;
	/// <summary>
	/// Prefabs are matched by GameObject name against the block type, so every prefab with a
	/// matching name is instantiated for that block.
	/// </summary>
	public GameObject[] allPanelBlocks;
	/// <summary>
	/// Spawned copies are held here so OnEnable can destroy them before the next rebuild.
	/// </summary>
	public List<GameObject> spawnData;
	public List<Block> toolBoxData;
	public RectTransform dummy;
	public TextAsset s;
	public RectTransform trans;
	/// <summary>
	/// Hides the panel at load, so the toolbox is built in OnEnable only once the panel is
	/// activated.
	/// </summary>
	void Awake(){
		gameObject.SetActive (false);
	}
	void Start () {
		trans =GetComponent<RectTransform> ();
	}
	/// <summary>
	/// OnEnable runs before Start, so the RectTransform is fetched again here because trans can
	/// still be unset on the first enable.
	/// </summary>
	void OnEnable (){
		destroyall ();
		string data = LevelManager.Instance.getToolBoxBlock ();

		trans =GetComponent<RectTransform> ();
		toolBoxData=new List<Block>();
		LoadToolBox(data); 
	}

	void destroyall(){
		// The list is cleared after the loop because each entry must be passed to Destroy first.
		if (spawnData.Count > 0) {
			for (int count = 0; count < spawnData.Count; count++) {
				Destroy (spawnData [count]);
			}
			spawnData.Clear ();
			spawnData.TrimExcess ();
		}
	}
	public void LoadToolBox(string x){
	
		toolBoxData=BlocklyXmlHelper.Instance.loadBlocksFromXml (x);
		print("GameToolBox=="+toolBoxData.Count);
		for (int i = 0; i < toolBoxData.Count; i++) {
			Block b  = toolBoxData [i];
			// Toolbox entries are marked as not root blocks, unlike blocks placed on the
			// programming panel.
			b.rootBlock = false;
			traverseUnit (b);
		}
	}

	/// <summary>
	/// Follows the next links, so a stacked chain in the XML becomes separate toolbox entries, one
	/// per block.
	/// </summary>
	void traverseUnit (Block b ) {
		while (b != null) {
			AddToToolBox (b);
			b = b.getNextBlock ();
		}
	}

	/// <summary>
	/// A block type with no matching prefab adds nothing to the panel.
	/// </summary>
	void AddToToolBox (Block tu){
		
			for (int i = 0; i < (allPanelBlocks.Length ); i++) {
				if (tu.getType () == allPanelBlocks[i].name) {
					GameObject go = Instantiate (allPanelBlocks[i]);
					StartCoroutine (setToolBox (tu, go));
					spawnData.Add (go);


				}
			}
	}
	/// <summary>
	/// The copy starts movable and deletable, but setBlockAttrib later overwrites both flags with
	/// the block's own settings.
	/// </summary>
	IEnumerator setToolBox(Block tu,GameObject go){
		yield return new WaitForEndOfFrame();
		BlockData bdata = go.GetComponent <BlockData> ();
		bdata.isMovable = true;
		bdata.isDeletable = true;
		// Breaking both links makes each toolbox entry stand alone even though the XML chained the
		// blocks.
		tu.mNextConnection.disconnect ();
		tu.mPreviousConnection.disconnect ();
		setBlockAttrib (tu, go);
		go.transform.SetParent (trans);
		go.transform.localScale = new Vector3 (1f, 1f, 1f);
		go.transform.localPosition *= 0.015f;
		// The second wait lets the layout update before trans.rect.width is read to size the
		// spacer.
		yield return new WaitForEndOfFrame();
		dummy.sizeDelta = new Vector2 (trans.rect.width, 600);
		dummy.gameObject.SetActive (true);
	}
	void setBlockAttrib (Block u,GameObject go){
		BlockData bdata = go.GetComponent <BlockData> ();
		// Every prefab definition must have at least two args with an options array. A block with
		// fewer input groups, or no field in one (a repeat's count), matches no option there. Each
		// option is a pair whose element 0 is the shown label and element 1 is the stored value.
		JSONArray options1 = bdata.mBlockDefinition.args [0]["options"].AsArray;
		JSONArray options2 = bdata.mBlockDefinition.args [1]["options"].AsArray;
		// Example: if the field value "left" matches option 1, indexVal1 is 1 and the label shown
		// is options1[1][0].
		int indexVal1 = getJarrayIndex (options1, u.inputGroup.ElementAtOrDefault (0)?.field?.value);
		int indexVal2 = getJarrayIndex (options2, u.inputGroup.ElementAtOrDefault (1)?.field?.value);
		if (u.getType () == "light") {
			string  colorName = u.inputGroup [0].field.value;
			Color col = new Color (1f, 1f, 1f, 1f);
			// A colour name not listed here leaves the swatch white.
			switch (colorName) {
			case "white":
				col = Color.white;
				break;
			case "blue":
				col = new Color (59f / 255f, 142f / 255f, 1f, 1f);
				break;
			case "orange":
				col = new Color (1f, 155f / 255f, 58f / 255f, 1f);
				break;
			case "pink":
				col = new Color (1f, 0.27f, 0.623f, 1f);
				break;
			case "yellow":
				col = new Color (1f, 245f / 255f, 0f, 1f);
				break;
			case "red":
				col = new Color (1f, 53f / 255f, 53f / 255f, 1f);
				break;
			case "green":
				col = new Color (150f / 255f, 1f, 0f, 1f);
				break;
			case "purple":
				col = new Color (0.698f, 0.211f, 1f, 1f);
				break;
			case "darkblue":
				col = Color.blue;
				break;
			}

			go.transform.Find ("color").GetComponent<UnityEngine.UI.Image> ().color = col;
		} else if (u.getType () == "move") {
			GameObject dir = go.transform.Find ("MoveType").gameObject;
			GameObject stp = go.transform.Find ("MoveSteps").gameObject;
			dir.SetActive (u.inputGroup [0].field.isVisibe);
			stp.SetActive (u.inputGroup [1].field.isVisibe);
			dir.transform.Find ("Arrow").gameObject.SetActive (u.inputGroup [0].field.isEditable);
			stp.transform.Find ("Arrow").gameObject.SetActive (u.inputGroup [1].field.isEditable);
			dir.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = options1 [indexVal1] [0];
			stp.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = options2 [indexVal2] [0];


		} else if (u.getType () == "turn")
		{
			GameObject dir = go.transform.Find ("MoveType").gameObject;
			GameObject stp = go.transform.Find ("MoveSteps").gameObject;
			dir.SetActive (u.inputGroup [0].field.isVisibe);
			stp.SetActive (u.inputGroup [1].field.isVisibe);
			dir.transform.Find ("Arrow").gameObject.SetActive (u.inputGroup [0].field.isEditable);
			stp.transform.Find ("Arrow").gameObject.SetActive (u.inputGroup [1].field.isEditable);
			dir.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = options1 [indexVal1] [0];
			stp.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = options2 [indexVal2] [0];
			// A 360 turn is shown as a "Rotate" block with its step selector hidden. A direction
			// of right becomes "Clockwise" and left becomes "Anti-Clockwise". Any other direction
			// keeps its option label.
			if (u.inputGroup [1].field.value == "360") {
				string dirT = u.inputGroup [0].field.value;
				stp.SetActive (false);
				// The title is read from the first child, which must be the block's Text label.
				go.transform.GetChild (0).GetComponent<UnityEngine.UI.Text> ().text = "Rotate";
				if (dirT == "right") {
					dir.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = "Clockwise";

				} else if (dirT == "left") {
					dir.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = "Anti-Clockwise";
				}
			}
		}else if (u.getType () == "light_pattern_color")
		{
			string  colorName = u.inputGroup [0].field.value;
			Color col = new Color (1f, 1f, 1f, 1f);
			switch (colorName) {
			case "white":
				col = Color.white;
				break;
			case "blue":
				col = new Color (59f / 255f, 142f / 255f, 1f, 1f);
				break;
			case "orange":
				col = new Color (1f, 155f / 255f, 58f / 255f, 1f);
				break;
			case "pink":
				col = new Color (1f, 0.27f, 0.623f, 1f);
				break;
			case "yellow":
				col = new Color (1f, 245f / 255f, 0f, 1f);
				break;
			case "red":
				col = new Color (1f, 53f / 255f, 53f / 255f, 1f);
				break;
			case "green":
				col = new Color (150f / 255f, 1f, 0f, 1f);
				break;
			case "purple":
				col = new Color (0.698f, 0.211f, 1f, 1f);
				break;
			case "darkblue":
				col = Color.blue;
				break;
			}
			go.transform.Find ("color").gameObject.SetActive (u.inputGroup [0].field.isVisibe);
			go.transform.Find ("Pattern").gameObject.SetActive (u.inputGroup [1].field.isVisibe);
			go.transform.Find ("color/Arrow").gameObject.SetActive (u.inputGroup [0].field.isEditable);
			go.transform.Find ("Pattern/Arrow").gameObject.SetActive (u.inputGroup [1].field.isEditable);
			go.transform.Find ("color").GetComponent<UnityEngine.UI.Image> ().color = col;
			go.transform.Find ("Pattern/patternText").GetComponent<UnityEngine.UI.Text> ().text = options2 [indexVal2] [0];

		}
		// Each copy gets a fresh 7-character id drawn from lowercase letters and digits.
		u.mId = RandomString (7);
		bdata.mBlock = u;
		bdata.isMovable = u.isMovable ();
		bdata.isEditable = u.isEditable ();
		bdata.isDeletable = u.isDeletable ();
	}

	static System.Random random = new System.Random();
	string RandomString(int Size)
	{
		string input = "abcdefghijklmnopqrstuvwxyz0123456789";
		var chars = Enumerable.Range(0, Size)
			.Select(x => input[random.Next(0, input.Length)]);
		return new string(chars.ToArray());
	}
	public string ToTitleCase(string str)
	{
		return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());
	}
	/// <summary>
	/// Removing g from spawnData means the next rebuild will not destroy the block that was taken
	/// from the panel.
	/// </summary>
	public void disablePanel(GameObject g){

		spawnData.Remove (g);
		dummy.sizeDelta = new Vector2 (0, 600);
		dummy.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Returns the index of the last option whose value equals val, or -1 when none matches.
	/// </summary>
	int getJarrayIndex(JSONArray jArry,string val){
		int indexer=-1;
		for (int i = 0; i < jArry.Count; i++) {
			if (jArry [i] [1] == val) {
				indexer = i;
			}
		}
		return indexer;
	}
}
