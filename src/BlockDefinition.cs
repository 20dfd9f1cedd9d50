/*
 * Parses a JSON block definition into the data a Block copies when it is built: type name,
 * connection flags and their checks, colour, inline default, mutator and extensions. The
 * constructor does this parsing; createInputList is called later with a factory and turns each
 * numbered message and its args array into rows of Inputs, each row holding the fields that came
 * before it. Message tokens of the form %N refer to entry N of the matching args array, and any
 * other text becomes a label. ParseArguments separately records dropdown option pairs from args0
 * as InputGroups.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using SimpleJSON;
using blockly;


/**
 * A JSON definition of a block's appearance and type.
 */
public class BlockDefinition
{

    /// <summary>
    /// The raw JSON is kept so that later parses, including every createInputList call, read the
    /// same source.
    /// </summary>
    public string mJson;
    public string mTypeName;
    public int mColor;
    public bool mHasOutput;
    public bool mHasPrevious;
    public bool mHasNext;
    /// <summary>
    /// Null when the matching connection is absent; otherwise whatever Inputs.getChecksFromJson
    /// returns for that key.
    /// </summary>
    public string[] mOutputChecks;
    public string[] mPreviousChecks;
    public string[] mNextChecks;
    public bool mInputsInlineDefault;

    public string mMutatorName;
    public List<string> mExtensionNames;
    public JSONArray args;
    public List<Inputs> ipts;

    /// <summary>
    /// Filled by ParseArguments with one group per dropdown argument.
    /// </summary>
    public List<InputGroup> inGroups = new List<InputGroup>();
    public List<Fields> fields = new List<Fields>();
    public List<Field> fields_old = new List<Field>( );
    public BlockDefinition() { }


    public BlockDefinition(string json)
    {
        mJson = json;


        JSONNode rootNode = JSON.Parse(json);
        string typeName = rootNode["type"]; 
        string warningPrefix = string.Empty;

       

        // Without a type, the name becomes 'auto-' followed by the parsed root's hash code, and
        // the warning prefix stays empty.
        if (typeName == null)
        {
            typeName = "auto-" + rootNode.GetHashCode();
        }
        else
        {
            // The prefix names the type for the parse helpers below.
            warningPrefix =
                "Type \"" +
                typeName +
                "\": ";
        }

        mTypeName = typeName;
        mHasOutput = rootNode["output"].AsBool;
   
        mHasPrevious = rootNode["previousStatement"].AsBool;
        mHasNext = rootNode["nextStatement"].AsBool;



        // Checks are read only for the connections that the definition declares.
        mOutputChecks = mHasOutput
            ? Inputs.getChecksFromJson(
                JSONNode.Parse(mJson).AsObject,
                "output"
                ) : null;
        mPreviousChecks = mHasPrevious
            ? Inputs.getChecksFromJson(
                JSONNode.Parse(mJson).AsObject,
                "previousStatement"
            )
            : null;
        mNextChecks = mHasNext
            ? Inputs.getChecksFromJson(
                JSONNode.Parse(mJson).AsObject,
                "nextStatement"
            )
            : null;

        mColor = parseColour(
            warningPrefix, 
            JSONNode.Parse(mJson)
            );
        mInputsInlineDefault = parseInputsInline(
            warningPrefix, 
            JSONNode.Parse(mJson)
            );
        mMutatorName = rootNode["mutator"];
        mExtensionNames = parseExtensions(JSONNode.Parse(json));


        // Only args0 is stored and scanned here; the later argsN arrays are read by
        // createInputList.
        args = rootNode["args0"].AsArray;

        ParseArguments(rootNode["args0"].AsArray);
    }

    /// <summary>
    /// Walks args0 and builds a Field for each entry with a field type; for dropdowns it also adds
    /// an InputGroup whose name and value come from the options array. Entries that are not fields,
    /// such as inputs, are ignored.
    /// </summary>
    private void ParseArguments(JSONArray argsArray) {
       
            List<Field> fields = new List<Field>();
            BlockFactory factory = new BlockFactory();

        for (var i = 0; i < argsArray.Count; i++) {
            if (Field.isFieldType(argsArray[i]["type"])) {
                fields.Add(factory.loadFieldFromJson(argsArray[i]["type"], argsArray[i].AsObject));

                if ( argsArray[i]["type"] == "field_dropdown") {
                   

                    JSONArray options = argsArray[i]["options"].AsArray;
                    
                    string name = options[0][0];
                    string value = options[0][1];
                    Fields fieldS = new Fields(name, value); // name, value


                    InputGroup group = new InputGroup(fieldS, null);
                    inGroups.Add(group);

                }

                // fields_old ends up as the same list object built in this method.
                fields_old = fields;
            }
        }

       

    }



    private static int parseColour(string warningPrefix, JSONNode json)
    {
        
        int colour = 0;

        if (!json["colour"].IsNull)
        {
            bool success = false;
            try
            {
                string colourValue = json["colour"];

                success = colour != -1;
            }
            catch (Exception)
            {
            }
            if (!success)
            {
                colour = 0;
            }
        }
        return colour;
    }

