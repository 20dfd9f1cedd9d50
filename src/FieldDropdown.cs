/*
 * Holds a dropdown's option list and tracks the current choice by both index and option object.
 * Parsing builds the options from JSON pairs, and every option change goes through setOptions,
 * which keeps the selection valid by value or falls back to the first entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
public class FieldDropdown : Field {
		public Options mOptions;
		public Option mSelectedOption ;
		public int mSelectedIndex;

		public static FieldDropdown fromJson(JSONObject json) {
				string name = json["name"];
				if(name == string.Empty){
					Debug.Log("Name not found");
				}
				JSONArray optionsArray = json["options"].AsArray;
				 List<Option> options = null;
				if( (optionsArray )!= null)
				{
					 int length = (optionsArray == null) ? 0 : optionsArray.Count;
					options = new  List<Option>();
					for ( int i = 0; i < length; i++) {
							JSONArray option= null;
							try {
								option =  optionsArray[i].AsArray;
							} catch ( Exception e) {
								Debug.Log("Error reading dropdown options." + e);
							}
							


							// Entries that are not two-element arrays are skipped. The first
							// element becomes displayName and the second becomes value, so
							// ["Red","RED"] gives value "RED".
							if (option != null && option.Count==2) {
								try {
									string optionString= option[0].Value;
									string displayName = option[1].Value;
									options.Add( new Option( displayName, optionString));
								} catch ( Exception e) {
									Debug.Log("Error reading option values. " + e);
								}
					}
					}
				}
				return new FieldDropdown(name, new Options(options));
		}

		public FieldDropdown(string name):base(name, TYPE_DROPDOWN) {
			setOptions (new Options (new List<Option> ()));
		}

		public FieldDropdown(string name, Options options):base(name, TYPE_DROPDOWN) {
			setOptions( (options != null) ? options
							: new Options( new List<Option>()));
			// setSelectedIndex(0) inside setOptions changes nothing while mSelectedIndex is
			// already 0, so the first option is assigned here directly.
			if (options != null && options.mOptionList.Count > 0) {
				mSelectedIndex = 0;
				mSelectedOption = options.mOptionList[mSelectedIndex];
			}
		}

		/**
		 * Sets the list of choices displayed in the drop down menu.
		 * 
		 * @param options
		 */
		public void setOptions(Options options) {
			// Passing the same instance again leaves the selection untouched.
			if (mOptions == options) {
					return;
			}
			mOptions = options;
			if (options == null) {
					mSelectedIndex = -1;
					mSelectedOption = null;
			} else if (mSelectedOption == null) {
					// if no field was selected, default to first option
					setSelectedIndex(0);
			} else {
					setSelectedValue(mSelectedOption.value);
			}
			
		}

		public void setSelectedIndex(int index) {
			// An out-of-range index is only logged; the code below still runs when the index
			// differs from the current one.
			if (index < 0 || index >= mOptions.mOptionList.Count) {
						Debug.Log ("index ="+index);
							Debug.Log("Index must be between 0 and the number of options - 1");
			}
			if (mSelectedIndex != index) {
					 string oldSerializedValue = getSerializedValue();
					mSelectedIndex = index;
					mSelectedOption = mOptions.mOptionList[mSelectedIndex];
					string serializedValue = getSerializedValue();
			}
		}

		public void setSelectedValue( string newValue) {
			if (mOptions.mOptionList.Count == 0) {
					string oldSerializedValue = getSerializedValue();
					mSelectedIndex = -1;
					mSelectedOption = null;
			} else {
					// Matches by value; an unknown value selects index 0, so with values "A","B"
					// the value "C" selects "A".
					int index = mOptions.mOptionList.FindIndex( f=> f.value == newValue);
							if (index == -1){
									index = 0;
							}
				setSelectedIndex(index);
			}
		}

		public class Option {
				 public string value;
			public string displayName ;
			
			 public Option( string value, string displayName ){
					this.value = value;
					this.displayName = displayName;
				}
		}

		public class Options {
				/**
				 * A list of value/display tuples.
				 */
				 public List<Option> mOptionList = new List<Option>();

				/// <summary>
				/// Copies the given entries into this instance's own list.
				/// </summary>
				public Options( List<Option> options) {
						mOptionList.AddRange( options);
				}

				/**
				 * Finds the option at a given index. Useful for adapters.
				 */
				public Option getOptions(int index) {
						return mOptionList[index];
				}
		}

		public override string getSerializedValue() {
				return "";
		}
}
