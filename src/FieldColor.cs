/*
 * Holds a colour field's value as an int, defaulting to 0xFF0000.
 */
using UnityEngine;
using SimpleJSON;

public class FieldColor : Field {
	int mColor;
	public static int DEFAULT_COLOR = 0xFF0000;

	public static FieldColor fromJson(JSONObject json) {
		string name = json["name"];
		 int color = DEFAULT_COLOR;
		 int cl = json["colour"].AsInt;
		// A non-numeric "colour", such as a "#ff0000" string, falls back to DEFAULT_COLOR;
		// 0xFF0000 serializes as "16711680".
		return new FieldColor(name, json["colour"] is JSONNumber ? cl : color);
	}

	public FieldColor(string name) :this(name, DEFAULT_COLOR ){/* no-op */}
	public FieldColor(string name, int color):base(name, TYPE_COLOR) {
		mColor = color;
	}
    public override string getSerializedValue() {
		return mColor.ToString();
	}
}
