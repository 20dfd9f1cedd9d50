/*
 * Models one block of the editor and the field kinds it can hold. A block links to its neighbours
 * through connection objects: the previous or output connection points up to a parent, and the
 * next connection points down the chain. The navigation methods climb or walk these links to find
 * the parent, the root or the end of a chain. Permission flags control editing, moving and
 * deleting, and the disabled state is inherited from any ancestor. serialize writes the block as
 * an XML element, recursing into the attached or shadow blocks of its input groups and then into
 * the next block, so a whole chain is saved from its first block.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using blockly;
using UnityEngine;

/// <summary>
/// Holds two separate descriptions of its contents: mInputList, the Inputs built from the
/// definition and searched by getInputByName and getFieldByName, and inputGroup, the pairs of
/// Fields and Block_Inputs that serialize writes out.
/// </summary>
public class Block {
    public Connection mOutputConnection;
    public Connection mNextConnection;
    public Connection mPreviousConnection;
    public List<Inputs> mInputList = new List<Inputs>( );

    /// <summary>
    /// Filled only by the parameterless constructor, in the order output, next, previous;
    /// getAllConnections returns this same list object.
    /// </summary>
    public List<Connection> mConnectionList = new List<Connection>();
    public BlockFactory mFactory;
    private int mColor;
    public string mType;
    public string blockJson;
    public string mId;
    public bool mIsShadow;
    public List<Fields> fields = new List<Fields>(); 
    public List<Block_Inputs> inputs = new List<Block_Inputs>();
    public List<InputGroup> inputGroup = new List<InputGroup>();
    /// <summary>
    /// Starts empty rather than null; setEventWorkspaceId compares against it to decide whether to
    /// propagate.
    /// </summary>
    public string mEventWorkspaceId = string.Empty; 
    /// <summary>
    /// Stays at the origin until setPosition is called.
    /// </summary>
    private WorkspacePoint mPosition = new WorkspacePoint(0.0f, 0.0f);
    /// <summary>
    /// All four permissions default to true; mCollapsed and mDisabled default to false.
    /// </summary>
    public bool mDeletable = true, mEditable = true, mMovable = true, mHasContextMenu = true, mCollapsed, mDisabled;
    public bool rootBlock; 

    public string mTooltip;
    public string mComment;
    public bool mInputsInline;
 public Block() {
        mOutputConnection = new Connection(Connection.CONNECTION_TYPE_OUTPUT, null);
        mNextConnection = new Connection(Connection.CONNECTION_TYPE_NEXT, null);
        mPreviousConnection = new Connection(Connection.CONNECTION_TYPE_PREVIOUS, null);

        mNextConnection.setBlock(this);
        mPreviousConnection.setBlock(this);

        mConnectionList.Add(mOutputConnection);
        mConnectionList.Add(mNextConnection);
        mConnectionList.Add(mPreviousConnection);



    }    
    /// <summary>
    /// This constructor creates no connections, so navigation methods such as getNextBlock and
    /// getParentBlock return null for a block built this way.
    /// </summary>
    public Block(BlockFactory factory, BlockDefinition definition, string id, bool isShadow) {
        mFactory = factory;
        mId = id;
        mType = definition.mTypeName;
        mColor = definition.mColor;
        mInputsInline = definition.mInputsInlineDefault;

        mIsShadow = isShadow;

      
            // Add inputs, which can amount to rows and alse hold fields.
        mInputList = definition.createInputList(factory);

        
       

    }

    /// <summary>
    /// Creates only next and previous connections, so the block has no output, and mConnectionList
    /// stays empty, so getAllConnections returns no entries.
    /// </summary>
    public Block(string id) {
        mId = id;
        mOutputConnection = null;
        mNextConnection = new Connection(Connection.CONNECTION_TYPE_NEXT, null);
        mPreviousConnection = new Connection(Connection.CONNECTION_TYPE_PREVIOUS, null);

        mNextConnection.setBlock(this);
        mPreviousConnection.setBlock(this);
    }
   

    public List<Connection> getAllConnections() {
        return mConnectionList;
    }

    /// <summary>
    /// Stores the id and passes it down the next chain recursively, one block at a time; blocks
    /// inside value or statement inputs are not reached. The early return on an unchanged id stops
    /// the walk at the first block that already holds it; for example, in A→B→C, setting A to 'w'
    /// also sets B and C.
    /// </summary>
    public void setEventWorkspaceId(string eventWorkspaceId) {
        if (eventWorkspaceId == mEventWorkspaceId || (mEventWorkspaceId != null && mEventWorkspaceId.Equals(eventWorkspaceId))) {
            return;
        }
        mEventWorkspaceId = eventWorkspaceId;
        if (mNextConnection != null) {
            Block nextBlock = mNextConnection.getTargetBlock();
            if (nextBlock != null) {
                nextBlock.setEventWorkspaceId(mEventWorkspaceId);
                 

            }
        }

    }

    /// <summary>
    /// Joins child by its upwards connection, the previous connection if present and otherwise the
    /// output, to thisConn; a null child leaves thisConn untouched.
    /// </summary>
    public void connectOrThrow(Connection thisConn, Block child) {

        if (child != null) {
            Connection thatConnection = child.getUpwardsConnection();

       
            thisConn.connect(thatConnection);


        }
    }


    public string getType() {
        return mType;
    }

    public string getId() {
        return mId;
    }

    public int getColor() {
        return mColor;
    }

    /**
     * Returns whether or not the block is editable.
     * @return True on editable.
     */
    public bool isEditable() {
        return mEditable;
    }
    
    /**
     * Gets the workspace coordinate of this block's position.
     * @return Workspace coordinates.
     */
    public WorkspacePoint getPosition() {
        return mPosition;
    }

    /**
     * Returns whether or not the block is movable.
     * @return True if movable.
     */
    public bool isMovable() {
        return mMovable;
    }

    /**
     * Set whether this block is editable or not.
     * @param editable True if editable.
     */
    public void setEditable(bool editable) {
        if (editable == mEditable) {
            return;
        }


        mEditable = editable;
       
    }

    public void setMovable(bool movable) {
        // Fail silently if already movable.
        if (mMovable == movable) {
            return;
        }

        mMovable = movable;
    }

  
    /**
     * Returns if the block is deletable.
     * @return True if deletable.
     */
    public bool isDeletable() {
        return mDeletable;
    }
    /**
     * Set if this block is deletable or not.
     * @param deletable True if deletable.
     */
    public void setDeletable(bool deletable) {
        // Fail silently if already true/false.
        if (mDeletable == deletable) {
            return;
        }

        mDeletable = deletable;
    }

    public bool isDisabledBlock() {
       
        return mDisabled;
    }

    /// <summary>
    /// Unlike isDisabledBlock, reports true when this block or any ancestor reached through
    /// getParentBlock has mDisabled set; for example, in chain A→B with A disabled, B reports true.
    /// </summary>
    public bool isDisabled() {

        if (mDisabled) {
            return true;


        }
        for (Block block = getParentBlock(); block != null; block = block.getParentBlock()) {
            if (block.mDisabled) {
                return true;

            }
        }
        return false;

    }


    /**
     * Sets the workspace coordinate of this block's position.
     * @param x x-coordinate
     * @param y y-coordinate
     */
    public void setPosition(float x, float y) {
        // Non-finite coordinates reset the position to the origin instead of being stored; for
        // example, setPosition(float.NaN, 5) leaves (0, 0).
        if (double.IsNaN(x) || double.IsInfinity(x) || double.IsNaN(y) || double.IsInfinity(y)) {
            mPosition.x = 0.0f;
            mPosition.y = 0.0f;
            return;
        }
        mPosition.x = x;
        mPosition.y = y;
    }

    
    public void CreateBlock() {
    }
   
    /// <summary>
    /// Writes this block and everything hanging off it as nested XML: a 'shadow' or 'block' element
    /// with its attributes, then one child per input group, then a 'next' element holding the
    /// following block, which writes its own chain the same way. Only inputGroup is written;
    /// mInputList and fields are not consulted.
    /// </summary>
    public void serialize(XmlWriter serializer, bool rootBlock) {


        serializer.WriteStartElement( mIsShadow ? "shadow" : "block");
        Debug.Log("wrting the attribute type as " + mType);
            serializer.WriteAttributeString("type", mType);

            serializer.WriteAttributeString("id", mId);

            // Written with the invariant culture, so the decimal point is always '.'.
            serializer.WriteAttributeString("x", mPosition.x.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serializer.WriteAttributeString("y", mPosition.y.ToString(System.Globalization.CultureInfo.InvariantCulture));



            // Shadows never get deletable or movable attributes, while editable=false is written
            // for any block; each attribute appears only when it differs from its default of true.
            if (!this.isDeletable() && !this.isShadow()) {

                serializer.WriteAttributeString("deletable", "false");
            }
            if (!this.mEditable) {
                serializer.WriteAttributeString("editable", "false");
            }

            if (!this.isMovable() && !this.isShadow()) {

                serializer.WriteAttributeString("movable", "false");

            
        }

        // Each group holds either a field or a block input; the field is checked first, so a group
        // holding both is written as a field.
        for (int i = 0; i < inputGroup.Count; i++) {
            Debug.Log("i " + i);
            
            if (inputGroup[i].field != null ) {
                serializer.WriteStartElement("field");
                serializer.WriteAttributeString("name", inputGroup[i].field.name);
                serializer.WriteValue(inputGroup[i].field.value);
                serializer.WriteEndElement();

            } else if (inputGroup[i].blockInputs != null) {

                Debug.Log(inputGroup[i].blockInputs.name);
                Debug.Log("2 ");
                // The input's type chooses the element name, 'value' or 'statement'.
                if (inputGroup[i].blockInputs.type == "value") {
                    Debug.Log("6 ");

                    serializer.WriteStartElement("value");

                } else if ( inputGroup[i].blockInputs.type == "statement") {
                    Debug.Log("5 ");
                    serializer.WriteStartElement("statement");
                }

                serializer.WriteAttributeString("name", inputGroup[i].blockInputs.name);

                // An attached block takes precedence over the shadow, so only one of them is
                // saved; when neither exists, the input element is left empty.
                if (inputGroup[i].blockInputs.nextBlock != null) {
                    Debug.Log("3 ");
                    inputGroup[i].blockInputs.nextBlock.serialize(serializer, false);
                } else if (inputGroup[i].blockInputs.shadow != null) {
                    Debug.Log("4 ");
                    inputGroup[i].blockInputs.shadow.serialize(serializer, false);
                }


                serializer.WriteEndElement();
            }
        }


        // The next block is nested inside this block's element, so a chain becomes ever-deeper
        // 'next' elements rather than siblings.
        if (getNextBlock() != null) {
            Debug.Log("Writing next block");
            serializer.WriteStartElement("next");
            getNextBlock().serialize(serializer, false);
           
            serializer.WriteEndElement();
        }
        // Closes the element opened at the top, after the inputs and the next chain have been
        // written.
        serializer.WriteEndElement();



    }
    
    public Block getNextBlock() {

        return mNextConnection == null ? null : mNextConnection.getTargetBlock();
    }


    public Block getPreviousBlock() {

        return mPreviousConnection == null ? null : mPreviousConnection.getTargetBlock();
    }

    public Connection getOutputConnection() {

        return mOutputConnection;
    }

    public Connection getPreviousConnection() {

        return mPreviousConnection;
    }

    public Connection getNextConnection() {
        return mNextConnection;
    }
    public bool isShadow() {
        return mIsShadow;
    }

    /// <summary>
    /// Shadows are never draggable, whatever mMovable says.
    /// </summary>
    public bool isDraggable() {
        return !mIsShadow && mMovable;
    }
    /// <summary>
    /// Follows next links to the end of the chain but stops before a shadow; for example,
    /// A→B→shadow S returns B.
    /// </summary>
    public Block getLastBlockInSequence() {
        Block last = this;
        Block next;
        while ((next = last.getNextBlock()) != null && !(next.isShadow())) {
            last = next;
        }
        return last;
    }

    /// <summary>
    /// Climbs parent links until a block has none, so an unattached block is its own root; because
    /// a previous block counts as a parent, this reaches the top of a stack as well as leaving
    /// enclosing inputs.
    /// </summary>
    public Block getRootBlock() {
        Block rootBlock;
        Block current = this;
        Block parent;

        do {
            rootBlock = current;
            parent = rootBlock.getParentBlock();
            current = parent;
        } while (parent != null);
        return rootBlock;
    }

    /// <summary>
    /// Previous takes precedence over output, so a block from the parameterless constructor, which
    /// has both, always reports its previous connection.
    /// </summary>
    public Connection getUpwardsConnection() {
        if (mPreviousConnection != null) {
            return mPreviousConnection;
        } else if (mOutputConnection != null) {
            return mOutputConnection;
        }
        return null;
    }

    /// <summary>
    /// Gives the connection on the other block that this block's upwards connection is joined to,
    /// or null when the block is unattached or has no upwards connection.
    /// </summary>
    public Connection getParentConnection() {
        Connection c = getUpwardsConnection();
        return c == null ? null : c.getTargetConnection();
    }

    public Block getParentBlock() {
        Connection c = getParentConnection();
        return c == null ? null : c.getBlock();
    }


    /// <summary>
    /// Splits on single spaces only: 'set %1 to %2' gives set, %1, to, %2, and a double space
    /// yields an empty token, which createInputList later drops. An empty message returns an empty
    /// list.
    /// </summary>
    public static List<string> tokenizeMessage(string message)
    {
        List<string> tokens = new List<string>();
        if (message == string.Empty) {
            return tokens;
        }
        string[] array = message.Split(' ');
        
        for (int index = 0; index < array.Length; index++)
        {
            tokens.Add(array[index]);
        }

        return tokens;

    }

/// <summary>
/// Matches mName without regard to case by lowering both sides, and returns the first match in
/// mInputList order, or null; inputs without a name are skipped.
/// </summary>
public Inputs getInputByName(string targetName)
        {
            for (var i = 0; i < mInputList.Count; i++) {
            if(mInputList[i].mName != null && mInputList[i].mName.ToLower() == targetName.ToLower()) {
                    return mInputList[i];

            }

            }
            return null;
    }
    /// <summary>
    /// Searches fields row by row across mInputList using the same case-insensitive rule; the first
    /// field found wins, even if a later input holds a field with the same name.
    /// </summary>
    public Field getFieldByName(string targetName) {
        for (var i = 0; i < mInputList.Count; i++) {
            Inputs input = mInputList[i];
            for (var j= 0; j < input.mFields.Count; j++) {
                Field field = input.mFields[j];
                if(field.mName != null && field.mName.ToLower() == targetName.ToLower()) {
                    return field;

                }
            }

        }
        return null;
    }

  



}

