/*
 * Pairs an input name with its child block and shadow block.
 */
using UnityEngine;

public class InputValue {
	public string mName;
	
	public Block mChild;
	
	public Block mShadow;
	
	public InputValue(string name, Block child, Block shadow){
		mName = name;
		mChild = child;
		mShadow = shadow;
	}
}
