/*
 * Holds the state of one visual programming block on a UI canvas: connector flags read from a JSON
 * properties asset, a blockly Block model built from its JSON definition and XML, and world-space
 * anchor points for snapping. Awake caches the layout components and turns the size fitter off.
 * Start caches the RectTransform, then builds properties and the model before computing anchors,
 * because setAnchors reads mBlock.mType and m_rect. The neighbour links prev, next, left, right
 * and LoopParent are public fields that this class does not set.
 */
using blockly;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class BlockData : MonoBehaviour
{
	public List<Vector3> anchorpoint = new List<Vector3>();
	public BlockData prev, next, right, left, LoopParent;
	public List<Vector3> Anchors;
	public List<BlockData> DefaultCons;
	public TextAsset properties;
	public Transform trans, LoopPoint;
	public float WorldSpaceHeight;

	public Block mBlock;
	public BlockProperty mBproperty;
	public BlockDefinition mBlockDefinition;
	public TextAsset blockJson;
	public TextAsset blockXML;
	public bool isLoopBlock;
	public bool isConnected;
	public bool isEditable;
	public bool isMovable;
	public bool isDeletable;
	public bool isLoopStatement;
	public bool LeftConnector, UpConnector, DownConnector , RightConnector;
	RectTransform m_rect;
	ContentSizeFitter csf;
	HorizontalLayoutGroup hlg;
	VerticalLayoutGroup vlg;
	public float snapFactor;
	void Awake()
	{
		csf = GetComponent<ContentSizeFitter>();
		hlg = GetComponent<HorizontalLayoutGroup>();
		vlg = GetComponent<VerticalLayoutGroup>();
		csf.enabled = false;
	}
	// Use this for initialization
	void Start()
	{
		m_rect = GetComponent<RectTransform>();
		trans = transform;
		setBlockProperties();
		setAnchors();
	}

	/// <summary>
	/// The layout groups are optional and null-checked, but the ContentSizeFitter must exist
	/// because it is used unchecked here and in Awake. Layout comes back 0.05 s later through
	/// Invoke by method name, so enableLayout must keep that exact name.
	/// </summary>
	public void disableLayout()
	{
		print("Layout disabled for " + name);
		if (hlg)
			hlg.enabled = false;

		if (vlg)
			vlg.enabled = false;
		
		csf.enabled = false;
		Invoke("enableLayout", 0.05f);
	}

	void enableLayout()
	{
		if (hlg)
			hlg.enabled = true;

		if (vlg)
			vlg.enabled = true;
		
		csf.enabled = true;
	}

	/// <summary>
	/// Rebuilds anchorpoint in a fixed order: center, left, top, right, plus LoopPoint as a fifth
	/// entry only for "controls_repeat_ext". Left and right sit on the rect's bottom edge raised 11
	/// local units, and top is the top-right corner. For example, a rect spanning x -50..50 and y
	/// -20..20 gives local left (-50,-9), right (50,-9) and top (50,20). TransformPoint turns these
	/// into world positions, so they go stale after the block moves until this runs again.
	/// </summary>
	public void setAnchors()
	{
		anchorpoint = new List<Vector3>();
		switch (mBlock.mType)
		{
			case "controls_repeat_ext":
				Vector3 center = trans.position;
				Vector3 left = m_rect.TransformPoint(new Vector3(m_rect.rect.xMin, m_rect.rect.yMin + 11, 0));
				Vector3 top = m_rect.TransformPoint(new Vector3(m_rect.rect.xMax, m_rect.rect.yMax, 0));
				Vector3 right = m_rect.TransformPoint(new Vector3(m_rect.rect.xMax, m_rect.rect.yMin + 11, 0));

				// LoopPoint must be assigned on loop blocks, and only this case reads it.
				Vector3 loopPoint = LoopPoint.position;
				anchorpoint.Add(center);
				anchorpoint.Add(left);
				anchorpoint.Add(top);
				anchorpoint.Add(right);
				anchorpoint.Add(loopPoint);
				break;

			default:
				Vector3 centerr = trans.position;
				Vector3 leftt = m_rect.TransformPoint(new Vector3(m_rect.rect.xMin, m_rect.rect.yMin + 11, 0));
				Vector3 topp = m_rect.TransformPoint(new Vector3(m_rect.rect.xMax, m_rect.rect.yMax, 0));
				Vector3 rightt = m_rect.TransformPoint(new Vector3(m_rect.rect.xMax, m_rect.rect.yMin + 11, 0));

				anchorpoint.Add(centerr);
				anchorpoint.Add(leftt);
				anchorpoint.Add(topp);
				anchorpoint.Add(rightt);
				break;
		}
	}

	/// <summary>
	/// JsonUtility fills the connector flags by field name, and the four connector booleans are
	/// copied from them. isMovable, isEditable and isDeletable are always set true here, while the
	/// BlockProperty copies of those flags stay false from its constructor. MakeBlock then replaces
	/// the Block created above.
	/// </summary>
	void setBlockProperties()
	{
		mBlock = new Block();
		mBproperty = new BlockProperty();
		mBproperty.conType = JsonUtility.FromJson<ConnectionType>(properties.text);

		isMovable = true;
		isEditable = true;
		isDeletable = true;
		LeftConnector = mBproperty.conType.isLeftConnection;
		RightConnector = mBproperty.conType.isRightConnection;
		UpConnector = mBproperty.conType.isUpperConnection;
		DownConnector = mBproperty.conType.isLowerConnection;
		MakeBlock();
	}

	/// <summary>
	/// The argument order matters: swapping p1 and p2 checks the opposite pair of connectors.
	/// </summary>
	public bool VSnapPossible(BlockData p1, BlockData p2)
	{
		return p1.UpConnector && p2.DownConnector;
	}

	/// <summary>
	/// All three must hold: p1 has a left connector, p2 has a right connector, and p1's outputType
	/// equals p2's inputType under ==.
	/// </summary>
	public bool HSnapPossible(BlockData p1, BlockData p2)
	{
		bool a = p1.LeftConnector && p2.RightConnector ? true : false;
		bool b = p1.mBproperty.outputType == p2.mBproperty.inputType;
		bool c = a && b ? true : false;
		return c;
	}

	public void defaultBlockToggle(bool b)
	{
		gameObject.SetActive(b);
	}
	/// <summary>
	/// The Block finally kept is the first one parsed from blockXML, so that XML must contain at
	/// least one block. It then gets a new 7-character id and takes this transform's world x and y
	/// as its position.
	/// </summary>
	public void MakeBlock()
	{

		BlockFactory factory = new BlockFactory();
		mBlockDefinition = new BlockDefinition(blockJson.text);
		mBlock = new Block(factory, this.mBlockDefinition, "", false);
		mBlock.inputGroup = mBlockDefinition.inGroups;
		mBlock = BlocklyXmlHelper.Instance.loadBlocksFromXml(blockXML.text)[0];
		mBlock.mId = RandomString(7);
		mBlock.setPosition(trans.position.x, trans.position.y);
	}

	/// <summary>
	/// A single static Random is shared by every block. Ids use 36 characters over 7 places, giving
	/// 36^7 (about 7.8e10) possible values.
	/// </summary>
	static System.Random random = new System.Random();
	string RandomString(int Size)
	{
		const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
		return new string(Enumerable.Repeat(chars, Size)
				  .Select(s => s[random.Next(s.Length)]).ToArray());
	}


}
// BLOCKPROPERTIES
[Serializable] public class BlockProperty
{
	public bool isMovable, isEditable;
	public int colour;
	public string value;
	public ConnectionType conType;
	public InOutType inputType, outputType;
	public BlockProperty()
	{
		isMovable = false;
		isEditable = false;
		value = string.Empty;
	}
}

/// <summary>
/// JsonUtility maps keys to these field names, so keys missing from the properties asset leave the
/// matching flag false.
/// </summary>
[Serializable] public class ConnectionType
{
	public bool isUpperConnection;
	public bool isLowerConnection;
	public bool isLeftConnection;
	public bool isRightConnection;
	public ConnectionType() { }
}
