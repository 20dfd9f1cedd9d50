/*
 * Builds Block trees from Blockly-style XML and keeps a registry of block definitions and dropdown
 * option lists. Two readers do the XML work: one streams through an XmlReader and the other walks
 * an XmlNode DOM. Both recurse into nested block, shadow and next elements, and they put fields
 * and value or statement inputs into the block's fields, inputs and inputGroup lists. A block
 * found inside a next element is attached through the block's next connection. addJsonDefinitions
 * turns a JSON array into definitions stored by type name, and loadFieldFromJson builds one Field,
 * recording dropdown options as it goes.
 */
using UnityEngine;
using blockly;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class BlockFactory  
{
		/// <summary>
		/// Dropdown option lists keyed by block type and field name, filled only by
		/// loadFieldFromJson for field_dropdown entries. BlockTypeFieldName defines no equality, so
		/// each Add here uses a distinct key instance.
		/// </summary>
		protected Dictionary<BlockTypeFieldName, FieldDropdown.Options> mDropDownOptions = new Dictionary<BlockTypeFieldName, FieldDropdown.Options>();

		/// <summary>
		/// Definitions by type name; addDefinition overwrites an existing entry instead of
		/// throwing.
		/// </summary>
		public Dictionary<string, BlockDefinition> mDefinitions = new Dictionary<string, BlockDefinition> ();
		/// <summary>
		/// Counts calls to the XmlReader overload, recursive ones included, and is read only by its
		/// debug log.
		/// </summary>
		private int count=0;

		public BlockFactory() { /* no-op */ }

		/// <summary>
		/// Reads one block element from a forward-only reader and returns at that block's own end
		/// tag. Pass flag true when the reader has not yet been moved onto the element; recursive
		/// calls pass false because the reader already stands on the nested start tag. TAG is not
		/// read.
		/// </summary>
		public Block fromXml(XmlReader xmlReader,string TAG,bool flag ) {
			count ++;

			if(flag) {
				xmlReader.Read();		
			}
				Block block = new Block ();
				var template = new XmlBlockTemplate ();
				// Attributes must be read here, before the loop moves the reader off the start
				// tag; an absent attribute yields null and leaves the block's default.
				string type = xmlReader.GetAttribute ("type");
			block.mType= type;
			string id = xmlReader.GetAttribute ("id");
					block.mId =id;
				template.mTypeName = type;
				template.mId =xmlReader.GetAttribute ("id");
				string collapsedAttribute = xmlReader.GetAttribute ("collapsed");

				string deletableAttribute = xmlReader.GetAttribute ("deletable");
				// Each flag is applied only when present; bool.Parse accepts "true" or "false" in
				// any letter case and throws FormatException on anything else.
				if (deletableAttribute != null) {
					block.setDeletable(bool.Parse (deletableAttribute));
				}

				string disabledAttribute = xmlReader.GetAttribute ("disabled");
				if (disabledAttribute != null) {
					block.mDisabled = bool.Parse (disabledAttribute);
				}

				string editableAttribute = xmlReader.GetAttribute ("editable");
				if (editableAttribute != null) {
					block.setEditable (bool.Parse (editableAttribute));
				}

				string movableAttribute = xmlReader.GetAttribute ("movable");
				if (movableAttribute != null) {
					block.setMovable (bool.Parse (movableAttribute));
				}

				string x = xmlReader.GetAttribute ("x");
				string y = xmlReader.GetAttribute ("y");
				if (x != null && y != null) {
					// The invariant culture makes "12.5" parse the same under every locale; the
					// position is set only when both coordinates exist.
					block.setPosition (float.Parse (x, CultureInfo.InvariantCulture), float.Parse (y, CultureInfo.InvariantCulture));
				}

				// These locals carry state from start tags to end tags: child and shadow hold the
				// last nested block until a value, statement or next end tag uses them, and
				// fieldName and fieldValue hold the last field until its end tag.
				Block child = null;
				Block shadow = null;
				string fieldValue = string.Empty;
				string fieldName = string.Empty;
				string inputName = string.Empty;
				bool isShadow = true;
				
				// A self-closing element has no end tag, so reading on would consume the parent's
				// remaining content.
				if (xmlReader.IsEmptyElement) {
					return block;
				}
			while( xmlReader.Read())
			{



				string nodeName =xmlReader.Name;
				if( xmlReader.NodeType == XmlNodeType.Element)
				{
					nodeName=xmlReader.LocalName;

					if (nodeName.ToLower ().Equals ("block")) {


                        child= fromXml(xmlReader, nodeName, false);
						// The reader now stands on the child's end tag, which is not this block's.
						continue;
						
					} else if (nodeName.ToLower ().Equals ("shadow")) {
						// The recursive call returns at the shadow's end tag; the shadow flag is
						// set here because this overload never sets it from the element itself.
						shadow =fromXml(xmlReader, nodeName ,false);
						shadow.mIsShadow = true;
						continue;
					} else if (nodeName.ToLower ().Equals ("field")) {
						fieldName = xmlReader.GetAttribute ("name");

					} else if (nodeName.ToLower ().Equals ("value") || nodeName.ToLower ().Equals ("statement")) {

						inputName = xmlReader.GetAttribute ("name");
					}
				}

				if( xmlReader.NodeType == XmlNodeType.Text){
					// Only the last text node read before a field's end tag becomes that field's
					// value.
					fieldValue=xmlReader.Value;
				}
				if (xmlReader.NodeType==XmlNodeType.EndElement) {
					nodeName =xmlReader.LocalName;
					Debug.Log("Element "+nodeName+" "+type+" "+count+" "+xmlReader.NodeType);
					// Any block end tag reaching this loop belongs to this call, because nested
					// blocks consume their own end tags inside their recursive calls.
					if (nodeName.ToLower ().Equals ("block")&& type!=null) {
						return block;
					} else if (nodeName.ToLower ().Equals ("shadow") && type!=string.Empty) {
						return block;
					} else if (nodeName.ToLower ().Equals ("next")) {
						Debug.Log("next 1");
						Connection nextConnection = block.getNextConnection ();
						if (nextConnection != null) {
						Debug.Log("next 2 "+child.mType);
						// Attaches the block parsed inside next to this block's next connection;
						// if the block has no next connection, the child is not attached.
						block.connectOrThrow(nextConnection, child);
						}else {
							
						}
					} else if (nodeName.ToLower ().Equals ("field")) {
						// Each field goes into fields and also, wrapped, into inputGroup, so
						// inputGroup keeps fields and inputs in document order.
						if (fieldName != string.Empty) {
							var field =new Fields(fieldName, fieldValue);
							block.fields.Add (field);
							block.inputGroup.Add(new InputGroup(field,null));
						}
						
					} else if (nodeName.ToLower ().Equals ("value") || nodeName.ToLower ().Equals ("statement")) {
						// One Block_Inputs per value or statement, holding the last child and
						// shadow seen inside it; all three locals are reset so they do not carry
						// over into the next input.
						var input = new Block_Inputs ();
						input.name =inputName;
						input.type = nodeName;
						input.nextBlock =child;
						input.shadow=shadow;
						block.inputs.Add(input);
						block.inputGroup.Add(new InputGroup(null,input));
						inputName =string.Empty;
						child = null;
						shadow=null;
					}

				}
			}
			Debug.Log ("returning the block zzzzzzzzzzzzzzz"+block.mType);
			// Reached only when the reader runs out of nodes before this block's end tag.
			return block;
		}

		/// <summary>
		/// Builds a block from a DOM node. A node without a type attribute, such as the XmlDocument
		/// built for a value or statement, acts as a container and returns its first child block
		/// instead of the empty block. A shadow child or a next child ends the walk early, so later
		/// siblings are not read.
		/// </summary>
		public Block fromXml(XmlNode node){

			Block block = new Block ();
			var template = new XmlBlockTemplate ();
			string nodeName = node.Name;
			string type = getAttributes(node, "type");
			block.mType= type;
			Debug.Log(nodeName+":type is "+type);
			string id = getAttributes(node,  "id");
			block.mId =id;
				string collapsedAttribute = getAttributes(node, "collapsed");

				string deletableAttribute = getAttributes(node, "deletable");
				if (deletableAttribute != null) {
					block.setDeletable(bool.Parse (deletableAttribute));
				}

				string disabledAttribute = getAttributes(node,  "disabled");
				if (disabledAttribute != null) {
					template.mIsDisabled = bool.Parse (disabledAttribute);
					block.mDisabled = bool.Parse(disabledAttribute);
				}

				string editableAttribute =getAttributes(node, "editable");
				if (editableAttribute != null) {
					block.setEditable(bool.Parse (editableAttribute));
				}

				string movableAttribute = getAttributes(node,  "movable");
				if (movableAttribute != null) {
					block.setMovable ( bool.Parse (movableAttribute));
				}

				string x = getAttributes(node, "x");
				string y = getAttributes(node, "y");
				if (x != null && y != null) {
					block.setPosition (float.Parse (x, CultureInfo.InvariantCulture), float.Parse (y, CultureInfo.InvariantCulture));
				}

				Block child = null;
                Block shadow = null;
				string fieldValue = string.Empty;
				string fieldName = string.Empty;
				string inputName = string.Empty;
			// For an element node Value is null in the DOM; field values come from InnerText
			// below.
			fieldValue =node.Value;

			XmlNodeList list = node.ChildNodes;
			if(list==null){
				return null;
			}
			foreach( XmlNode item in list)
			{

				
				string name =item.Name;
				if( name.ToLower().Equals("xml"))
                {
                }
                if ( name.ToLower ().Equals ("block")) {


                    child= fromXml(item);
					if (child == null) {
						return block;
					}
					// With no type the first child block becomes the result; with a type the child
					// is kept for an input that follows.
					if (block.mType == null) {
						return child;
					}
					
				} else if ( name.ToLower ().Equals ("shadow")) {
					// Returning here makes a shadow child the result of the whole call, which is
					// how a document whose root is a shadow element yields that shadow.
					shadow =fromXml(item);
                    shadow.mIsShadow = true;
                    return shadow;
                } else if ( name.ToLower ().Equals("next")) {
					// The next element has no type attribute, so the recursion returns the block
					// inside it; this block then returns at once after connecting.
					child =fromXml(item);
					Connection nextConnection = block.getNextConnection ();
					if (nextConnection != null) {
						
						block.connectOrThrow(nextConnection, child);
					}else {
						
					}
					return block;
				} else if ( name.ToLower ().Equals ("field")) {
					fieldValue=item.InnerText;
					fieldName = getAttributes(item, "name");

					if (fieldName != string.Empty) {
						Debug.Log("Adding field "+fieldName);
						var field =new Fields(fieldName, fieldValue);
						// A field counts as visible and editable unless the attribute is exactly
						// "false"; a missing attribute counts as true.
						field.isVisibe = getAttributes(item, "visible") != "false";
						field.isEditable = getAttributes(item, "editable") != "false";
						block.fields.Add (field);
						block.inputGroup.Add(new InputGroup(field,null));
					}
					
				} else if (name.ToLower ().Equals ("value") || name.ToLower ().Equals ("statement")) {
					fieldValue =item.InnerText;

                        inputName = getAttributes(item, "name");

                    if (name.ToLower().Equals("statement"))
                    {
                        // The statement's inner XML is loaded into a new document so the recursion
                        // treats it as a container and returns its first block. LoadXml needs a
                        // single root element, so the statement must hold one top-level block,
                        // with following blocks nested in next elements.
                        var xml = new XmlDocument();
						xml.LoadXml(item.InnerXml);
                        child = fromXml(xml);

                    }
                    if (name.ToLower().Equals("value"))
                    {
						var xml =new XmlDocument();
						// Only the first child of a value element is parsed here, and the result
						// may be a real block rather than a shadow.
						xml.LoadXml(item.FirstChild.OuterXml);
                            shadow = fromXml(xml);
						// A block saved beside the shadow is the input's attached block.
						if (shadow.isShadow() && item["block"] != null) {
							child = fromXml(item["block"]);
						}
                    }
                    // The input takes the child and shadow found above, and the locals are then
                    // cleared for the next input.
                    var input = new Block_Inputs ();
						input.name =inputName;
						input.type = name;
						input.nextBlock =child;
						input.shadow=shadow;

					block.inputs.Add(input);
					block.inputGroup.Add(new InputGroup(null,input));
						inputName =string.Empty;
						child = null;
						shadow=null;
					

				}
			}
			return block;
		}

		/// <summary>
		/// Collects input children and the next child for a block and connects them in
		/// applyMutableState. Its checks only log, so blocks that fail them are still stored.
		/// </summary>
		private class XmlBlockTemplate : BlockTemplate {
			protected List<InputValue> mInputValues;
			public  XmlBlockTemplate withInputValue(string inputName, Block child,
					Block shadow) {
				if (inputName == null || (inputName = inputName.Trim()).Length == 0) {
						Debug.Log("Invalid input value name.");
				}
				if (child != null) {
					if (child.isShadow() || child.getUpwardsConnection() == null) {
							Debug.Log("Invalid input value block.");
					}
				}
				if (shadow != null) {
					if (!shadow.isShadow() || shadow.getUpwardsConnection() == null) {
							Debug.Log("Invalid input shadow block.");
					}
				}
				// Entries already stored under the same name are merged: a null child or shadow
				// takes the earlier entry's value. The merged entry is appended and earlier
				// entries stay in the list; for example, "A" with child C and then "A" with shadow
				// S appends (A, C, S).
				if (mInputValues == null) {
					mInputValues = new List<InputValue>();
				} else {
					foreach (InputValue newInput in mInputValues) {
						if (newInput.mName.Equals(inputName)) {
							bool newChild = child != null && newInput.mChild != null
									&& !(child == newInput.mChild);
							bool newShadow = shadow != null && newInput.mShadow != null
									&& !(shadow == newInput.mShadow);
							if (newChild || newShadow) {
									Debug.Log("Input \"" + inputName + "\" already assigned.");
							}
							child = (child == null) ? newInput.mChild : child;
							shadow = (shadow == null) ? newInput.mShadow : shadow;
						}
					}
				}
					mInputValues.Add(new InputValue(inputName, child, shadow));
				return this;
			}

			public XmlBlockTemplate withNextChild(Block child, Block shadow) {
				if (child != null) {
					if (child.isShadow() || child.getPreviousConnection()==null ) {
							Debug.Log("Invalid next child block.");
					}
				}
				if (shadow != null) {
					if (!shadow.isShadow() || shadow.getPreviousConnection()==null) {
							Debug.Log("Invalid next child shadow.");
					}
				}
				mNextChild = child;
				mNextShadow = shadow;
				return this;
			}

				/// <summary>
				/// Each collected child goes to the connection of the input with the same name,
				/// then mNextChild goes to the next connection; the null checks here only log.
				/// </summary>
				public void applyMutableState(Block block) {
					if (mInputValues != null) {
						foreach (var e in mInputValues) {
							Inputs t = block.getInputByName(e.mName);
							if(t== null){
								Debug.Log(": No input with name \"" + e.mName + "\"");
							}
							Connection parentConnection = t.mConnection;
							if( parentConnection == null) {
								Debug.Log("Input \"" + e.mName
								+ "\" does not have a connection.");
							}
							block.connectOrThrow(parentConnection,e.mChild);
						}
					}
					if (mNextChild != null || mNextShadow != null) {
							Connection nextConnection = block.getNextConnection();
							if (nextConnection == null) {
									Debug.Log(this+ "does not have a connection for next child.");
							}
							block.connectOrThrow(nextConnection, mNextChild);
					}
				
				
				}
			
		}

		
	
    /// <summary>
    /// Returns the attribute's value, or null when the node has no attributes or lacks that one;
    /// document nodes carry no attributes, so they always give null.
    /// </summary>
    public string getAttributes(XmlNode node, string s )
    {

        if ((node).Attributes != null && (node).Attributes[s] != null)
        {
            return node.Attributes[s].Value;
        }
        return null;


    }


		public void addDefinition(BlockDefinition definition)
		{
			string typeName = definition.mTypeName;
			if (this.mDefinitions.ContainsKey(typeName))
			{

				Debug.Log("Definition \"" + typeName + "\" already defined. The new one replaces it.");
			}
			this.mDefinitions[typeName] = definition;


	}

	/// <summary>
	/// Returns true on every call and only logs; mDefinitions is left unchanged, and replacement
	/// happens in addDefinition.
	/// </summary>
	public bool removeDefinition(string definitionName)
	{
		bool inActiveUse = true;
		if (inActiveUse)
		{
			Debug.Log("Removing BlockDefinition \"" + definitionName
					+ "\" while blocks active.");
		}


		return inActiveUse;
	}



	/// <summary>
	/// Builds one BlockDefinition per array element from its serialized object, then registers them
	/// in order, so a later element with a repeated type name replaces the earlier one. The result
	/// counts elements, for example 3 for a three-object array, even when some replace others.
	/// </summary>
	public int addJsonDefinitions(string jsonString) {
				JSONArray blocks = JSONNode.Parse(jsonString).AsArray;
				Debug.Log(blocks[0]);
				List<BlockDefinition> newDefs =new List<BlockDefinition>();
				for (int i = 0; i < blocks.Count; i++) {
						JSONObject blockJson= blocks[i].AsObject;
						newDefs.Add( new BlockDefinition(blockJson.ToString()));

				}
				
				int definitionsLoaded = 0;
				for (int i = 0, len = newDefs.Count; i < len; i++) {
						BlockDefinition def = newDefs[i];
						string type = def.mTypeName;
						// removeDefinition returns true on every call, so this message is logged
						// for every definition.
						if (removeDefinition(type)) {
								Debug.Log("Block definition #" + i
										+ " in JSON array replaces prior definition of \"" + type
										+ "\".");
						}
						addDefinition(def);
						++definitionsLoaded;
				}
				return definitionsLoaded;
		}
		/// <summary>
		/// Maps the JSON "type" string to a Field subclass. field_input, field_angle,
		/// field_checkbox and field_date yield null, and so do unknown types after a log. blockType
		/// is used only in the dropdown key.
		/// </summary>
		public Field loadFieldFromJson(string blockType, JSONObject json) {
				string type = null;
						type = json["type"];
#region fields
				Field field = null;
				switch (type) {
					case "field_label":
							field = FieldLabel.fromJson(json);
							break;
					case "field_input":
							break;
					case "field_angle":
							break;
					case "field_checkbox":
							break;
					case "field_colour":
							field = FieldColor.fromJson(json);
							break;
					case "field_date":
							break;
					case "field_variable":
							field = FieldVariable.fromJson(json);
							break;
					case "field_dropdown":
							field = FieldDropdown.fromJson(json);

							/**
							 * The choices for a dropdown menu depend on the block type, so we need
							 * to save these for lookup when the menu is opened. We can't just assign
							 * a new option list to the field because the viewer is depending on
							 * those being immutable.
							 */{
									// Options are registered only when both the block type and the
									// field name are non-empty.
									string fieldName = field.mName;
									if (blockType != string.Empty && fieldName != string.Empty) {
											mDropDownOptions.Add(
													new BlockTypeFieldName(blockType, fieldName),
													((FieldDropdown)field).mOptions);
									}
							}
							break;
					case "field_image":
							field = FieldImage.fromJson(json);
							break;
					case "field_number":
							field = FieldNumber.fromJson(json);
							break;
					default:
							Debug.Log("Unknown field type.");
							break;
					
				}
#endregion
				return field;
		}
}
