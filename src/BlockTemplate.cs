using UnityEngine;
using blockly;
using System.Collections.Generic;
public class BlockTemplate  {
		public string mTypeName;

		// /** The type definition. */
		public BlockDefinition mDefinition;

		// /** The block this template was copied from. */
		public  Block mCopySource;

		// /** An optional string ID, (default: null) useful for debugging. */
		public string mId;

		// /** Workspace position (left, top), default: null */
		public WorkspacePoint mPosition;

		// /** Is a shadow? Default false */
		public bool mIsShadow;

		// /** Collapsed? Default false. */
		public bool mIsCollapsed;

		// /** Is deletable? */
		public bool mIsDeletable;

		// /** Disabled? */
		public bool mIsDisabled;

		// /** Is editable? */
		public bool mIsEditable;

		// /** Inline inputs? Default false */
		public bool mInlineInputs;

		// /** Move-able? */
		public bool mIsMovable;

		/** (Optional.) Comment string. */
		public string mCommentText;

		// /**
		//  * (Optional.) XML mutation content, which is loaded based on the block
		//  * type.
		//  */
		public string mMutation;

		// /** The block attached to the next connection. (Optional.) */
		public  Block mNextChild;

		// /** A shadow for the next connection. */
		public  Block mNextShadow;

		// /** A set of field names and values. (Optional.) */
		public List<FieldValue> mFieldValues;

		// /** Creates a builder object. */
		public  BlockTemplate() { /* no-op */ }

		public BlockTemplate(BlockTemplate src) {
				mTypeName = src.mTypeName;
				mDefinition = src.mDefinition;
				mCopySource = src.mCopySource;
				mPosition = src.mPosition;
				mMutation = src.mMutation;
				mNextChild = src.mNextChild;
				mNextShadow = src.mNextShadow;
				mId = src.mId;
				mIsShadow = src.mIsShadow;
				mIsCollapsed = src.mIsCollapsed;
				mIsDeletable = src.mIsDeletable;
				mIsDisabled = src.mIsDisabled;
				mIsEditable = src.mIsEditable;
				mInlineInputs = src.mInlineInputs;
				mIsMovable = src.mIsMovable;
				mCommentText = src.mCommentText;
				mFieldValues = src.mFieldValues == null ? null : new List<FieldValue>(src.mFieldValues);
		}
		public static string TAG = "BlockTemplate";

		public void applyMutableState(Block block) {
				block.mIsShadow = mIsShadow;
				if (mPosition != null) {
				}
				block.mCollapsed = mIsCollapsed;
				if (mCommentText != null) {
						block.mComment = mCommentText;
				}
				block.setDeletable(mIsDeletable);
				block.mDisabled = mIsDisabled;
				block.setEditable(mIsEditable);
				block.mInputsInline = mInlineInputs;
				block.setMovable(mIsMovable);
		}

		

		public BlockTemplate withFieldValue(string fieldName, string value) {
				if (mFieldValues == null) {
						mFieldValues = new List<FieldValue>();
				}
				mFieldValues.Add(new FieldValue(fieldName, value));
				return this;
		}

		public string toString(string nounPrefix) {
				string result = nounPrefix;
				if (mTypeName != null) {
						result += " \"" + mTypeName + "\"";
				} else if (mDefinition != null && mDefinition.mTypeName != null) {
						result += " \"" + mDefinition.mTypeName + "\"";
				}
				if (mId != null) {
						result += " (id=\"" + mId + "\")";
				}
				return result;
		}

		public BlockTemplate ofType(string definitionName) {
				mTypeName = definitionName;
				return this;
		}

		public BlockTemplate atPosition(float x, float y) {
					mPosition = new WorkspacePoint((int)x, (int)y);
				return this;
		}

		// /** A pair of strings, field name and value. */

		public class FieldValue {
			public string mName ;
			public string mValue ;

			public FieldValue(string name , string value) {
							mName = name;
							mValue = value;
					}
			
		}
}