    /// <summary>
    /// Reads inputsInline as text and parses it with bool.TryParse: 'true' or 'True' gives true,
    /// while a missing or unparseable value leaves false.
    /// </summary>
    private static bool parseInputsInline(string warningPrefix, JSONNode json) {
        
        bool inputsInline = false;
        if (json["inputsInline"] != string.Empty) {
            try
            {
                bool.TryParse((string)json["inputsInline"], out inputsInline);
            }
            catch (Exception)
            {
            }
        }
        return inputsInline;

    }

    /**
     * Create a list of Inputs that describe the look of the block.
     * @param factory The factory to create fields with.
     * @return List of Inputs.
     */
    public List<Inputs> createInputList(BlockFactory factory)
    {
        // Each pass handles one messageN/argsN pair, counting from 0, and stops at the first N
        // whose key text is absent from the raw JSON, which is tested as a plain substring. Fields
        // collect until an input argument appears; that input is built with them and the list is
        // cleared. Any fields left at the end of a message become a dummy input aligned by
        // lastDummyAlignN.
        List<Inputs> inputs = new List<Inputs>();
        List<Field> fields = new List<Field>();
        int counter = 0;
        while (true)
        {
            string messageKey = "message" + counter;
            string argsKey = "args" + counter;
            string dummyAlignKey = "lastDummyAlign" + counter;

            if (mJson.Contains(messageKey) == false)
            {
                break;
            }
            string message = JSONNode.Parse(this.mJson)[messageKey];
            JSONNode argsNode = JSONNode.Parse(this.mJson);
            JSONArray args = argsNode[argsKey].AsArray;
           List<string> tokens = Block.tokenizeMessage(message);

            foreach (string token in tokens)
            {
                // A token that is exactly % followed by digits is an argument reference; '%1'
                // selects args[0].
                if (Regex.Match(token, @"^%\d+$").Success) {
                    int n = int.Parse(token.Substring(1));
                    

                    JSONObject element = null;
                    // If the lookup fails, the catch leaves element null and the token adds
                    // nothing.
                    try
                    {
                        element = args[n - 1].AsObject; // We start by storing the number
                                                                   // e.g. 4 from the key "%4" in n, then storing the element of the args in the JSON which is of that number.                        
                    }
                    catch (Exception) {
                      
                    }
                    // An entry of a known field or input type is used; otherwise its 'alt' object
                    // is tried next, until one matches or no alt remains.
                    while (element != null) {
                        string type = element["type"];
                        

                        if (Field.isFieldType(type))
                        {                                    
                            fields.Add(factory.loadFieldFromJson(mTypeName, element));                            
                            break;


                        }
                        else if (Inputs.isInputType(type))
                        {
                            Debug.Log("Is input type");
                            // The input takes the fields gathered since the previous input, and
                            // clearing the list afterwards starts the next row empty; for example,
                            // 'set %1 to %2' with a variable field and a value input gives one
                            // input holding both labels and the variable field.
                            Inputs input = Inputs.fromJson(element, fields);
                            fields.Clear();
                            inputs.Add(input);
                            break;
                        }


                        // Alt will be non-null if the key "alt" is found in the element, containing some
                        // data about alternatives. Alternatives being other types of blocks and inputs.
                        element = element["alt"].AsObject;
                    }

                }
                else
                {
                    // Not a field reference. Add in a label.
                    string label = token.Replace("%%", "%").Trim();
                    
                        // '%%' stands for a literal percent sign; tokens that are blank after
                        // trimming, such as those from double spaces, add no label.
                        if (label != string.Empty)
                        {
                        fields.Add(new FieldLabel(null, label));

                        }

                    }

            }




            // Make sure there are any remaining fields.
            if (fields.Count != 0)
            {
                // Trailing fields with no input after them go into a dummy input aligned by this
                // message's lastDummyAlignN value.
                string lastDummyAlign = JSONNode.Parse(this.mJson)[dummyAlignKey];

                Inputs input = new Inputs.InputDummy(null, fields, lastDummyAlign);
                inputs.Add(input);

                fields.Clear();
            }

            counter++;
        }
        // The result is also kept in ipts, and each call rebuilds it from the JSON.
        ipts = inputs;
        return inputs;
    }

    /// <summary>
    /// An absent or empty extensions entry gives an empty list, an array gives its entries as
    /// strings in order, and any other shape gives null.
    /// </summary>
    private List<string> parseExtensions(JSONNode json)
    {
        if(json["extensions"].Value == string.Empty && !(json["extensions"] is JSONArray)) {
            return new List<string>();
        }



        object node = json["extensions"];
        var arrayNode = node as JSONArray;
        if (arrayNode != null)
        {
            var arrayNodeSize = arrayNode.Count;
            var outList = new List<string>(arrayNodeSize);
            for (int i = 0; i < arrayNodeSize; ++i)
            {
                // Need to cast to a string explicitly
                outList.Add((string)arrayNode[i]);

            }
            return outList;
        }
        else if (node is string)
        {
            return null;
        }
        else
        {
            return null;
        }
    }
}
