/*
 * Serializable data for speech messages: each TTSFrame carries a text string with its length, id
 * and time, and TTSMsg gathers header fields, raw bytes and a list of frames.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TTSFrame
{
    public string data;
    public int length;
    public int id;
    public int time;
}

[System.Serializable]
public class TTSMsg
{
    //Message format
    //HEADER|TYPE|BODY|SIZE
    public int type; //Duplicate variable 
    public int size; //Full size
    public int loop;
    public byte[] data;

    public int seqCount;
    public List<TTSFrame> seq= new List<TTSFrame>();
}
