/*
 * Pairs a block type with a field name as a dictionary key; with no Equals or GetHashCode,
 * instances compare by reference.
 */
using UnityEngine;

public class BlockTypeFieldName {

	public string mBlockType;
	public string mFieldName;
	public BlockTypeFieldName(string blockType, string fieldName) {
		mBlockType = blockType;
		mFieldName = fieldName;
	}
}
