/*
 * Wraps a list of ExpressionMsg so JsonUtility can turn the whole list into one JSON object.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExpressionList{



	public List<ExpressionMsg> expArray;

	public ExpressionList()
	{
		expArray = new List<ExpressionMsg> ();

	}
	public string GetJsonArray()
	{
		return JsonUtility.ToJson (this);
	}

}
