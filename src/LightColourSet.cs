/*
 * Colour picker for a single block. setForColour opens the panel and loads the block's option
 * list, current field name, value and colour. selectColour stages a choice when a swatch is
 * clicked. SetPressed writes the staged values into the block's first input field and its "color"
 * child image, then hides this panel and fillrect. selectColour reads jarray, which only
 * setForColour assigns, so a picker must be opened through setForColour first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LightColourSet : MonoBehaviour
{
    private static LightColourSet _instance; 
    public static LightColourSet Instance { get { return _instance; } }


    public BlockData bColour;

    public Transform selection;

    private Color selectedColour;

    String fieldName, fieldValue;

    MenuManager m_menuMgr;

    SimpleJSON.JSONArray jarray, colArray;

    void Awake()
    {
        _instance = this;
        selectedColour = Color.red;

        m_menuMgr = MenuManager.Instance;
    }

    void OnEnable()
    {
        selection.gameObject.SetActive(false);
    }

    public void selectColour(GameObject col)
    {
        selection.gameObject.SetActive(true);
        // Each option is an array: entry 1 is compared with the swatch's name and entry 0 becomes
        // the field name. If nothing matches, the marker still shows but the staged values stay as
        // they were.
        for (int i=0;i<jarray.Count;i++)
        {
            if (jarray[i][1] == col.name)
            {
                print("Setting Colour"+col.name);
                fieldName = jarray[i][0];
                fieldValue = col.name;
                selectedColour = col.GetComponent<Image>().color;

                selection.position = col.transform.position;
                selection.GetComponent<Image>().color = selectedColour;
            }
        }
    }

    public void SetPressed()
    {
        bColour.mBlock.inputGroup[0].field.name = fieldName;
        bColour.mBlock.inputGroup[0].field.value = fieldValue;
        // The swatch image is found by the child named "color"; a block without that child throws
        // here.
        bColour.trans.Find("color").GetComponent<Image>().color = selectedColour;
        gameObject.SetActive(false);
        m_menuMgr.fillrect.SetActive(false);
    }

    

    public void setForColour(BlockData bdata)
    {
        gameObject.SetActive(true);
        bColour = bdata;
        jarray = bColour.mBlockDefinition.args[0]["options"].AsArray;
        fieldName = bColour.mBlock.inputGroup[0].field.name;
        fieldValue = bColour.mBlock.inputGroup[0].field.value;
        selectedColour = bColour.trans.Find("color").GetComponent<Image>().color;
    }
}
