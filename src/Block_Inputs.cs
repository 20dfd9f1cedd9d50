/*
 * A named input whose type, 'value' or 'statement', chooses its XML element; serialize writes
 * nextBlock when it is set, otherwise the shadow.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using blockly;

[Serializable]
public class Block_Inputs {

    public string name;
    public string type;
    public Block nextBlock;
    public Block shadow;

    public Block_Inputs() {

    }

    public Block_Inputs(string name, string type, Block nextBlock, Block shadow) {
        this.name = name;
        this.type = type;
        this.nextBlock = nextBlock;
        this.shadow = shadow;

    }
}
