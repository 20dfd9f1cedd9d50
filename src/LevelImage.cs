/*
 * Holds the shared level, chapter and star sprites behind a static Instance that Awake sets, so
 * the last instance to wake is the one used.
 */
using UnityEngine;

public class LevelImage : MonoBehaviour
{

	private static LevelImage _instance;
    
	public Sprite levelUnlocked, levelLocked, chapterUnlocked, chapterLocked, starOn, StarOff;

	public static LevelImage Instance { get { return _instance; } }
	// Use this for initialization
	void Awake ()
	{
		_instance = this;
	}
	
}
