/*
 * Holds one serializable audio frame; the constructor records the string, its character length, an
 * id (default 0) and a time (default 1).
 */
using UnityEngine;

[System.Serializable]
public class AudioFrame
{
    public AudioFrame(string d, int t = 1, int _id = 0)
    {
        data = d;
        length = d.Length;
        id = _id;
        time = t;
    }
    public string data;
    public int length;
    public int id;
    public int time;
}
