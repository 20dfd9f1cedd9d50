/*
 * Holds a label field's text, read from the "text" JSON key.
 */
using UnityEngine;
using SimpleJSON;

public class FieldLabel : Field {
	private string mText;
    public FieldLabel(string name, string text):base(name, TYPE_LABEL)
	{
		// A null text is stored as an empty string; setText stores values unchanged.
		mText = (text == null) ? string.Empty : text;
	}

	public static FieldLabel fromJson(JSONObject json){
		var name = (string)json["name"];
		var text = (string)json["text"];
		return new FieldLabel(name, text);
	}
	public void setText(string value) {
		mText = value;
	}
}
