// Stand-in for DOTween's entry points and chained settings (DG.Tweening): DOTween.To/Punch/Sequence/
// PauseAll/Kill, DOVirtual, TweenSettingsExtensions and TweenExtensions. As in DOTween, the extensions accept
// a null or killed tween and then do nothing.
using System;
using System.Linq;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public static class DOTween
    {
        internal static Tweener Make<T>(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add,
            UnityEngine.Object target = null) => new TweenerCore<T>(getter, setter, endValue, duration, lerp, add) { target = target };

        internal static Tweener Float(Func<float> getter, Action<float> setter, float endValue, float duration, UnityEngine.Object target = null) =>
            Make(getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, target);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Float(() => getter(), v => setter(v), endValue, duration);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make(() => getter(), v => setter(v), endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b);

        public static Tweener To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration) =>
            Make(() => getter() ?? "", v => setter(v), endValue ?? "", duration, TypeOut, null);

        // A text tween types the end value out: its first part replaces the old text as it goes.
        internal static string TypeOut(string a, string b, float t)
        {
            int n = Mathf.Clamp(Mathf.RoundToInt(t * b.Length), 0, b.Length);
            return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
        }

        // A virtual tween: tells setter the values from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return Float(() => v, x => setter(v = x), endValue, duration);
        }

        // Shakes the value along direction, fading out over the duration, and leaves it where it started.
        public static Tweener Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1)
        {
            var t = Make(() => getter(), v => setter(v), direction, duration,
                (a, b, p) => a + direction * (Mathf.Sin(p * Mathf.PI * Math.Max(1, vibrato)) * Mathf.Pow(1 - p, Math.Max(elasticity, 0.01f))), null);
            t.ease = Ease.Linear;
            return t;
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// This stub returns nothing, unlike DOTween's PauseAll, which returns how many tweens it
        /// paused.
        /// </summary>
        public static void PauseAll()
        {
            foreach (var t in TweenRunner.Playing) t.Pause();
        }

        // Kills the tweens whose target (set by a shortcut or SetTarget) is the given object.
        public static int Kill(object target, bool complete = false)
        {
            var found = TweenRunner.Playing.Where(t => Equals(t.target, target)).ToList();
            foreach (var t in found) t.Kill(complete);
            return found.Count;
        }
    }

    public static class DOVirtual
    {
        // Calls back after delay seconds, of real time unless told to follow the time scale.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence().AppendInterval(delay).AppendCallback(callback);
            s.unscaled = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            DOTween.To(x => onVirtualUpdate(x), from, to, duration);
    }

    public static class TweenSettingsExtensions
    {
        static bool Live(Tween t) => t != null && t.active;

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (Live(t)) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (Live(t)) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (Live(t)) t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (Live(t)) t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (Live(t)) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { if (Live(t)) t.relative = true; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (Live(t)) t.target = target; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (Live(t)) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (Live(t)) t.onPlay = action; return t; }
        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { if (Live(t)) t.onPause = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (Live(t)) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (Live(t)) t.onKill = action; return t; }

        public static Tweener From(this Tweener t) { if (Live(t) && !t.started) t.SetFrom(); return t; }

        public static Sequence Append(this Sequence s, Tween t) { if (Live(s)) s.Place(s.End, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { if (Live(s)) s.Place(s.LastInsert, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { if (Live(s)) s.Place(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { if (Live(s)) s.AddInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { if (Live(s)) s.PlaceCallback(s.End, callback); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active) t.Play(); return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.Pause(); return t; }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1) { if (t != null && t.active) t.Restart(includeDelay, changeDelayTo); }
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;
    }
}
