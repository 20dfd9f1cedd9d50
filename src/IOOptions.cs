using UnityEngine;

public class IOOptions : MonoBehaviour {
//	/**
//	 * Creates an IOOptions object with the given parameters.
//	 * 
//	 * @param includeChildren
//	 *            boolean indicating if the output should contain block children, not
//	 *            just the root.
//	 * @param includeIds
//	 *            boolean indicating if the output should contain block IDs.
//	 */

	protected 	bool mIncludeChildren;
	 protected bool mIncludeIds;

	private IOOptions( bool  includeChildren, bool includeIds) {
		mIncludeChildren = includeChildren;
		mIncludeIds = includeIds;
	}
	/** Description of the entire workspace tree, as XML. */
	public static IOOptions WRITE_ALL_DATA = new IOOptions(true, true);

	/** Description of the entire workspace tree, excluding IDs. */
	public static IOOptions WRITE_ALL_BLOCKS_WITHOUT_ID = new IOOptions(true, false);

	/** Root block only, no children, without IDs. */
	public static IOOptions WRITE_ROOT_ONLY_WITHOUT_ID = new IOOptions(false, false);

	 /**
	 * @return boolean indicating if the output should contain block children, not
	 *         just the root.
	 */
	public bool isBlockChildWritten() {
		return mIncludeChildren;
	}

	/**
	 * @return boolean indicating if the output should contain block IDs.
	 */
	public bool isBlockIdWritten() {
		return mIncludeIds;
	}
}
