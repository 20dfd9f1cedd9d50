/*
 * Tracks the blocks placed on the programming panel through a singleton set in Awake.
 * InitializeBlocks takes a snapshot of every BlockData under the panel into allBlocks, which
 * getClosestBlock then searches to pick the block a dragged block should snap to.
 * InitializeExecution fills the run order by following next links from startBlock.
 * getClosestToLast returns the tail of a chain.
 */
using UnityEngine;
using System.Collections.Generic;
using blockly;
using System.Linq;

public class PanelManager : MonoBehaviour {
	#region Singleton
	private static PanelManager _instance;

	public GameObject startBlock;
	public static PanelManager Instance{

		get{ return _instance;}
	}
	#endregion 
	public List<BlockData> allBlocks;
	public List<BlockData> execution;
	public bool Drag;


	void Awake () {
		_instance = this;
	}

	void Start () {
	}

	/// <summary>
	/// The list is replaced with the current children, so it must be rebuilt after blocks are added
	/// or removed for getClosestBlock to see them.
	/// </summary>
	public void InitializeBlocks(){
		BlockData[] bd = GetComponentsInChildren<BlockData> ();
		allBlocks.Clear ();
		allBlocks.TrimExcess ();
		allBlocks = bd.ToList ();
	}

	/// <summary>
	/// execution is never cleared here, and duplicates are skipped, so calling this again only
	/// appends new blocks. The cap of 150 stops the walk even if the next links form a cycle.
	/// </summary>
	public void InitializeExecution(){
		BlockData bd =startBlock.GetComponent<BlockData> ();
		int loopCount = 0;
		while (bd != null && loopCount<150) {
			addToExecution(bd);
			bd  =bd.next;
			loopCount ++;
		}
	}
	void addToExecution(BlockData b){
		if (execution.Contains (b) != true) {
			execution.Add (b);
		}
	}
	/// <summary>
	/// Each block scores its nearest anchor distance to the drag position. A block whose box around
	/// its first anchor contains the drag position scores -1 and so wins. Repeat blocks never use
	/// the box, and a block with no anchors scores 10000. Ties go to the earlier block.
	/// </summary>
	public BlockData getClosestBlock(Transform dragTransform){
		float[] allDist=new float[allBlocks.Count];
		bool insideBox = false;
		for (int i = 0; i < allDist.Length; i++) {
			string blockType=allBlocks [i].GetComponent<BlockData> ().mBlock.mType;
							
			allBlocks [i].setAnchors ();
			List<Vector3> anchors=allBlocks [i].anchorpoint;
			if (blockType == "controls_repeat_ext") {
				insideBox = false;
			} else { 
				// creating a custom allowed bounds 
				float blockHeight=allBlocks[i].GetComponent<RectTransform>().rect.height*.011f;
				float blockWidth=allBlocks[i].GetComponent<RectTransform>().rect.width*.016f;
				Vector3 firstAnchor = anchors [0];
				Bounds box = new Bounds (new Vector3 (firstAnchor.x+blockWidth/2f,firstAnchor.y-blockHeight/2f ,dragTransform.position.z), new Vector3 (blockWidth,blockHeight,dragTransform.position.z));
				insideBox= box.Contains (dragTransform.position);
			}


			int anchCount = 0;
			if (anchors != null) {
				if (anchors.Count > 0) {
					anchCount = anchors.Count;
				} else {
					anchCount = 0;
				}
			}
			float[] anchorDist=new float[anchCount];
			for(int j=0;j<anchorDist.Length;j++){
				anchorDist[j]=Vector3.Distance(dragTransform.position,anchors[j]);

			}
			int nearestAnchor=10000;
			if (anchCount != 0) {
				nearestAnchor = System.Array.IndexOf (anchorDist, anchorDist.Min ());

				if(insideBox==false){
					allDist [i] = anchorDist[nearestAnchor];
				}else {
					allDist[i]=-1;
				} 
			}else{
				allDist[i]=10000;
			}

		}
		if (allDist.Length > 0) {
			int index = System.Array.IndexOf (allDist, allDist.Min ());
			return allBlocks [index];
		} else {
			return allBlocks [0];
		}
	}
	/// <summary>
	/// Walks at most 100 next links and returns the block itself when it has no next.
	/// </summary>
	public BlockData getClosestToLast(BlockData b){
		int loopCount = 0;
		while (b.next != null && loopCount<100) {// traverse the last child
			b  =b.next;
			loopCount ++;
		}


		return b;	

	}
	public int getPanelBlockCount(){
		return allBlocks.Count;
	}
}
