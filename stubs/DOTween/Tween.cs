// Stands in for DOTween (DG.Tweening): tweens, sequences, eases and the driver that advances them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Lacks DOTween's third loop type, Incremental; only Restart and Yoyo exist here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Holds only the Sine, Quad, Cubic, Expo, Elastic, Back and Bounce families. DOTween's Circ,
    /// Quart, Quint and Flash eases and its custom-curve ease are missing.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InExpo, OutExpo, InOutExpo, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public abstract class Tween
    {
        internal object target;
        internal string id;
        internal float duration, delay, delayElapsed, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, playPending = true, backwards, started, complete, autoKill = true, isRelative;
        internal Sequence owner;
        internal TweenCallback onStart, onPlay, onComplete, onKill, onRewind;

        internal float Full { get { return loops < 0 ? float.PositiveInfinity : loops * duration; } }

        // Captures the start values (first time the tween plays, after its delay).
        internal abstract void Startup();
        // Applies the eased fraction s of one loop.
        internal abstract void Evaluate(float s);

        internal virtual bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        // One frame of a top-level tween.
        internal void Update(float dt)
        {
            if (!playing) return;
            if (backwards ? elapsed <= 0 || !started : complete) { playing = false; return; }
            if (!backwards && delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            Begin();
            Goto(elapsed + (backwards ? -dt : dt));
        }

        internal void Begin()
        {
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            if (playPending) { playPending = false; onPlay?.Invoke(); }
        }

        // Moves to position `to` (0..loops*duration), applies the value and fires the callbacks.
        internal void Goto(float to)
        {
            float from = elapsed, full = Full;
            elapsed = to = Math.Clamp(to, 0, full);
            float s = 1;
            if (duration > 0)
            {
                int k = (int)(to / duration);
                if (loops > 0 && k >= loops) k = loops - 1;
                float t = to - k * duration;
                if (loopType == LoopType.Yoyo && k % 2 == 1) t = duration - t;
                s = EaseCurve.Evaluate(ease, t / duration);
            }
            Evaluate(s);
            if (to < full) complete = false;
            else if (!complete && to >= from)
            {
                complete = true;
                if (owner == null) playing = false;
                onComplete?.Invoke();
                if (autoKill && owner == null) Kill();
            }
            if (owner == null && backwards && to <= 0)
            {
                playing = false;
                if (from > 0) onRewind?.Invoke();
            }
        }

        internal virtual void Kill()
        {
            if (!active) return;
            active = playing = false;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        /// <summary>
        /// Play, PlayBackwards, Restart and Kill are internal members here. Outside this assembly
        /// they can't be called, unlike DOTween's public extension methods of the same names.
        /// </summary>
        internal void Play()
        {
            if (active && !playing) { playing = true; playPending = true; }
        }

        /// <summary>
        /// A void instance method here, where DOTween's Pause is an extension method that returns
        /// the tween so further calls can be chained.
        /// </summary>
        public void Pause() { playing = false; }

        internal void PlayBackwards() { backwards = true; Play(); }

        internal void Restart()
        {
            if (!active) return;
            backwards = false;
            delayElapsed = 0;
            if (started) Goto(0);
            playing = false;
            Play();
        }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        Action<float> apply;

        internal override void Startup() { apply = setup(); }
        internal override void Evaluate(float s) { apply(s); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        readonly List<float> starts = new List<float>();

        internal Sequence() { ease = Ease.Linear; }

        /// <summary>
        /// Accepts any tween at any time. DOTween refuses a tween already nested in another
        /// sequence, and any append after the sequence has started. This stub re-owns the tween
        /// even then, and the earlier sequence's list still holds it.
        /// </summary>
        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            t.owner = this;
            starts.Add(duration);
            items.Add(t);
            duration += t.delay + t.Full;
            return this;
        }

        internal override void Startup() { }

        float Local(int i, float time)
        {
            return Math.Clamp(time - starts[i] - items[i].delay, 0, items[i].Full);
        }

        internal override void Evaluate(float s)
        {
            float time = s * duration;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                float to = Local(i, time);
                if (items[i].started && to < items[i].elapsed) items[i].Goto(to);
            }
            for (int i = 0; i < items.Count; i++)
            {
                Tween t = items[i];
                bool fresh = !t.started;
                if (fresh)
                {
                    if (time - starts[i] < t.delay) continue;
                    t.Begin();
                }
                float to = Local(i, time);
                if (fresh || to > t.elapsed) t.Goto(to);
            }
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone()) return true;
            foreach (Tween t in items) if (t.TargetGone()) return true;
            return false;
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (Tween t in items) t.active = t.playing = false;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Only the plain overload exists. DOTween's SetEase also takes an overshoot, or an
        /// amplitude and period, or an AnimationCurve, so Back and Elastic have one fixed shape
        /// here.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            int family = (ease - Ease.InSine) / 3, kind = (ease - Ease.InSine) % 3;
            if (kind == 0) return In(family, t);
            if (kind == 1) return 1 - In(family, 1 - t);
            return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
        }

        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1 - MathF.Cos(t * MathF.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10);
                case 4: return t <= 0 ? 0 : t >= 1 ? 1 : -MathF.Pow(2, 10 * t - 10) * MathF.Sin((10 * t - 10.75f) * MathF.PI * 2 / 3);
                case 5: return t * t * (2.70158f * t - 1.70158f);
                default: return 1 - OutBounce(1 - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    // Hidden driver: advances every top-level tween once a frame; a tween whose target was destroyed,
    // or whose setter or callback throws, is killed (DOTween's safe mode).
    sealed class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone()) { t.Kill(); continue; }
                try { t.Update(Time.deltaTime); }
                catch (Exception e) { Debug.LogWarning("DOTween: tween killed after an error: " + e); t.Kill(); }
            }
        }
    }

    public static class DOTween
    {
        static DOTweenComponent driver;

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            Tweener t = new Tweener { duration = duration };
            t.setup = () => x => setter(startValue + (endValue - startValue) * x);
            return Add(t);
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T t) where T : Tween
        {
            if (driver == null)
            {
                GameObject go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            driver.tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            if (driver != null) driver.tweens.Remove(t);
        }

        // Runs act on every live top-level tween with this target (and id, when given); returns how many.
        internal static int Each(object target, string id, Action<Tween> act)
        {
            if (driver == null) return 0;
            int n = 0;
            foreach (Tween t in driver.tweens.ToArray())
                if (t.active && t.target == target && (id == null || t.id == id)) { act(t); n++; }
            return n;
        }

        internal static Tweener To<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            Tweener t = new Tweener { target = target, duration = duration };
            t.setup = () =>
            {
                T a = getter(), b = t.isRelative ? add(a, end) : end;
                return x => setter(lerp(a, b, x));
            };
            return Add(t);
        }

        internal static Tweener To(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
        {
            return To(target, getter, setter, end, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
        }

        internal static Tweener To(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            return To(target, getter, setter, end, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
        }

        internal static Tweener To(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color end, float duration)
        {
            return To(target, getter, setter, end, duration,
                (a, b, x) => new Color(a.r + (b.r - a.r) * x, a.g + (b.g - a.g) * x, a.b + (b.b - a.b) * x, a.a + (b.a - a.a) * x),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }
    }
}
