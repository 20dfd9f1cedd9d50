/*
 * Serializable audio command whose constructor defaults to type 12, size 0, loop 1 and seqCount 1;
 * ExpressionPlay plays only seq[0].data.
 */
using System.Collections.Generic;

[System.Serializable]
public class AudioMsg
{
    public AudioMsg(int typ = 12, int s = 0, int lp = 1, int sc = 1)
    {
        type = typ;
        size = s;
        loop = lp;
        seqCount = sc;
    }
    public int type;
    public int size;
    public int loop;
    public int seqCount;
    public List<AudioFrame> seq = new List<AudioFrame>();
}
