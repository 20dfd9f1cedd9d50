/*
 * Edits a block's colour (inputGroup 0, definition arg 0) and pattern (inputGroup 1, arg 1)
 * through a popup of colour swatches and a dropdown. setBlockForPattern must run first. It loads
 * the current values and option lists, fills the dropdown, highlights the current swatch, tints
 * the block and locks the dropdown if its field isn't editable. Swatch clicks go to SetColour and
 * dropdown changes to SetPattertValue, and both only update pending values. SetValues writes the
 * names, values, tint and label to the block and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class patternSet : MonoBehaviour
{
    private static patternSet _instance;
    public Dropdown patterDropDown;
    public BlockData patternBlock;
    public Transform selection;
    private string patternVal,colourVal;
    private string patternXMLvalue;
    public Text patternText;
    Color col;
    public JSONArray jarray;
    public JSONArray colArray;
    public static patternSet Instance
    {
        get
        {
            return _instance;
        }
    }
    private void Awake()
    {
        _instance = this;
        // Label used by SetValues until a pattern is picked from the dropdown.
        patternVal = "Solid";
    }


    public void SetValues()
    {
        // The field names are set to COLOR and PATTERN each time values are written.
        patternBlock.mBlock.inputGroup[0].field.name = "COLOR";
        patternBlock.mBlock.inputGroup[0].field.value = colourVal;
        patternBlock.mBlock.inputGroup[1].field.name = "PATTERN";
        patternBlock.mBlock.inputGroup[1].field.value = patternXMLvalue;
        patternBlock.trans.Find("color").GetComponent<Image>().color = col;
        patternText.text = patternVal;
        this.gameObject.SetActive(false);
        MenuManager.Instance.fillrect.SetActive(false);
    }

    public void SetColour(GameObject g)
    {
        // Clicks are ignored while the colour field is locked.
        if (!patternBlock.mBlock.inputGroup[0].field.isEditable) return;
        // The tint is taken from the swatch before matching. The stored value and the highlight
        // change only if the swatch's GameObject name equals an option value.
        col = g.GetComponent<Image>().color;
        for (int i = 0; i < colArray.Count; i++)
        {
            if (colArray[i][1] == g.name)
            {
                colourVal = g.name;
                selection.gameObject.SetActive(true);
                selection.position = g.transform.position;
                selection.GetComponent<Image>().color = col;
            }
        }
    }

    public void SetPattertValue(int i)
    {
        // The label comes from the dropdown and the value from the same index in jarray.
        patternVal = patterDropDown.options[i].text;
        patternXMLvalue = jarray[i][1];
        print("XML pattern = " + patternXMLvalue);
    }

    public void setBlockForPattern(BlockData bdata)
    {
        patternBlock = bdata;
        patternText = patternBlock.trans.Find("Pattern/patternText").GetComponent<Text>();
        // The label shows the stored value in title case, for example "DOTTED" becomes "Dotted".
        patternText.text = ToTitleCase(bdata.mBlock.inputGroup[1].field.value);
        patternXMLvalue = patternBlock.mBlock.inputGroup[1].field.value;
        colourVal = patternBlock.mBlock.inputGroup[0].field.value;
        print("Default Colour Value " + colourVal);
        colArray = bdata.mBlockDefinition.args[0]["options"].AsArray;
        jarray = bdata.mBlockDefinition.args[1]["options"].AsArray;
        SetPatternDropDown(jarray);
        setInitColour(colourVal);
        // getJarrayIndex gives -1 when the stored value is not among the options.
        patterDropDown.value = getJarrayIndex(jarray, patternXMLvalue);
        if (!patternBlock.mBlock.inputGroup[1].field.isEditable)
        {
            patterDropDown.enabled = false;
            patterDropDown.transform.FindChild("Arrow").gameObject.SetActive(false);
        }
        else
        {
            patterDropDown.enabled = true;
            patterDropDown.transform.FindChild("Arrow").gameObject.SetActive(true);
        }
    }

    void SetPatternDropDown(JSONArray j)
    {
        List<string> opt = new List<string>();

        for (int i = 0; i < j.Count; i++)
        {
            opt.Add(j[i][0]);

        }
        patterDropDown.options.Clear();
        patterDropDown.options.TrimExcess();
        patterDropDown.AddOptions(opt);
    }

    void setInitColour(string c)
    {
        // A name not listed here leaves col as it was, from the earlier colour.
        switch (c)
        {
            case "white":
                col = Color.white;
                break;
            case "blue":
                col = new Color(0.23137255f, 0.5568628f, 1, 1);
                break;
            case "orange":
                col = new Color(1, 0.60784316f, 0.22745098f, 1);
                break;
            case "pink":
                col = new Color(1, 0.27f, 0.623f, 1);
                break;
            case "yellow":
                col = new Color(1, 0.9607843f, 0, 1);
                break;
            case "red":
                col = new Color(1, 0.20784314f, 0.20784314f, 1);
                break;
            case "green":
                col = new Color(0.5882353f, 1, 0, 1);
                break;
            case "purple":
                col = new Color(0.698f, 0.211f, 1, 1);
                break;
            case "darkblue":
                col = Color.blue;
                break;

        }
        for (int i = 0; i < colArray.Count; i++)
        {
            if (colArray[i][1] == c)
            {
                // Each swatch is a child under Panel named after its option value.
                GameObject g = transform.Find("Panel/" + c).gameObject;
                selection.gameObject.SetActive(true);
                selection.position = g.transform.position;
                selection.GetComponent<Image>().color = col;
            }
        }

        // Tints the block right away, before SetValues runs.
        patternBlock.trans.Find("color").GetComponent<Image>().color = col;
    }
    public string ToTitleCase(string str)
    {
        return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());
    }

    /// <summary>
    /// Returns the index of the last entry whose value equals val, or -1 if none does.
    /// </summary>
    int getJarrayIndex(JSONArray jArry, string val)
    {
        int res = -1;
        for (int i = 0; i < jArry.Count; i++)
        {
            if (jArry[i][1] == val)
            {
                res = i;
            }
        }
        return res;
    }
}
