/// <summary>
/// Serializable motion step made of linear and angular values, a time and a type, all set together
/// by the constructor.
/// </summary>
[System.Serializable]
public class MotionFrame {
	public int linear;
	public int angular;
	public int time;
	public int type;

    public MotionFrame(int li, int ang, int t, int typ)
    {
        linear = li;
        angular = ang;
        time = t;
        type = typ;
    }
}
