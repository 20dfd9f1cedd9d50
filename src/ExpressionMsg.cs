/// <summary>
/// Groups the channels of one expression, parsed from JSON by ExpressionPlay, into image, RGB,
/// motion, TTS, audio and delay parts.
/// </summary>
[System.Serializable]
public class ExpressionMsg
{
    public ImageMsg ix;
    public RGBMsg rx;
    public MotionMsg mx;
    public TTSMsg tx;
    public AudioMsg ax;
    public DelayMessage dx;
}
