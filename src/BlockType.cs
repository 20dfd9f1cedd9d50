/*
 * Declares the BlockType enum with statement, boolean and loop kinds.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public enum BlockType {Statement, Boolean,Loop}
