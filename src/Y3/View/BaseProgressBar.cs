using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Y3.View
{
    /// <summary>
    /// A bar whose value counts whole bars and a fraction (a level and the progress in it: 2.4 is 0.4 of the
    /// third bar). Progress animates to a value one bar after another and can tell when each bar fills.
    /// </summary>
    public abstract class BaseProgressBar : MonoBehaviour
    {
        float value, shown;
        readonly Subject<Tuple<int, int>> onFinishFillBar = new Subject<Tuple<int, int>>();

        /// <summary>Each bar the animation fills: its index and the number of bars.</summary>
        public IObservable<Tuple<int, int>> OnFinishFillBarAsObservable => onFinishFillBar;

        /// <summary>Setting it stops the animation and draws the value at once.</summary>
        public float Value
        {
            get { return value; }
            set
            {
                StopAnimation();
                this.value = shown = value;
                DrawImmediately(value);
            }
        }

        /// <summary>Animates to the value in the duration (seconds).</summary>
        /// <param name="fromValue">start from the value last set, not from what the bar shows now</param>
        /// <param name="notify">send each filled bar through OnFinishFillBarAsObservable</param>
        public void Progress(float to, float duration, bool fromValue, bool notify)
        {
            StopAnimation();
            float from = fromValue ? value : shown;
            if (to < from)
            {
                shown = to;
                DrawImmediately(to);
                return;
            }
            var steps = new List<float[]>();
            for (int bar = (int)from; bar <= (int)to; bar++)
            {
                float start = bar == (int)from ? from - bar : 0f, end = bar == (int)to ? to - bar : 1f;
                if (end > start || steps.Count == 0) steps.Add(new[] { start, end });
            }
            shown = to;
            Draw(steps, duration);
            StartCoroutine(Notify(steps.Count, duration, notify));
        }

        /// <summary>The bar filled by count from min to max (a milestone's progress), animated.</summary>
        public void Progress(int min, int max, int count) =>
            Progress(max > min ? Mathf.Clamp01((float)(count - min) / (max - min)) : 1f, 0.5f, false, false);

        public void StopAnimation() => StopAllCoroutines();

        IEnumerator Notify(int bars, float duration, bool notify)
        {
            for (int i = 0; i < bars; i++)
            {
                yield return new WaitForSeconds(duration / bars);
                if (notify) onFinishFillBar.OnNext(Tuple.Create(i, bars));
            }
        }

        protected abstract void DrawImmediately(float value);

        /// <summary>Animates through the steps, each a [from, to] fraction of one bar, in the duration.</summary>
        protected abstract void Draw(List<float[]> step, float duration);
    }
}