/// <summary>
/// Base for the field kinds: mType holds one of the TYPE_ codes below, and subclasses supply the
/// saved text through getSerializedValue.
/// </summary>
public abstract class Field {

    public string mName;

    public int mType;

    // Use these for faster "is" lookup
    public static int TYPE_UNKNOWN = -1;
    // Use labels for strings such as "/" and "+" that are also in messages

    public static int TYPE_LABEL;
    /// <summary>
    /// TYPE_LABEL above has no initializer, so it is 0, which is distinct from these codes and from
    /// TYPE_UNKNOWN.
    /// </summary>
    public static int TYPE_INPUT = 1;
    public static int TYPE_ANGLE = 2;
    public static int TYPE_CHECKBOX = 3;
    public static int TYPE_COLOR = 4;
    public static int TYPE_DATE = 5;
    public static int TYPE_VARIABLE = 6;
    public static int TYPE_DROPDOWN = 7;
    public static int TYPE_IMAGE = 8;
    public static int TYPE_NUMBER = 9;

    // Types used in Json to refer to field types.
    public const string TYPE_LABEL_STRING = "field_label";
    /// <summary>
    /// JSON names are compared exactly, so their case must match.
    /// </summary>
    public const string TYPE_INPUT_STRING = "field_input";
    public const string TYPE_ANGLE_STRING = "field_angle";
    public const string TYPE_CHECKBOX_STRING = "field_checkbox";
    public const string TYPE_COLOR_STRING = "field_colour";
    public const string TYPE_DATE_STRING = "field_date";
    public const string TYPE_VARIABLE_STRING = "field_variable";
    public const string TYPE_DROPDOWN_STRING = "field_dropdown";
    public const string TYPE_IMAGE_STRING = "field_image";
    public const string TYPE_NUMBER_STRING = "field_number";


