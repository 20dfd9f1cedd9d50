/*
 * Plays the splash logo animation and, 3.25 seconds after start, loads the BotSelection scene. The
 * logo, triangle and text first jump to offset positions and fade out almost at once. They then
 * ease into their resting positions while fading in, in two staggered waves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// This Script shows the splash logo animation and then loads the robot selection scene
/// </summary>
public class LoadPanel : MonoBehaviour
{
	public RectTransform belletixLogo;
	public RectTransform triangle;
	public RectTransform glow;
	public RectTransform eIText;


    private static Action dj = null;
    
    // Use this for initialization
    void Start ()
    {
		showLogoAnimation();

        LeanTween.delayedCall(3.25f, () =>
        {
            SceneManager.LoadScene("BotSelection");
        });
    }

    public void showLogoAnimation()
    {


		// Each starting offset is undone by a later move: the logo rises from y -10 to 0, the
		// triangle drops from y 30 to 20, the glow drops from y 250 to 80, and the text rises from
		// y -40 to -32.
		belletixLogo.anchoredPosition = new Vector2 (0f, -10f);
		LeanTween.alpha(belletixLogo, 0.0f, .010f).setEase(LeanTweenType.easeInOutQuad);
		triangle.anchoredPosition = new Vector2 (70f,30f);
		LeanTween.alpha(triangle, 0.0f, .010f).setEase(LeanTweenType.easeInOutQuad);
		glow.anchoredPosition = new Vector2 (60,250);
		eIText.anchoredPosition = new Vector2 (0f,-40f);
		LeanTween.alpha(eIText, 0.0f, .010f).setEase(LeanTweenType.easeInOutQuad);

		float delay = 0.75f;
		LeanTween.alpha (belletixLogo, 1f, 1f).setEase (LeanTweenType.easeInOutQuad).setDelay (delay);
		LeanTween.move(belletixLogo,new Vector2(0,0),1f).setEase(LeanTweenType.easeInOutQuad).setDelay(delay);

		// The second wave starts at 1.15 s, so the text finishes at 1.85 s and the logo at 1.75 s,
		// both before the scene load at 3.25 s.
		delay += 0.4f;
		LeanTween.alpha(triangle, 1f, 0.5f).setEase(LeanTweenType.easeInOutQuad).setDelay(delay);
		LeanTween.move(triangle,new Vector2(70,20),0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
		LeanTween.move(glow,new Vector2(60,80),0.5f).setEase(LeanTweenType.easeInOutQuad).setDelay(delay);

		LeanTween.alpha(eIText, 1f, 0.7f).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
		LeanTween.move(eIText,new Vector2(0,-32),0.7f).setEase(LeanTweenType.easeInOutQuad).setDelay(delay);
    }
}
