/*
 * Serializable holder for one motion message: header fields, raw data bytes, and an ordered list
 * of MotionFrame steps with a separate count.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MotionMsg
{
    //Message format
    //HEADER|TYPE|BODY|SIZE
    public int type;
    public int size;//MOTION TYPE+Loop+data size
    public int motion_type;
    public int loop;
    public byte[] data;

    public int seqCount;
    public List<MotionFrame> seq= new List<MotionFrame>();
}
