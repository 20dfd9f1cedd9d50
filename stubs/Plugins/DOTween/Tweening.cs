// Stand-in for the DOTween plug-in (namespace DG.Tweening): linear tweens driven by engine frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, OutBounce, OutElastic }

    /// <summary>
    /// A running tween: on each engine frame after it is made it moves its value linearly (by
    /// scaled time) from the value found on its first frame to the end value, which it sets
    /// exactly at the end. Stops
    /// silently when its target is destroyed.
    /// </summary>
    public abstract class Tween
    {
        private static readonly List<Tween> running = new List<Tween>();

        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal Ease ease = Ease.Unset;

        internal abstract void Begin();
        internal abstract void Apply(float t);

        static Tween()
        {
            EngineHost.OnReset += () => running.Clear();
        }

        internal void Run()
        {
            running.Add(this);
            EngineHost.OnFrame -= Tick;
            EngineHost.OnFrame += Tick;
        }

        private static void Tick()
        {
            foreach (Tween tw in running.ToArray())
            {
                try
                {
                    if (tw.target == null) { running.Remove(tw); continue; }
                    if (!tw.started) { tw.started = true; tw.Begin(); }
                    tw.elapsed += Time.deltaTime;
                    float t = tw.duration <= 0f ? 1f : Math.Min(1f, tw.elapsed / tw.duration);
                    tw.Apply(t);
                    if (t >= 1f) running.Remove(tw);
                }
                catch (Exception e)
                {
                    running.Remove(tw);
                    Debug.LogError(e);
                }
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Action begin;
        private readonly Action<float> apply;
        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            Run();
        }
        internal override void Begin() { begin(); }
        internal override void Apply(float t) { apply(t); }
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }
        private static readonly System.Random random = new System.Random();

        /// <summary>A random offset up to strength that fades out, zero at t = 1.</summary>
        private static Vector3 Shake(float strength, float t)
        {
            if (t >= 1f) return Vector3.zero;
            float s = strength * (1f - t);
            return new Vector3((float)(random.NextDouble() * 2 - 1) * s, (float)(random.NextDouble() * 2 - 1) * s, 0f);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale,
                t => target.localScale = t >= 1f ? endValue : Lerp(from, endValue, t));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.x, t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(t >= 1f ? endValue : Lerp(from, endValue, t), p.y, p.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.y, t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, t >= 1f ? endValue : Lerp(from, endValue, t), p.z);
            });
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localPosition,
                t => target.localPosition = from + Shake(strength, t));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.y, t =>
            {
                float y = t >= 1f ? endValue : Lerp(from, endValue, t);
                if (snapping) y = (float)Math.Round(y);
                target.anchoredPosition = new Vector2(target.anchoredPosition.x, y);
            });
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f)
        {
            Vector2 from = Vector2.zero;
            return new Tweener(target, duration, () => from = target.anchoredPosition, t =>
            {
                Vector3 o = Shake(strength, t);
                target.anchoredPosition = new Vector2(from.x + o.x, from.y + o.y);
            });
        }
    }

    /// <summary>Eases are recorded and otherwise ignored: every tween runs linearly.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            return t;
        }
    }
}
