/*
 * Serializable enum of four kinds a block input or output carries.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum InOutType{ 
	Statement,
	Boolean,
	Number,
	Color
}
