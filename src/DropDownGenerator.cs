/*
 * On click, opens the MenuManager menu that matches the parent block's mType, and types not listed
 * do nothing. The parent's BlockData is fetched in Awake, so this object must sit directly under a
 * block.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropDownGenerator : MonoBehaviour {

    public BlockData block;
    public string type;

    void Awake()
    {
        block = transform.parent.GetComponent<BlockData>();
    }

    static Dictionary<string, int> dl;
    public void OnClickThis()
    {
        switch (block.mBlock.mType)
        {
            case "light":
                MenuManager.Instance.OpenColourMenu(block);
                break;
			
			case "controls_repeat_ext":
				MenuManager.Instance.OpenLoopMenu(block);
			break;
			
			// Emoticon and sticker blocks share the expression menu.
			case "play_emoticons":
				MenuManager.Instance.OpenExpressionMenu(block);
			break;
			
			case "play_stickers":
				MenuManager.Instance.OpenExpressionMenu(block);
			break;

			case "light_pattern_color":
				MenuManager.Instance.OpenPattern(block);
			break;

			case "move":
				MenuManager.Instance.OpenMoveMenu(block);
			break;
			
			case "turn":
				MenuManager.Instance.OpenTurnMenu(block);
			break;
        }
    }
}
