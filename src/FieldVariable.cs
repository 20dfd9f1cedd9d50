using UnityEngine;
using SimpleJSON;

public class FieldVariable : Field {
		private string mVariable;
		
		public FieldVariable(string name, string variable):base(name, TYPE_VARIABLE) {
				mVariable = variable;
		}

	public static FieldVariable fromJson(JSONObject json){
			 string name =json["name" ];
			 return new FieldVariable(name,json["variable"]);
	}

		public string getSerializedValue() {
				return mVariable;
		}

		/**
		* Sets the variable in the field.
		*
		* @param value New variable name.
		*/
		public void setVariable(string value) {
				mVariable = value;
		}
}
