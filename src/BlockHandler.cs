/*
 * Scene-wide registry of the blocks under this object, reached through Instance, which the latest
 * Awake sets. InitializeBlocks takes a snapshot of the current BlockData children, and
 * getBestcandidate returns the transform in tempArray nearest the dragged one.
 */
using blockly;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class BlockHandler : MonoBehaviour 
{
	static BlockHandler _instance;
	public List<BlockData> allBlocks;
	Transform myTrans;
	public List<Transform> tempArray;
	public static BlockHandler Instance
	{
		get
		{
			return _instance;
		}
	}
	void Awake()
	{
		myTrans = transform;
		_instance = this;
	}
	// Use this for initialization
	void Start()
	{
		
	}

	public void InitializeBlocks()
	{
		BlockData[] data = myTrans.GetComponentsInChildren<BlockData>();
		allBlocks = new List<BlockData>(data);
	}

	public void CreateConnectionCandidates()
	{
		tempArray = new List<Transform>();
		for (int i = 0; i < allBlocks.Count; i++)
		{
		}
	}

	public Transform getBestcandidate(Transform drag)
	{
		var dist = new float[tempArray.Count];
		for (int i = 0; i < dist.Length; i++)
			dist[i] = Vector3.Distance(drag.position, tempArray[i].position);
		if(dist.Length > 0)
		{
			// On a tie the lowest index wins, because IndexOf returns the first match of the
			// minimum distance.
			int index = Array.IndexOf<float>(dist, dist.Min()) ;
			return tempArray[index];
		}
		return null;
	}
}
