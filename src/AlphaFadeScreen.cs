/*
 * Fades a CanvasGroup from fully transparent to opaque over fadeInDuration seconds, starting when
 * the object starts, with a coroutine that steps once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlphaFadeScreen : MonoBehaviour {
    public float fadeInDuration;
    CanvasGroup cg;
    float alpha;
    void Start()
    {
        cg = GetComponent<CanvasGroup>();
        alpha = 0;
        cg.alpha = alpha;
        StartCoroutine(FadeInCanvas());
    }

    IEnumerator FadeInCanvas()
    {
        float t = 0.0f; // Init
        while (t < fadeInDuration)
        {
            t += Time.deltaTime;
            alpha = Mathf.Lerp(0, 1, t / fadeInDuration);
            cg.alpha = alpha;
            yield return null;
        }
        // With a zero or negative fadeInDuration the loop never runs, and this line shows the
        // canvas at once.
        cg.alpha = 1;
    }
}
