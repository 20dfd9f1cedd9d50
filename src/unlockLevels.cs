/*
 * An Inspector context-menu tool that marks chapters 1 to chapter, and levels 1 to level within
 * each, as unlocked by writing 1 to PlayerPrefs keys.
 */
using UnityEngine;

public class unlockLevels : MonoBehaviour {
    public int chapter;
    public int level;
	// Use this for initialization
	void Start () {
		
	}
	
    [ContextMenu("Unlock Chapters and Levels")]
    public void UnlockChaptersAndLevels()
    {
        for (int i = 1; i <= chapter; i++)
        {
            string cur_chapter_key = "CH_" + i.ToString();
            PlayerPrefs.SetInt(cur_chapter_key, 1);
            for (int j = 1; j <= level; j++)
            {
                // Keys have no separator after the chapter number, so chapter 2, level 3 gives
                // "CH_2LVL_3". Zero or negative counts write nothing.
                string lvl_key = "CH_" + i.ToString() + "LVL_" + j.ToString();
                print(lvl_key);
                PlayerPrefs.SetInt(lvl_key, 1);
            }
        }
    }

    void MasterUnlock()
    {
        for (int i = 1; i <= chapter; i++)
        {
            string cur_chapter_key = "CH_" + i.ToString();
            PlayerPrefs.SetInt(cur_chapter_key, 1);
            for (int j = 1; j <= level; j++)
            {
                string lvl_key = "CH_" + i.ToString() + "LVL_" + j.ToString();
                print(lvl_key);
                PlayerPrefs.SetInt(lvl_key, 1);

            }
        }
    }
}
