/*
 * Holds an integer number field, clamped to a range and snapped to a multiple of precision.
 */
using UnityEngine;
using SimpleJSON;
using System;
public class FieldNumber :  Field  {

	private static string TAG = "FieldNumber";
	public int mValue;
	public string name;
	public int precision;
	  public int effectiveMin;
  public int effectiveMax;
  private bool hasPrescision;
	public  static void Main(){
		Debug.Log("In main");
	}
	public static FieldNumber fromJson(JSONObject  json) {
		string name = json["name"];
		if( name == null){
		}
		FieldNumber output = new FieldNumber(name);
		// Max, min and precision are read only when "value" is present, and a parse failure is
		// logged, leaving mValue at 0.
		if (json["value"]) {
			try {
				output.effectiveMax = json["max"].AsInt;
				output.effectiveMin = json["min"].AsInt;
				output.precision = json["precision"].AsInt;
				output.setValue(json["value"].AsInt, output.effectiveMin, output.effectiveMax,
						output.precision);
			}
			catch (Exception) {
				Debug.Log("Cannot parse field_number value: ");
			}
		}
		return output;
	}

	public FieldNumber(string name):base(name,TYPE_NUMBER) {
		this.name = name;
	}
	
	  public void setValue(int value, int min, int max, int precision) {
		    // When precision exceeds max, nothing changes and mValue keeps its old value.
		    if (precision > max) {
			              Debug.Log("precision is greater than max ");
						  return;
		    }
		    if (value < min) {
		      value = min;
		    } else if (value > max) {
		      value = max;
		    }
		    if (precision > 0) {
		     // Rounds to the nearest multiple: value 17 with precision 5 gives 3.4, then 3, so 15.
		     // Mathf.Round sends halves to even, so 25 with precision 10 gives 20.
		     value = precision * (int)Mathf.Round((float)value / precision);
				mValue = value;
		    } else {
		      mValue = value;
		    }
     }
	 public string getSerializedValue() {
		return mValue.ToString();
	}
}
