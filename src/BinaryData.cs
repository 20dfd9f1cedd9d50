/*
 * Bundles a byte array with its file name and memeType string; the constructor sets all three, and
 * the public fields can still be changed later.
 */
using UnityEngine;

/// <summary>
///  Class defiantion for serialization and deserialization of picture file from Cam and sent to 
///  drive.
/// </summary>
public class BinaryData
{
    public byte[] bytes;
    public string fileName;
    public string memeType;

    public BinaryData(byte[] bytes, string fileName, string memeType)
    {
        this.bytes = bytes;
        this.fileName = fileName;
        this.memeType = memeType;
    }

}
