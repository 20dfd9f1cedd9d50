/*
 * Keeps one scene-surviving component that holds TextAsset references to expression data for many
 * game moments, plus the flip sequences and a fixed digit order. Instance returns the cached
 * component, or else finds one in the scene, or else builds a new GameObject with one. Start then
 * marks it DontDestroyOnLoad so the references survive scene loads. Other code reads the assets
 * and FLIP_NUMBERS through Instance.
 */
using UnityEngine;

public class Expressions : MonoBehaviour {

    public TextAsset spalsh;
    public TextAsset mainMenu;
    public TextAsset practiceMode;
    public TextAsset bothTeams;
    public TextAsset enterWorldCup;
    public TextAsset enterWorldCup_NoTTS;
    public TextAsset playerTeamSelected;
    public TextAsset worldCupFinal;
    public TextAsset worldCupSemi;
    public TextAsset enterQuickPlay;
    public TextAsset tossSelect;
    public TextAsset tossResult;
    public TextAsset anyWin;
    public TextAsset worldcupWin;
    public TextAsset anyLoose;
    public TextAsset inGame;
    public TextAsset six1;
    public TextAsset six2;
    public TextAsset six3;
    public TextAsset six4;
    public TextAsset six5;
    public TextAsset four1;
    public TextAsset four2;
    public TextAsset four3;
    public TextAsset four4;
    public TextAsset trivia;
    public TextAsset googly;
    public TextAsset out1;
    public TextAsset out2;
    public TextAsset out3;
    public TextAsset out4;
    public TextAsset out5;
    public TextAsset oneRun;
    public TextAsset twoRun;
    public TextAsset threeRun;
    public TextAsset noRun;
    public TextAsset legBye;
    public TextAsset noBall;
    public TextAsset wideBall;
    public TextAsset startGame;
    public TextAsset bookFlip;
    public TextAsset bookFlipRgb;
    public TextAsset pausePanel;
    public TextAsset teaTime;
    public TextAsset nextOver;
    public TextAsset quitGame;
    public TextAsset motionNull;

    public TextAsset[] flipSequence;
    public TextAsset[] flipSequence_1;
    public TextAsset[] flipSequence_2;
    public TextAsset[] flipSequence_3;
    public TextAsset[] flipSequence_4;

    /// <summary>
    /// Holds each digit 0 to 9 exactly once, in a fixed order.
    /// </summary>
    private int[] flipNumbers = { 1, 2, 8, 3, 7, 4, 5, 6, 0, 9 };

    private static Expressions instance;
    public static Expressions Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed component as null, so a new
            // lookup happens after the cached one is destroyed.
            if( instance == null)
            {
                instance = FindObjectOfType<Expressions>();
                if (instance == null)
                {
                    // A component created here has every TextAsset field unassigned, since nothing
                    // in code sets them.
                    GameObject go = new GameObject("Expressions");
                    instance = go.AddComponent<Expressions>();
                }
            }

            return instance;
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Passing the component keeps its whole GameObject across scene loads.
        DontDestroyOnLoad(Instance);
	}

    public int[] FLIP_NUMBERS
    {
        // Returns the array itself, so a change made through it changes the order seen by every
        // caller.
        get
        {
            return flipNumbers;
        }
    }
}
