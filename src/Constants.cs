/*
 * Holds shared string constants; being const, they are read through the class name, so no instance
 * of this MonoBehaviour is needed.
 */
using UnityEngine;

public class Constants : MonoBehaviour {

	public const string PLAY_OR_SELECTION = "sdf";
	public const string REWIND_OR_BACK = "Rewind, Back_SFX_Converted_Compressed";
	public const string STOP_OR_PAUSE = "Stop, Pause_SFX_Converted_Compressed";

	public const string PAGE_TURN = "Page_Turn_SFX_Converted_Compressed";
	public const string AMBIENT_SOUND_1 = "AmbientSound1";
	public const string AMBIENT_SOUND_2 = "AmbientSound2";
	/// <summary>
	/// These are only strings here, so any store or lookup made with them must use exactly this
	/// text.
	/// </summary>
	public const string CLIP_VOL = "clipvol";
	public const string AMB_VOL = "ambvol";

	public const string SESSION_PLAYED_COUNT = "Number of times Played";
	public const string DURATION = "Time spent in game";
	public const string TOTAL_QUES = "TotalAsked";



}
