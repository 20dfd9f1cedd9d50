/*
 * Serializable image command that ImagePlay sends as JSON, with frames in seq, each giving a frame
 * index, rate and id.
 */
using System.Collections.Generic;

[System.Serializable]
public class ImageMsg  {
	public int type;
	public int size;
	public int imagetype;
	public int loop;
	public int seqCount;
	public List<ImgFrame> seq = new List<ImgFrame>();
}

[System.Serializable]
public class ImgFrame
{
	public int frame;
	public int rate;
	public int id;
}
