/*
 * Holds asset lists set in the Inspector: present, solution and toolbox text assets, map sprites
 * and block limits, grouped in ChapterDataAsset entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class xmlSolHelper : MonoBehaviour {

	public List<ChapterDataAsset> allChapterData;

	public xmlSolHelper(){}

}

[System.Serializable]
public class ChapterDataAsset
{
	public TextAsset[] Present;
	public TextAsset[] Solution;
	public TextAsset[] ToolBox;
	public Sprite [] mapSprite;
	public int[] maxBlockLimit;
}
