// Stand-in for DOTween's tween model (DG.Tweening): Tween, Tweener, Sequence, the eases, and the hidden
// runner that moves every playing tween on the Unity stand-in's frame loop by Time.deltaTime (unscaled
// where asked). A tween made in a frame starts moving from the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum ScrambleMode { None }

    // In groups of In, Out, InOut per curve family, after Unset and Linear.
    public enum Ease
    {
        /// <summary>
        /// This stub's Ease has no Flash, InFlash, OutFlash or InOutFlash, which DOTween's Ease
        /// has.
        /// </summary>
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
    }

    static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            int family = ((int)ease - 2) / 3, kind = ((int)ease - 2) % 3;
            switch (kind)
            {
                case 0: return In(family, t);
                case 1: return 1 - In(family, 1 - t);
                default: return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
            }
        }

        static float In(int family, float t)
        {
            const float back = 1.70158f;
            switch (family)
            {
                case 0: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case 1: case 2: case 3: case 4: return Mathf.Pow(t, family + 1);
                case 5: return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case 6: return 1 - Mathf.Sqrt(Math.Max(0, 1 - t * t));
                case 7: return t <= 0 || t >= 1 ? t : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((10 * t - 10.75f) * 2 * Mathf.PI / 3);
                case 8: return (back + 1) * t * t * t - back * t * t;
                default: return 1 - OutBounce(1 - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }

    public abstract class Tween
    {
        internal float delay, duration, delayElapsed, position;
        internal int loops = 1, renderedLoop, createdFrame;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, autoKill = true, relative, unscaled, started, complete;
        internal object target;
        internal Sequence sequence;
        /// <summary>
        /// Only these five callbacks exist in this stub; DOTween's tweens also have OnUpdate,
        /// OnStepComplete and OnRewind.
        /// </summary>
        internal TweenCallback onStart, onPlay, onPause, onComplete, onKill;

        internal Tween()
        {
            createdFrame = Time.frameCount;
            TweenRunner.Add(this);
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        // Sets the value(s) for a time within one loop, 0 to duration.
        internal abstract void Apply(float local);
        internal virtual void Startup() { }
        // Puts the values back at their start, for a new loop or a Restart.
        internal virtual void Rewound() => Apply(0);

        internal void Advance(float dt)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            Goto(position + dt);
        }

        // Moves to pos seconds after the start (past any delay), sets the values and fires the callbacks.
        internal void Goto(float pos)
        {
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (active) onPlay?.Invoke();
            }
            if (!active) return;
            position = Math.Min(pos, FullDuration);
            Render();
            if (!active) return;
            if (position < FullDuration) { complete = false; return; }
            if (complete) return;
            complete = true;
            if (sequence == null) playing = false;
            onComplete?.Invoke();
            if (active && sequence == null && autoKill) Kill(false);
        }

        void Render()
        {
            if (duration <= 0) { Apply(duration); return; }
            int loop;
            float local;
            if (position >= FullDuration) { loop = loops - 1; local = duration; }
            else { loop = (int)(position / duration); local = position - loop * duration; }
            for (; renderedLoop < loop && active; renderedLoop++)
            {
                Apply(InLoop(renderedLoop, duration));
                if (active && loopType == LoopType.Restart) Rewound();
            }
            if (active) Apply(InLoop(loop, local));
        }

        float InLoop(int loop, float local) => loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local;

        internal void Restart(bool includeDelay, float changeDelayTo)
        {
            if (changeDelayTo >= 0) delay = changeDelayTo;
            delayElapsed = includeDelay ? 0 : delay;
            position = 0; renderedLoop = 0; complete = false;
            if (started) Rewound();
            Play();
        }

        internal void Play()
        {
            if (playing) return;
            playing = true;
            if (started) onPlay?.Invoke();
        }

        internal void Pause()
        {
            if (!playing) return;
            playing = false;
            onPause?.Invoke();
        }

        // A tween inside a Sequence goes with its Sequence only.
        internal void Kill(bool completeFirst)
        {
            if (!active || sequence != null) return;
            if (completeFirst && loops >= 0) Goto(FullDuration);
            if (!active) return;
            Deactivate();
            onKill?.Invoke();
        }

        internal virtual void Deactivate() { active = false; playing = false; }
    }

    public abstract class Tweener : Tween
    {
        // From(): jumps to the given value now and goes back to the current one.
        internal abstract void SetFrom();
    }

    sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly T endValue;
        T start, end;
        bool fromSet;

        internal TweenerCore(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp; this.add = add;
        }

        internal override void Startup()
        {
            if (fromSet) return;
            start = getter();
            end = relative && add != null ? add(start, endValue) : endValue;
        }

        internal override void SetFrom()
        {
            var current = getter();
            start = relative && add != null ? add(current, endValue) : endValue;
            end = current;
            fromSet = true;
            setter(start);
        }

        internal override void Apply(float local) => setter(lerp(start, end, duration > 0 ? Eases.Evaluate(ease, local / duration) : 1f));
    }

    // Tweens and callbacks placed on one timeline. Nested tweens take their start values when the
    // timeline first reaches them; callbacks fire when it passes their time going forward.
    public sealed class Sequence : Tween
    {
        sealed class Item { internal float at; internal Tween tween; internal TweenCallback callback; }

        readonly List<Item> items = new List<Item>();
        float lastInsert, cursor = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal void Place(float at, Tween t)
        {
            if (t == null || !t.active || t.sequence != null || t == this) return;
            t.sequence = this;
            lastInsert = at;
            at += t.delay;
            items.Add(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void PlaceCallback(float at, TweenCallback callback)
        {
            lastInsert = at;
            items.Add(new Item { at = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        internal void AddInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
        }

        internal float End => duration;
        internal float LastInsert => lastInsert;

        internal override void Apply(float local)
        {
            if (duration > 0 && ease != Ease.Linear) local = Mathf.Clamp(duration * Eases.Evaluate(ease, local / duration), 0, duration);
            if (local >= cursor) Forward(cursor, local); else Backward(cursor, local);
            cursor = local;
        }

        internal override void Rewound()
        {
            Backward(cursor, 0);
            cursor = -1;
        }

        void Forward(float from, float to)
        {
            foreach (var i in items.OrderBy(i => i.at).ToList())
            {
                if (!active) return;
                if (i.callback != null) { if (i.at > from && i.at <= to) i.callback(); }
                else if (i.at <= to && i.at + i.tween.FullDuration > from) i.tween.Goto(to - i.at);
            }
        }

        void Backward(float from, float to)
        {
            foreach (var i in items.OrderByDescending(i => i.at).ToList())
            {
                if (!active) return;
                if (i.tween != null && i.at <= from && i.at + i.tween.FullDuration >= to) i.tween.Goto(Math.Max(0, to - i.at));
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var i in items) i.tween?.Deactivate();
        }
    }

    // The hidden object that moves the tweens, kept across scene loads like DOTween's own. Engine.Reset()
    // destroys it, and with it every tween; the next tween makes a new one.
    sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(t);
        }

        internal static IEnumerable<Tween> Playing => instance == null ? Enumerable.Empty<Tween>() : instance.tweens.Where(t => t.active && t.sequence == null).ToList();

        void Update()
        {
            int frame = Time.frameCount;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.sequence != null || !t.playing || t.createdFrame >= frame) continue;
                // A tween whose target was destroyed is killed, as DOTween's safe mode does.
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(false); continue; }
                // This stub feeds the frame's delta time as is, while DOTween also scales it by
                // DOTween.timeScale and by each tween's own timeScale.
                try { t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.Kill(false); }
            }
            tweens.RemoveAll(t => !t.active || t.sequence != null);
        }
    }
}
