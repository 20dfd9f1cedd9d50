/*
 * Shows coding progress. It sums the stars and extra credits saved in PlayerPrefs for every
 * chapter and level and turns them into two fractions. Two fill bars then animate from last run's
 * fractions to the new ones over two seconds. Awake reads the saved fractions before Start
 * overwrites them, so the bars grow from where they stopped last time. Each completed chapter also
 * gets a badge that pops in after the bars fill, once the scroll view has moved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// This Script To Handle The Process Bar Fill According To The Level Number
/// </summary>
public class CodingBarFill : MonoBehaviour
{
    public Image fillBar;
    public Image extraCreditBar;
    public RectTransform badgeParent;
    public RectTransform ph_parent;

    /// <summary>
    /// setBadge uses badgeParent's child at index chapter minus one, so badgeParent needs at least
    /// this many children.
    /// </summary>
    public int TOTAL_CHAPTERS;
    public int levelsInChapters;
    public int MaxStarsPerLevel; // max stars each level can have
    public Scrollbar scroll_;

    private float total_stars;
    private float total_obtainedStars;

    private float total_extraCredit;
    private float total_Obtained_ExtraCredit;

    string chapter_suffix;
    string level_suffix;
    string star_suffix;

    // Used to Fill The Bar in Animation
    public float prevPorgressPoint;
    public float prevCreditPoint;


    string progress_checkPoint = "code_bar_progress";
    string credit_checkPoint = "credit_bar_progress";


    void Awake()
    {

        // gets the previous Point Value of the progress Bar
        prevPorgressPoint = PlayerPrefs.HasKey(progress_checkPoint) ? PlayerPrefs.GetFloat(progress_checkPoint) : 0f;
        prevCreditPoint = PlayerPrefs.HasKey(credit_checkPoint) ? PlayerPrefs.GetFloat(credit_checkPoint) : 0f;
    }

    // Use this for initialization
    void Start()
    {

        
        chapter_suffix = "CH_";
        level_suffix = "LVL_";
        star_suffix = "StarCount";

        // assigns total no of coding stars.
        total_stars = TOTAL_CHAPTERS * levelsInChapters * MaxStarsPerLevel;
        total_obtainedStars = 0;


        // At most one extra credit per level is counted toward the total.
        total_extraCredit = TOTAL_CHAPTERS * levelsInChapters;
        total_Obtained_ExtraCredit = 0;


        // adds up the obtained stars and extra credits of every level in every chapter
        for (int j = 1; j <= TOTAL_CHAPTERS; j++)
        {
            for (int i = 1; i <= levelsInChapters; i++)
            {

                // For chapter 2, level 3 the keys are CH_2LVL_3StarCount and CH_2LVL_3EC; the
                // completion key is CH_2LVL_10 for every level of chapter 2.
                string playerPrefCurrentLevelName = chapter_suffix + j.ToString() + level_suffix + i.ToString() + star_suffix;
                string playerPrefCurrentLevelCompleted = chapter_suffix + j.ToString() + level_suffix + "10";
                string playerPrefCurrentLevelCredit = chapter_suffix + j.ToString() + level_suffix + i.ToString() + "EC";

                // GetInt returns 0 for a missing key, so an unfinished chapter starts no badge.
                int value = PlayerPrefs.GetInt(playerPrefCurrentLevelCompleted);
                if (value == 1)
                {
                    StartCoroutine(setBadge(j));
                }

                if (PlayerPrefs.HasKey(playerPrefCurrentLevelName))
                {
                    total_obtainedStars += PlayerPrefs.GetInt(playerPrefCurrentLevelName);

                }
                if (PlayerPrefs.HasKey(playerPrefCurrentLevelCredit))
                {
                    total_Obtained_ExtraCredit += PlayerPrefs.GetInt(playerPrefCurrentLevelCredit);

                }
            }
        }

        print("Total Obtained Stars = " + total_obtainedStars);


        float barFillPoint = total_obtainedStars / total_stars;
        float barFillPoint2 = total_Obtained_ExtraCredit / total_extraCredit;


        PlayerPrefs.SetFloat(progress_checkPoint, barFillPoint);
        PlayerPrefs.SetFloat(credit_checkPoint, barFillPoint2);

        // Both bar coroutines run side by side.
        StartCoroutine(fill(barFillPoint));

        StartCoroutine(fill2(barFillPoint2));
    }

    IEnumerator fill(float slider)
    {
        float t = 0;
        float imageFill = 0;
        // Mathf.Lerp clamps its fraction to 1, so after two seconds imageFill equals slider and
        // the loop ends. A target of 0 skips the loop and leaves the bar as it was.
        while (imageFill < slider)
        {
            t += Time.deltaTime;
            imageFill = Mathf.Lerp(prevPorgressPoint, slider, t / 2f);
            fillBar.fillAmount = imageFill;
            yield return null;
        }
    }

    IEnumerator fill2(float slider) // extra credit part
    {
        float t = 0;
        float imageFill = 0;
        while (imageFill < slider)
        {
            t += Time.deltaTime;
            imageFill = Mathf.Lerp(prevCreditPoint, slider, t / 2f);
            extraCreditBar.fillAmount = imageFill;
            yield return null;
        }
    }


    IEnumerator setBadge(int i)
    {
        // Scale zero hides the badge at once, until it pops in.
        RectTransform tr = badgeParent.GetChild(i - 1).GetComponent<RectTransform>();
        Vector3 Pos = tr.localPosition;
        tr.localScale = Vector3.zero;

        // The 2.1 second wait lets the two-second bar fill finish first.
        yield return new WaitForSeconds(2.1f);

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime;
            // SmoothStep takes the current value as its start each frame, so the scroll eases
            // toward 0.24 and lands on it once t reaches 1.
            scroll_.value = Mathf.SmoothStep(scroll_.value, 0.24f, t);
            yield return null;
        }

        tr.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        // After the image is made opaque white, DOTween scales the badge from zero to full size
        // over one second with a bounce.
        tr.DOScale(Vector3.one, 1f).SetEase(Ease.OutBounce, 0.2f, 0.5f);
        yield return new WaitForSeconds(1.1f);
        
    }
}
