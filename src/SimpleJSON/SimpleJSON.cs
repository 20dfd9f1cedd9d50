/*
 * Declares SimpleJSON node kinds, numbered explicitly from 1, and its compact or indented text
 * modes.
 */
using System;
using UnityEngine;
namespace SimpleJSON
{
    public enum JSONNodeType
    {
        Array = 1,
        Object = 2,
        String = 3,
        Number = 4,
        NullValue = 5,
        Boolean = 6,
        None = 7
    }
    public enum JSONTextMode
    {
        Compact,
        Indent
    }
}
