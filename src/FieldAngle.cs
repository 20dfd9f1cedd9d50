/*
 * Holds an angle field's value, read as an int from the "angle" JSON key and serialized as the
 * float's string.
 */
using UnityEngine;
using blockly;
using SimpleJSON;

public class FieldAngle : Field {
	private static  float WRAP_ANGLE = 360;
	private float mAngle;

	public static FieldAngle fromJson(JSONObject json) {
		string name = json["name"];
		return new FieldAngle(name, json["angle"]);
	}

	public FieldAngle(string name, int angle):base(name, TYPE_ANGLE) {
		mAngle = angle;
	}

	public override string getSerializedValue() {
		return mAngle.ToString();
	}
}
