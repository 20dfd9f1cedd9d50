/*
 * Holds an image field's source, size and alt text from JSON, and serializes to an empty string.
 */
using UnityEngine;
using SimpleJSON;

public class FieldImage : Field {
	public string mSrc;
	public int mWidth;
	public int mHeight;
	public string mAltText;

	public FieldImage(string name, string src, int width, int height, string altText):base(name,TYPE_IMAGE)
	{
		mSrc = src;
		mWidth = width;
		mHeight = height;
		mAltText = altText;
	}

	public static FieldImage fromJson(JSONObject json){
		return new FieldImage(json["name"],
								json["src"], json["width"],
								json["height"], json["alt"]);

	}

	/// <summary>
	/// The alt text is left as it was.
	/// </summary>
	public void setImage( string src, int width, int height) {
		mSrc = src;
    	mWidth = width;
		mHeight = height;
	}

	public string getSerializedValue() {
		return string.Empty;
	}
}
