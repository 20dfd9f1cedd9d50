/*
 * Holds activity text assets, integer counts and map sprites assigned in the Inspector.
 */
using UnityEngine;

public class activityHelper : MonoBehaviour {

	public TextAsset[] activity_present;
	public TextAsset[] activity_solution;
	public TextAsset[] activity_tool;
	public int[] activity_maxCount;

	public Sprite[] activity_maps;

}
