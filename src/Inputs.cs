/*
 * Models one input of a block: a named slot of type value, statement or dummy that holds fields,
 * an alignment and an optional connection. fromJson reads a block definition entry, picks a nested
 * subclass by its "type" string and returns it. Value and statement inputs each create a
 * Connection carrying the check strings from JSON, while dummy inputs have none. Every constructor
 * links the input back into its connection. setBlock passes the owning block on to that
 * connection. Serialize writes an XML element holding the shadow and/or connected block, then
 * writes the fields.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using System.Xml;
using UnityEngine;
using System.Linq;

public class Inputs {

	/// <summary>
	/// Each type code is paired with the JSON type string that fromJson matches.
	/// </summary>
	public static int TYPE_VALUE = 0;
	public static string TYPE_VALUE_STRING = "input_value";
	
	public static int TYPE_STATEMENT = 1;
	public static string TYPE_STATEMENT_STRING = "input_statement";
	
	public static int TYPE_DUMMY = 2;
	public static string TYPE_DUMMY_STRING = "input_dummy";
	
	/// <summary>
	/// Alignment codes. The centre string is spelled "CENTRE", but stringToAlignment also accepts
	/// "CENTER".
	/// </summary>
	public static int ALIGN_LEFT = 0;
	public static string ALIGN_LEFT_STRING = "LEFT";
	
	public static int ALIGN_RIGHT= 1;
	public static string ALIGN_RIGHT_STRING = "RIGHT";
	
	public static int ALIGN_CENTER= 2;
	public static string ALIGN_CENTER_STRING = "CENTRE";
	
	public string mName;
	public List<Field> mFields;
	public Connection mConnection;
	public int mType;
	public int mAlign;
	public Block mBlock;

	/// <summary>
	/// The three JSON type strings that isInputType accepts.
	/// </summary>
	public static HashSet <string> INPUT_TYPES = new HashSet<string>(){
			TYPE_VALUE_STRING,TYPE_STATEMENT_STRING,TYPE_DUMMY_STRING
	};

	public Inputs(string name,int type,List<Field> fields,int align,Connection connection){
		this.mName = name;
		this.mType = type;
		this.mFields = fields;
		this.mAlign = align;
		this.mConnection = connection;
		// Gives the connection a back-link to this input. Dummy inputs pass null and skip it.
		if(mConnection!=null){
			mConnection.setInput(this);
		}
	}
	
	public Inputs(string name,int type,List<Field> fields,string align,Connection connection){
		// An unknown or null alignment string falls back to left.
		int align_int = stringToAlignment(align);
		this.mName = name;
		this.mType = type;
		this.mFields = fields;
		this.mAlign = align_int;
		this.mConnection = connection;
		if(mConnection!=null){
			mConnection.setInput(this);
		}
	}

	/// <summary>
	/// The copy gets a new list holding the same Field objects and shares the source's connection.
	/// setInput then re-points that connection at the copy. mBlock is not copied, so the copy
	/// starts without a block.
	/// </summary>
	private Inputs(Inputs input){
		List <Field> sourceFields = input.mFields;
		this.mFields = new List<Field>();
		for(int i=0;i<sourceFields.Count;i++){
			this.mFields.Add(sourceFields[i]);
		}
		this.mName = input.mName;
		this.mType = input.mType;
		this.mConnection = input.mConnection;
		if(mConnection!=null){
			mConnection.setInput(this);
		}
		this.mAlign = input.mAlign;
	}

	public Block getConnectedBlock() {
		// Null for inputs without a connection, such as dummy inputs. Otherwise returns whatever
		// the connection reports as its target block.
		return mConnection == null ? null : mConnection.getTargetBlock();
	}



	public Connection getConnection(){
		return this.mConnection;
	}

	public void setBlock(Block block){
		// Setting the same block again does nothing. Moving straight from one block to another is
		// refused and logged: setBlock(A) then setBlock(B) keeps A, but setBlock(null) before
		// setBlock(B) works.
		if(block==this.mBlock){
			return;
		}
		if((block!=null) && (this.mBlock!=null)){
			Debug.Log("Errror critical error");
			return;
		}
		this.mBlock = block;
		if(mConnection!=null){
			// Keeps the connection's owning block in step with the input's.
			mConnection.setBlock(block);
		}
	}


	public int getType(){
		return this.mType;
	}

	//serialize implementation
	protected void serializeImpl(XmlWriter serializer,string tag,IOOptions options){
		if(tag!=null && options.isBlockChildWritten()){
			if(mConnection!=null){
				if((mConnection.mTargetConnection!=null) || (mConnection.mTargetShadowConnection!=null)){
					serializer.WriteStartElement(tag);
					serializer.WriteStartAttribute(String.Empty, "name", String.Empty);
					Block b = mConnection.getShadowBlock();
					if(b!=null){
					}

					if(b != mConnection.getTargetBlock()){
						b = mConnection.getTargetBlock();
						if(b != null){
							Debug.Log("Fatal error");
						}
					}
					serializer.WriteEndElement();
				}
			}	
		}

			for(int i=0;i<mFields.Count;i++){
			}

	}

	/// <summary>
	/// Returns null when the key is missing or its node is not a JSON array. A two-string array
	/// such as ["A","B"] gives a two-element string array.
	/// </summary>
	public static string[] getChecksFromJson(JSONObject json,string checksKey){
		string[] checks = null;
		object checksNode = json[checksKey];
		if(checksNode == null) {
			checks = null;
		}else if(checksNode is JSONArray) {
			JSONArray checksArray = (JSONArray)checksNode;
			if(checksArray!=null){
				int arrayCount = checksArray.Count;
				checks = new string[arrayCount];
				for(int i = 0;i<arrayCount;i++){
					// Uses SimpleJSON's implicit conversion of each node to a string.
					checks[i] = checksArray[i];
					if(checks[i]==null){
					}
				}
			}
		}else {
			
		}
		return checks;
	}
	public static Inputs fromJson(JSONObject json,List <Field> fields){
		string typestring = null;
		typestring = json["type"];
			// An unknown or missing type returns null, so callers must check the result.
			switch (typestring) {
			case "input_value":
				return new Inputs.InputValue(json,fields);
			case "input_statement":
				return new Inputs.InputStatement(json,fields);
			case "input_dummy":
				return new Inputs.InputDummy(json,fields);
			default:
				return null;
			}
	}

	public static bool isInputType(string typestring){
		return INPUT_TYPES.Contains(typestring);
	}

	public void Serialize(XmlWriter xmlWriter, string tag){

		if(mConnection != null){
			// An element is written only when the connection has a target block or a shadow block.
			if(mConnection.isConnected() || (mConnection.getShadowBlock()!=null)) {
					xmlWriter.WriteStartElement(tag);
					xmlWriter.WriteAttributeString("name", mName);
					Block b = mConnection.getShadowBlock();
					if(b!=null){
						b.serialize(xmlWriter,false);
					}

					// The target block is written only if it is a different object from the
					// shadow, so a block that is both is written once.
					if(b != mConnection.getTargetBlock()){
						b = mConnection.getTargetBlock();
						if(b!=null){
						b.serialize(xmlWriter,false);	
						}
					}
					xmlWriter.WriteEndElement();
			}
		}
		Debug.Log("Fields count "+mFields.Count);

		// Fields are written after the element closes and whether or not there is a connection.
		for(int i=0;i<mFields.Count;i++){
			mFields[i].serialize(xmlWriter);
		}

	}

	private static int stringToAlignment(string alignstring){
		// A null string falls to the default case, so a missing alignment means left.
		switch(alignstring){
		case "LEFT":
			return Inputs.ALIGN_LEFT;
		case "RIGHT":
			return Inputs.ALIGN_RIGHT;
		case "CENTER":
		case "CENTRE":
			return Inputs.ALIGN_CENTER;
		default:
			return Inputs.ALIGN_LEFT;
		}

	}

	/// <summary>
	/// Has no connection; it only holds fields and an alignment.
	/// </summary>
	public class InputDummy: Inputs {

		public InputDummy(string name,List<Field> fields,string alignstring):base(name,Inputs.TYPE_DUMMY,fields,alignstring,null){
		}

		public InputDummy(InputDummy ind):base(ind){
		}

		/// <summary>
		/// .Value yields the node's string, and stringToAlignment maps anything unknown to left.
		/// </summary>
		public InputDummy(JSONObject json,List <Field> fields):this(json["name"],fields,json["align"].Value){

		}

		/// <summary>
		/// The clone shares its Field objects and takes over the connection, as the copy
		/// constructor does.
		/// </summary>
		public InputDummy clone(){
			return new InputDummy(this);
		}
	}

	public class InputValue: Inputs {

		/// <summary>
		/// Gets an input-kind connection that carries the checks parsed from JSON.
		/// </summary>
		public InputValue(string name,List<Field> fields,int align,string [] checks):base(name,Inputs.TYPE_VALUE,fields,align,new Connection(Connection.CONNECTION_TYPE_INPUT,checks)){
		}

		public InputValue(JSONObject json,List<Field> fields):this(json["name"],fields,stringToAlignment(json["align"]),Inputs.getChecksFromJson(json,"check")){
		}

		public InputValue(InputValue inv):base(inv){
		}

		public void serialize(XmlWriter serializer,IOOptions options){
			serializeImpl(serializer,"value",options);
		}
	}

	public class InputStatement:Inputs {

		/// <summary>
		/// Uses a next-kind connection, which carries the checks parsed from JSON.
		/// </summary>
		public InputStatement(string name,List<Field> fields,int align,string [] checks):base(name,Inputs.TYPE_STATEMENT,fields,align,new Connection(Connection.CONNECTION_TYPE_NEXT,checks)){
		}

		public InputStatement(InputStatement ins):base(ins){
		}

		public InputStatement(JSONObject json,List <Field> fields):this(json["name"],fields,stringToAlignment(json["align"]),Inputs.getChecksFromJson(json,"check")){
		}

		public void serialize(XmlWriter serializer,IOOptions options){
			serializeImpl(serializer,"statement",options);
		}
	}



}
