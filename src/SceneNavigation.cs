/*
 * Drives scene changes and the block-coding workspace through a single instance exposed as
 * Instance. Button handlers and the Escape key load scenes by name. Many first store the chosen
 * chapter or level in LevelManager and delay the load with Invoke so a shake or shield animation
 * can play. Loading a workspace turns XML into chains of Block models, instantiates the prefab
 * named after each block type, fills it from the model, and links it after rootP, which acts as
 * the tail of the chain being built. CleanWorkSpace resets rootP to startBlock, the head captured
 * in Start, and destroys every block after the first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using blockly;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SceneNavigation : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so whichever instance awakens last is the one returned by Instance.
	/// </summary>
	private static SceneNavigation _instance;
	public GameObject[] BlockPrefabs;
	public Transform blockPanel;
	public Transform dummy;
	public List<Block> WrkSpc;
	public GameObject map;
	public GameObject onboard;
	public GameObject solutionMsg;
	public GameObject exitp;
	public BlockData rootP;
	/// <summary>
	/// Head of the block chain, copied from rootP in Start before any loading moves rootP, so
	/// CleanWorkSpace can restart building from it.
	/// </summary>
	public BlockData startBlock;
	public int thisLevel;
	public int thisChapter;
	private static Dictionary<string, int> dm;
	private static Dictionary<string, int> dn;

	public static SceneNavigation Instance {
		get { return _instance; }
	}

	private void Awake() {
		_instance = this;
	}

	private void Start() {
		
		WrkSpc = new List<Block>();
		startBlock=rootP;
		
	}

	/// <summary>
	/// Instantiates every prefab whose name equals the block's type and queues its setup; a type
	/// with no matching prefab adds nothing.
	/// </summary>
	private void AddBlockToWorkSpace(Block wp) {
		for (var j = 0; j < BlockPrefabs.Length; j++) {
			if (wp.getType() == BlockPrefabs[j].name) {
				var targetBlock = Instantiate(BlockPrefabs[j]);
				StartCoroutine(setWorkspace(wp, targetBlock));
			}
		}
	}

	/// <summary>
	/// Configures a new block at the end of the frame and links it into the chain. Each non-root
	/// block is attached after whatever rootP holds when this coroutine resumes, then becomes the
	/// new rootP, so a chain is built in the order its coroutines run.
	/// </summary>
	private IEnumerator setWorkspace(Block u, GameObject go) {
		yield return new WaitForEndOfFrame();
		var bdata = go.GetComponent<BlockData>();
		bdata.isMovable = u.mMovable;
		bdata.isDeletable = u.mDeletable;
		bdata.isEditable = u.mEditable;
		setBlockAttrib(u, go);
		var p = u.getPosition();
		go.transform.SetParent(blockPanel);
		var pos = new Vector3(p.x, p.y, 0);
		go.transform.localScale = new Vector3(1, 1, 1);
		go.GetComponent<RectTransform>().localPosition = pos;
		// A chain's first block starts a new chain: it becomes rootP with no previous block or
		// connection.
		if (u.rootBlock) {
			rootP = bdata;
			print(("Root Removing Previous" + u.getType()));
			if (rootP.mBlock.getPreviousConnection() != null) {
				rootP.mBlock.mPreviousConnection.disconnect();
			}

			rootP.prev = null;
		}
		else {
			rootP.next = bdata;
			rootP.mBlock.connectOrThrow(rootP.mBlock.mNextConnection, u);
			bdata.prev = rootP;
			rootP = bdata;
			rootP.mBlock = u;
		}
	}

	private void Update() {
		// Escape goes back one screen: the home screen toggles the exit pop-up, the level screen
		// returns home, the play scene ignores it, and any other scene returns to the level
		// screen.
		if (Input.GetKeyUp(KeyCode.Escape)) {

			if (SceneManager.GetActiveScene().name.Equals("HomeScreen")) {
				exitPopUp(exitp.activeSelf);
			}

			else if (SceneManager.GetActiveScene().name.Equals("LevelScreen")) {
				GoToHomeScreen();
			}
			else if (SceneManager.GetActiveScene().name.Equals("DemoScene")) {
				print("Do NOTHING");
			}
			else {
				GoToLevelScreen();
			}
		}
	}
	/// <summary>
	/// Receives the pop-up's current state and sets the opposite, so each call toggles it.
	/// </summary>
	private void exitPopUp(bool b) {
		exitp.SetActive(!b);
	}

	public void GoToHomeScreen() {
		SoundMrg.Instance.PlayButtonClick();
		SceneManager.LoadScene("HomeScreen");
	}
	public void ExitGame() {
		SoundMrg.Instance.PlayButtonClick();
		print("Out of Game");
		Application.Quit();
	}
	public void playBtnAnim(GameObject g)
	{
		g.transform.DOShakePosition (1f, 10);
		SoundMrg.Instance.PlayButtonClick();
		LevelManager.Instance.isLevel = true;
		// GoToLevelScreen runs one second later, after the one-second shake; Invoke finds it by
		// name, so renaming it breaks this call.
		Invoke("GoToLevelScreen", 1);
		BatteryCam._instance.shieldPlay();

	}
	public void GoToLevelScreen() {
		LevelManager.Instance.isLevel = true;
		SceneManager.LoadScene("LevelScreen");
	}

	public void GoToAchievements()
	{
		SceneManager.LoadScene("Achievements");
	}
	
	public void GoToSubLevelScreen(int chapter) {
		SoundMrg.Instance.PlayButtonClick();
		// The chapter is stored before the sub-level screen loads because that screen reads
		// LevelManager's currentChapter to choose its levels and title.
		LevelManager.Instance.currentChapter = chapter;
		thisChapter = chapter;
		LevelManager.Instance.isLevel = true;
		Invoke("LoadSubLevel",1f);
		BatteryCam._instance.shieldPlay();
	}

	void LoadSubLevel()
	{
		SceneManager.LoadScene("Sub-LevelScreen");
	}
	
	public void GoToPlayArea(int level) {
		SoundMrg.Instance.PlayButtonClick();
		LevelManager.Instance.currentLevel = level;
		LevelManager.Instance.currentActvity = level;
		thisLevel = level;
		// Switching levels from inside the play scene waits 0.2 s, from any other scene 1 s.
		var t = SceneManager.GetActiveScene().name == "DemoScene" ? 0.2f : 1f;
		// Same key that StarAndAppriciation saves, e.g. chapter 2 level 1 gives
		// CH_2LVL_1StarCount; an unplayed level reads 0.
		int starCount = PlayerPrefs.GetInt("CH_"+LevelManager.Instance.currentChapter+"LVL_"+LevelManager.Instance.currentLevel +"StarCount");
		// The cut scene plays only for level 1 reached from outside the play scene with no stars
		// yet earned there; every other case enters the play scene.
		if (level ==1 && t==1f && starCount<=0)
			Invoke("GoToCutScene", t);
		else
			Invoke("EnterPlayArea",t);
		
		BatteryCam._instance.shieldPlay();
	}

	void EnterPlayArea()
	{
		SceneManager.LoadScene("DemoScene");
	}

	void GoToCutScene()
	{
		SceneManager.LoadScene("CutScene");
	}
	
	
	public void GoToActivity() {
		SoundMrg.Instance.PlayButtonClick();
		LevelManager.Instance.isLevel = false;
		SceneManager.LoadScene("ActivityScreen");
	}

	public void SaveXMLWorkSpaceFile() {
		var rl = ConnectiojnManager.Instance.mRootBlocks;
		BlocklyXmlHelper.writeToXmlImpl(rl);
	}

	public void ShowSolution() {
		print("Show solution here");
		var soln = LevelManager.Instance.getSolution();
		solutionMsg.SetActive(true);
		// Marking the solution as seen limits the result screen to one star for this level.
		LevelManager.Instance.isSolutionSeen = true;
		// Old blocks are cleared before the solution loads, and menus are refreshed half a second
		// later, after the new blocks' end-of-frame setup.
		CleanWorkSpace();
		LoadWorkSpace(soln);
		Invoke("MenuSet",0.5f);
	}

	void MenuSet()
	{
		MenuManager.Instance.SetMenus();
	}
	/// <summary>
	/// Expects at least one entry in allBlocks: the first is kept with its next link cut and all
	/// later ones are destroyed, while rootP returns to startBlock so new blocks link after it.
	/// </summary>
	public void CleanWorkSpace() {
		var g = PanelManager.Instance.allBlocks;
		rootP = startBlock;
		g[0].mBlock.getNextConnection().disconnect();
		for (var i = 1; i < g.Count; i++) {
			print(g[i].name);
			Destroy(g[i].gameObject);
		}
		MenuManager.Instance.SetMenus();
	}

	/// <summary>
	/// Each top-level block from the XML is flagged as a root and its chain is walked with
	/// getNextBlock, so only chain heads start new chains and their followers link after them.
	/// </summary>
	public void LoadWorkSpace(string xmlString) {
		WrkSpc = BlocklyXmlHelper.Instance.loadBlocksFromXml(xmlString);
		for (var i = 0; i < WrkSpc.Count; i++) {
			var rb = WrkSpc[i];
			WrkSpc[i].rootBlock = true;
			traverseUnit(rb);
		}
	}

	public void EnableMap() {
		map.SetActive(true);
	}
	public void DisableMap() {
		map.SetActive(false);
	}
	public void ShakeEffect(RectTransform tr)
	{
		tr.DOShakeAnchorPos (1, 10);
	}

	private IEnumerator AnimateBtn(Transform AnimAnchor) {
		var t = 0.0f;
		// t grows by 10 per second and stops at 20, so the wobble lasts about two seconds, with
		// PingPong swinging the angle between 0 and 10 degrees.
		while (t < 20.0f) {
			t += Time.deltaTime * 10f;
			AnimAnchor.eulerAngles = new Vector3(0, 0, Mathf.PingPong(20.0f * t, 10.0f));
			yield return null;
		}
	}

	/// <summary>
	/// Fills a new block's visuals from its model. Each options array holds entries whose second
	/// item is a stored value and whose first item is the shown text, and getJarrayIndex finds the
	/// entry for the field's value. The block definition must have at least two args with options,
	/// whatever the type.
	/// </summary>
	private void setBlockAttrib(Block u, GameObject go) {
		var a = go.GetComponent<BlockData>();
		var options1 = a.mBlockDefinition.args[0]["options"].AsArray;
		var options2 = a.mBlockDefinition.args[1]["options"].AsArray;
		var i1 = getJarrayIndex(options1, u.inputGroup.ElementAtOrDefault(0)?.field?.value);
		var i2 = getJarrayIndex(options2, u.inputGroup.ElementAtOrDefault(1)?.field?.value);
		if (u.getType() == "light") {
			var colString = u.inputGroup[0].field.value;
			var p1 = new Color(1, 1, 1, 1);
			print("settingCol" == u.inputGroup[0].field.value);
			// Colour names map to fixed tints; an unknown name leaves white.
			switch (colString) {
				case "white":
					p1 = Color.white;
					break;
				case "blue":
					p1 = new Color(0.23137255f, 0.5568628f, 1, 1);
					break;
				case "orange":
					p1 = new Color(1, 0.60784316f, 0.22745098f, 1);
					break;
				case "pink":
					p1 = new Color(1, 0.27f, 0.623f, 1);
					break;
				case "yellow":
					p1 = new Color(1, 0.9607843f, 0, 1);
					break;
				case "red":
					p1 = new Color(1, 0.20784314f, 0.20784314f, 1);
					break;
				case "green":
					p1 = new Color(0.5882353f, 1, 0, 1);
					break;
				case "purple":
					p1 = new Color(0.698f, 0.211f, 1, 1);
					break;
				case "darkblue":
					p1 = Color.blue;
					break;
			}

			go.transform.Find("color").GetComponent<Image>().color = p1;





		}
		else if (u.getType() == "move") {
			var go1 = go.transform.Find("MoveType").gameObject;
			var go2 = go.transform.Find("MoveSteps").gameObject;
			// Each field's isVisibe flag shows or hides its selector, and isEditable shows or
			// hides its arrow.
			go.transform.Find("MoveType").gameObject.SetActive(u.inputGroup[0].field.isVisibe);
			go.transform.Find("MoveSteps").gameObject.SetActive(u.inputGroup[1].field.isVisibe);


			go1.transform.Find("Arrow").gameObject.SetActive(u.inputGroup[0].field.isEditable);
			go2.transform.Find("Arrow").gameObject.SetActive(u.inputGroup[1].field.isEditable);

			go1.transform.Find("Text").GetComponent<Text>().text = options1[i1][0];
			go2.transform.Find("Text").GetComponent<Text>().text = options2[i2][0];
		}
		else if (u.getType() == "turn") {
			var go1 = go.transform.Find("MoveType").gameObject;
			var go2 = go.transform.Find("MoveSteps").gameObject;
			go1.SetActive(u.inputGroup[0].field.isVisibe);
			go2.SetActive(u.inputGroup[1].field.isVisibe);
			go1.transform.Find("Arrow").gameObject.SetActive(u.inputGroup[0].field.isEditable);
			go2.transform.Find("Arrow").gameObject.SetActive(u.inputGroup[1].field.isEditable);
			go1.transform.Find("Text").GetComponent<Text>().text = options1[i1][0];
			go2.transform.Find("Text").GetComponent<Text>().text = options2[i2][0];
			// A 360 turn hides the step selector and relabels the block as a rotation, with right
			// shown as Clockwise and left as Anti-Clockwise.
			if (u.inputGroup[1].field.value == "360") {
				var v = u.inputGroup[0].field.value;
				go2.SetActive(false);
				go.transform.GetChild(0).GetComponent<Text>().text = "Rotate";

				if (v == "right") {
					go1.transform.Find("Text").GetComponent<Text>().text = "Clockwise";
				}
				else if (v == "left") {
					go1.transform.Find("Text").GetComponent<Text>().text = "Anti-Clockwise";
				}
			}
		}
		else if (u.getType() == "light_pattern_color") {
			var saveColor = u.inputGroup[0].field.value;
			var newcol = new Color(1, 1, 1, 1);
			switch (saveColor) {
				case "white":
					newcol = Color.white;
					break;
				case "blue":
					newcol = new Color(0.23137255f, 0.5568628f, 1, 1);
					break;
				case "orange":
					newcol = new Color(1, 0.60784316f, 0.22745098f, 1);
					break;
				case "pink":
					newcol = new Color(1, 0.27f, 0.623f, 1);
					break;
				case "yellow":
					newcol = new Color(1, 0.9607843f, 0, 1);
					break;
				case "red":
					newcol = new Color(1, 0.20784314f, 0.20784314f, 1);
					break;
				case "green":
					newcol = new Color(0.5882353f, 1, 0, 1);
					break;
				case "purple":
					newcol = new Color(0.698f, 0.211f, 1, 1);
					break;
				case "darkblue":
					newcol = Color.blue;
					break;
			}

			go.transform.Find("color").gameObject.SetActive(u.inputGroup[0].field.isVisibe);
			go.transform.Find("Pattern").gameObject.SetActive(u.inputGroup[1].field.isVisibe);
			
			go.transform.Find("color/Arrow").gameObject.SetActive(u.inputGroup[0].field.isEditable);
			go.transform.Find("Pattern/Arrow").gameObject.SetActive(u.inputGroup[1].field.isEditable);
			
			go.transform.Find("color").GetComponent<Image>().color = newcol;
			go.transform.Find("Pattern/patternText").GetComponent<Text>().text = options2[i2][0];
		}

		// These flags come from the Block's methods and overwrite the ones setWorkspace copied
		// from its raw fields beforehand.
		a.mBlock = u;
		a.isMovable = u.isMovable();
		a.isEditable = u.isEditable();
		a.isDeletable = u.isDeletable();
	}

	private void traverseUnit(Block b) {
		for (; b != null; b = b.getNextBlock()) {
			AddBlockToWorkSpace(b);
		}
	}

	/// <summary>
	/// Returns the index of the last entry whose second item equals val, or -1 when none does.
	/// </summary>
	private int getJarrayIndex(JSONArray jArry, string val) {
		var n = -1;
		for (var i = 0; i < jArry.Count; i++) {
			if (jArry[i][1] == val)
				n = i;
		}

		return n;
	}
}
