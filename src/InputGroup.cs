/*
 * Pairs a field with a block input, so serialize writes either one per group.
 */
using blockly;
using UnityEngine;


public class InputGroup {

    public Fields field;
    public Block_Inputs blockInputs;

    public InputGroup(Fields f, Block_Inputs bi) {
        this.field = f;
        this.blockInputs = bi;
    }
}
