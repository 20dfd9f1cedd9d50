// Stand-in for the LeanTween plug-in: alpha/move/moveLocalX tweens and delayed calls driven by engine frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad }

/// <summary>
/// One tween or delayed call. After its delay (scaled time) it reads its start value, then moves
/// linearly to the end value over its time, sets the end value exactly and calls its on-complete
/// action. A tween whose target is destroyed stops silently.
/// </summary>
public class LTDescr
{
    internal bool hasTarget;
    internal UnityEngine.Object target;
    internal float time;
    internal float delay;
    internal float elapsed;
    internal bool started;
    internal LeanTweenType tweenType = LeanTweenType.linear;
    internal Action begin;
    internal Action<float> apply;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { tweenType = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// <summary>Advances by one frame; returns true when finished.</summary>
    internal bool Step(float dt)
    {
        if (hasTarget && target == null) return true;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
        }
        if (!started)
        {
            started = true;
            if (begin != null) begin();
        }
        elapsed += dt;
        float t = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
        if (apply != null) apply(t);
        if (t < 1f) return false;
        if (onComplete != null) onComplete();
        return true;
    }
}

public class LeanTween
{
    private static readonly List<LTDescr> running = new List<LTDescr>();

    static LeanTween()
    {
        EngineHost.OnReset += () => running.Clear();
    }

    private static LTDescr Add(UnityEngine.Object target, float time, Action begin, Action<float> apply)
    {
        var d = new LTDescr { hasTarget = !ReferenceEquals(target, null), target = target, time = time, begin = begin, apply = apply };
        running.Add(d);
        EngineHost.OnFrame -= Tick;
        EngineHost.OnFrame += Tick;
        return d;
    }

    private static void Tick()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in running.ToArray())
        {
            try
            {
                if (d.Step(dt)) running.Remove(d);
            }
            catch (Exception e)
            {
                running.Remove(d);
                Debug.LogError(e);
            }
        }
    }

    private static float Lerp(float a, float b, float t) { return t >= 1f ? b : a + (b - a) * t; }

    /// <summary>Fades the object's CanvasGroup if it has one, else its Graphic's colour alpha.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        float from = 1f;
        CanvasGroup group = null;
        Graphic graphic = null;
        return Add(rectTrans, time, () =>
        {
            group = rectTrans.GetComponent<CanvasGroup>();
            graphic = rectTrans.GetComponent<Graphic>();
            if (group != null) from = group.alpha;
            else if (graphic != null) from = graphic.color.a;
        }, t =>
        {
            float a = Lerp(from, to, t);
            if (group != null) group.alpha = a;
            else if (graphic != null)
            {
                Color c = graphic.color;
                c.a = a;
                graphic.color = c;
            }
        });
    }

    /// <summary>Moves the anchored position to (to.x, to.y).</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector2 from = Vector2.zero;
        return Add(rectTrans, time, () => from = rectTrans.anchoredPosition,
            t => rectTrans.anchoredPosition = new Vector2(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t)));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        Transform tr = gameObject.transform;
        return Add(gameObject, time, () => from = tr.localPosition.x, t =>
        {
            Vector3 p = tr.localPosition;
            tr.localPosition = new Vector3(Lerp(from, to, t), p.y, p.z);
        });
    }

    /// <summary>Calls the action once that much scaled time has passed.</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr d = Add(null, 0f, null, null);
        d.delay = delayTime;
        d.onComplete = callback;
        return d;
    }
}
