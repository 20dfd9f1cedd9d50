/*
 * Serializable data holders for delay messages: a DelayMessage has a type, size, loop value, byte
 * payload and a DelayFrame list, and each DelayFrame starts with preset delay text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DelayFrame
{
	public string data;
	public int length;
	public int id;
	public int time;

	public DelayFrame()
	{
		data 	= "delay~2000";		
		// length matches data only as set here; a later change to data does not update it.
		length 	= data.Length;
		time 	= 0;

	}

}

[System.Serializable]
public class DelayMessage
{
	public int type ;
	public int size;
	public int loop;
	public byte[] data ;
	public int seqCount ;  // count Delay Frames.......
	public List<DelayFrame> seq ;



	public DelayMessage(){
		seqCount  = 0;
		loop      = 0;

		seq    	  = new List<DelayFrame>();
	}

}
