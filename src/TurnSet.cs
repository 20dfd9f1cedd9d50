/*
 * Runs a popup that edits the two dropdown fields of a turn-style block, stored in inputGroup 0
 * and 1. SetMoveOrTurn must be called before the other methods. It reads [label, value] option
 * lists from definition args 0 and 1, fills both dropdowns, preselects the options matching the
 * current field values and enables each dropdown by its field's editability. The dropdown
 * callbacks keep the chosen label and value. AssignMoveOrTurn copies them onto the block's texts
 * and fields and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class TurnSet : MonoBehaviour
{
    private static TurnSet _instance;
    public Dropdown dirDropdown;
    public Dropdown stepDropdown;
    public BlockData MoveOrTurn;
    public JSONArray dirArray;
    public JSONArray stepArray;
    public Text blockdir, blockstep;
    private string selectedDir, selectedStep;
    private string dirvalue, stepvalue;
    /// <summary>
    /// Matching option indexes. They keep their old values when no option matches the block.
    /// </summary>
    int fetchedDir, fetchedStep;
    public static TurnSet Instance {
        get {
            return _instance;
        }

    }
    private void Awake()
    {
        _instance = this;
    }

    public void dropDownMoveOrTurn(int option)
    {
        // The index follows dirArray order, because the dropdown is filled in that order. [0] is
        // the shown label and [1] the stored value.
        selectedDir = dirArray[option][0];
        dirvalue = dirArray[option][1];
    }

    public void dropDownStepOrDegree(int option)
    {
        selectedStep = stepArray[option][0];
        stepvalue = stepArray[option][1];
    }
    public void SetMoveOrTurn(BlockData bdata)
    {
        MoveOrTurn = bdata;
        // Dropdowns for locked fields are disabled. disableArrow hides their arrows to match.
        dirDropdown.enabled = (MoveOrTurn.mBlock.inputGroup[0].field.isEditable) ? true : false;
        stepDropdown.enabled = (MoveOrTurn.mBlock.inputGroup[1].field.isEditable) ? true : false;
        disableArrow();
        // The same child paths as the move popup are used to find the block's labels.
        blockdir = bdata.trans.Find("MoveType/Text").GetComponent<Text>();
        blockstep = bdata.trans.Find("MoveSteps/Text").GetComponent<Text>();
        dirArray = bdata.mBlockDefinition.args[0]["options"].AsArray;
        stepArray = bdata.mBlockDefinition.args[1]["options"].AsArray;
        List<string> opt = new List<string>();
        List<string> stepopt = new List<string>();

        for (int i = 0; i < dirArray.Count; i++)
        {
            string s = dirArray[i][0];
            string strvalue = dirArray[i][1];
            // Compares with the field's current value. A later duplicate overrides an earlier
            // match.
            if (MoveOrTurn.mBlock.inputGroup[0].field.value == strvalue) {
                fetchedDir = i;
            }
            opt.Add(s);
        }
        for (int i = 0; i < stepArray.Count; i++)
        {
            string s = stepArray[i][0];
            string strvalue = stepArray[i][1];
            if (MoveOrTurn.mBlock.inputGroup[1].field.value == strvalue) {
                fetchedStep = i;
            }
            stepopt.Add(s);
        }
        // Clears old options so those of a previously edited block don't remain.
        dirDropdown.options.Clear();
        dirDropdown.options.TrimExcess();
        stepDropdown.options.Clear();
        stepDropdown.options.TrimExcess();
        dirDropdown.AddOptions(opt);
        stepDropdown.AddOptions(stepopt);
        dirDropdown.RefreshShownValue();
        stepDropdown.RefreshShownValue();
        dirDropdown.value = fetchedDir;
        stepDropdown.value = fetchedStep;
        // Set here too, since assigning an unchanged dropdown value raises no change callback.
        selectedDir = dirArray[fetchedDir][0];
        dirvalue = dirArray[fetchedDir][1];
        selectedStep = stepArray[fetchedStep][0];
        stepvalue = stepArray[fetchedStep][1];
    }

    /// <summary>
    /// Commits both selections to the block, then hides the overlay and this popup.
    /// </summary>
    public void AssignMoveOrTurn() {
        blockdir.text = selectedDir;
        blockstep.text = selectedStep;
        MoveOrTurn.mBlock.inputGroup[0].field.value = dirvalue;
        MoveOrTurn.mBlock.inputGroup[1].field.value = stepvalue;
        MenuManager.Instance.fillrect.SetActive(false);
        this.gameObject.SetActive(false);
    }

    private void disableArrow() {
        stepDropdown.transform.Find("Arrow").gameObject.SetActive(stepDropdown.enabled);
        dirDropdown.transform.Find("Arrow").gameObject.SetActive(dirDropdown.enabled);
    }

     
}
