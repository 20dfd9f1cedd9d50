/*
 * Serializable data for light messages. RGBFrame holds one step's pattern, color, time, rate and
 * id behind plain get and set pairs. RGBMsg groups the header fields, raw bytes, a loop value and
 * an ordered list of those frames.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RGBFrame
{
    public int pattern;
    public int color;
    public int time;
    public int rate;
    public int id;

    public int getRate()
    {
        return rate;
    }

    public void setRate(int rate)
    {
        this.rate = rate;
    }

    public int getColor()
    {
        return color;
    }

    public void setColor(int color)
    {
        this.color = color;
    }

    public int getId()
    {
        return id;
    }

    public void setId(int id)
    {
        this.id = id;
    }


    public void setPattern(int f)
    {
        pattern = f;
    }
    public void setTime(int r)
    {
        time = r;
    }
    public int getPattern()
    {
        return pattern;
    }
    public int getTime()
    {
        return time;
    }
}

[System.Serializable]
public class RGBMsg
{
    //Message format
    //HEADER|TYPE|BODY|SIZE
    public int type; //Duplicate variable 
    public int size; //Full size
    public int loop;
    public byte[] data;

    public int seqCount;
    /// <summary>
    /// seqCount is a separate field, so nothing here keeps it equal to seq.Count; whoever fills the
    /// message must set both.
    /// </summary>
    public List<RGBFrame> seq= new List<RGBFrame>();
}
