/*
 * Gives a block drag behaviour through DragHandler's DragStart, Drag and DragEnd hooks. On start
 * it turns layout off, moves the block under dragPanel while keeping its world position, refreshes
 * the handler's block list and records the offset from the pointer. While dragging, the block
 * follows the pointer at that offset. On release it jumps to the nearest candidate the handler
 * returns, moves non-loop child blocks to BlockPanel, restores layout and returns under
 * BlockPanel.
 */
using blockly;
using UnityEngine;
using UnityEngine.UI;

public class BlockDrag : DragHandler
{
	public float snapFactor;
	BlockHandler m_BHandler;
	Transform trans;
	Vector3 offset;
	BlockData m_BlockData;
	float MinSnapDistance;
	HorizontalLayoutGroup hlg;
	ContentSizeFitter csf;
	void Start()
	{
		cam = Camera.main;
		trans = transform;
		m_BHandler = BlockHandler.Instance;
		m_BlockData = GetComponent<BlockData>();
		MinSnapDistance = 2;
		// This replaces any Inspector value with 1.1% of the rect height, so a height of 40 gives
		// 0.44.
		snapFactor = GetComponent<RectTransform>().rect.height * 0.011f;
		hlg = GetComponent<HorizontalLayoutGroup>();
		csf = GetComponent<ContentSizeFitter>();
	}

	protected override void DragStart(UnityEngine.EventSystems.PointerEventData ped)
	{
		disableLayout();
		trans.SetParent(dragPanel, true);
		m_BHandler.InitializeBlocks();
		// Keeping the offset stops the block from jumping so that its pivot sits under the
		// pointer.
		offset = trans.position - cam.ScreenToWorldPoint(ped.position);
	}

	protected override void Drag(UnityEngine.EventSystems.PointerEventData ped)
	{
		var acpos = cam.ScreenToWorldPoint(ped.position) + offset;
		// Only x and y follow the pointer, and the block keeps its own depth.
		acpos.z = trans.position.z;
		trans.position = acpos;
	}

	protected override void DragEnd(UnityEngine.EventSystems.PointerEventData ped)
	{
		m_BHandler.InitializeBlocks();
		Transform nearGuy = m_BHandler.getBestcandidate(trans);
		trySnapBest(nearGuy);
		
		releaseSnapGroup(m_BlockData);
		enableLayout();
		trans.SetParent(BlockPanel, true);
	}

	void trySnapBest(Transform bestSnap)
	{
		// A null result means there was no candidate, and the block stays where it was dropped.
		if (bestSnap == null)
			return;
		trans.position = bestSnap.position;
	}


	void createCloseSnap(BlockData bdata)
	{
		var infiLoopCounter = 0;
		while (bdata.next != null && infiLoopCounter < 10000)
		{
			print("Before +++"+bdata.name);
			bdata.next.trans.position = bdata.trans.position + new Vector3(0, -snapFactor, 0);
			bdata = bdata.next;
			infiLoopCounter++;
			print(" = " + infiLoopCounter + " = " + bdata.name);
		}
	}

	void CreateSnapGroup(BlockData bdata)
	{
		var infiLoopCounter = 0;
		while (bdata.next != null && infiLoopCounter < 1000)
		{
			bdata.next.trans.parent = trans;
			bdata = bdata.next;
			infiLoopCounter++;
			print("===" + bdata.name);
			
		}
	}

	/// <summary>
	/// GetComponentsInChildren includes b itself and only active descendants. Every non-loop block
	/// in the hierarchy, including a non-loop dragged block, is moved under BlockPanel with its
	/// world position kept.
	/// </summary>
	void releaseSnapGroup(BlockData b)
	{
		BlockData[] childer = b.GetComponentsInChildren<BlockData>();
		for (int i = 0; i < childer.Length; i++)
		{
			if (!childer[i].isLoopBlock)
			{
				childer[i].transform.SetParent(BlockPanel, true);
			}
		}
	}

	void disableLayout()
	{
		hlg.enabled = false;
		csf.enabled = false;
	}

	void enableLayout()
	{
		hlg.enabled = true;
		csf.enabled = true;
	}
}