    public Block mBlock;

    public Field(string name, int type) {
        mName = name;
        mType = type;
    }

    /// <summary>
    /// Labels and images carry no value and are left out of the XML; every other field writes its
    /// name and its getSerializedValue text.
    /// </summary>
    public void serialize (System.Xml.XmlWriter serializer) {

        if(mType == TYPE_LABEL || mType == TYPE_IMAGE) {
            return;
        }
        serializer.WriteStartElement(string.Empty, "field", string.Empty);
        serializer.WriteAttributeString("name", this.mName);
        serializer.WriteValue(getSerializedValue());
        serializer.WriteEndElement();

    }

    /// <summary>
    /// Unknown names, including null, fall to default and give TYPE_UNKNOWN.
    /// </summary>
    private static int stringToFieldType(string typestring) {
       
        switch (typestring)
        {
            case TYPE_LABEL_STRING:
                return TYPE_LABEL;
            case TYPE_INPUT_STRING:
                return TYPE_INPUT;
            case TYPE_ANGLE_STRING:
                return TYPE_ANGLE;
            case TYPE_CHECKBOX_STRING:
                return TYPE_CHECKBOX;
            case TYPE_COLOR_STRING:
                return TYPE_COLOR;
            case TYPE_DATE_STRING:
                return TYPE_DATE;
            case TYPE_VARIABLE_STRING:
                return TYPE_VARIABLE;
            case TYPE_DROPDOWN_STRING:
                return TYPE_DROPDOWN;
            case TYPE_IMAGE_STRING:
                return TYPE_IMAGE;
            case TYPE_NUMBER_STRING:
                return TYPE_NUMBER;
            default:
                return TYPE_UNKNOWN;
        }
    }

    /// <summary>
    /// True for any of the ten JSON field names; createInputList and ParseArguments use it to tell
    /// field entries apart from inputs.
    /// </summary>
    public static bool isFieldType(string typestring) {
        return stringToFieldType(typestring) != TYPE_UNKNOWN;
    }

    /// <summary>
    /// Empty by default, so a subclass that does not override it writes an empty field element.
    /// </summary>
    public virtual string getSerializedValue() { return string.Empty; }
}
