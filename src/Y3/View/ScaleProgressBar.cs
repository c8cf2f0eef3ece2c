/*
 * A progress bar that shows progress by scaling the fill's width. Awake stores the fill's full
 * size, and both drawing paths scale only its x from that size.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.View
{
    public class ScaleProgressBar : BaseProgressBar
    {
        [SerializeField]
        RectTransform fill = null;
        Sequence seq = null;
        Vector2 original;
        void Awake()
        {
            original = fill.sizeDelta;
        }
        /// <summary>
        /// Only the fractional part sets the width: 2.3 gives 0.3 of full width, while 0.3 (integer
        /// part 0) or 2.02 (fraction 0.02, not over .05) draws the fill at full size.
        /// </summary>
        protected override void DrawImmediately(float value)
        {
            int max = (int)value;
            var fillValue = value - max;
            if (max > 0 && fillValue > .05f)
            {
                fill.sizeDelta = new Vector2(fillValue * original.x, original.y);
            }
            else
            {
                fill.sizeDelta = original;
            }
        }
        /// <summary>
        /// Each step is a [from, to] pair of width fractions: the fill snaps to from, waits 0.01 s,
        /// grows linearly to to over duration / step count, and waits again. Three steps with
        /// duration 0.9 take 0.3 s each, 0.96 s in all. A running sequence is killed first.
        /// </summary>
        protected override void Draw(List<float[]> step, float duration)
        {
            if (seq != null) seq.Kill();
            var len = step.Count;
            seq = DOTween.Sequence();
            // ウェイトセットしてアニメ開始
            step.ForEach(i =>
            {
                seq.Append(fill.DOSizeDelta(new Vector2(i[0] * original.x, original.y), 0));
                seq.AppendInterval(0.01f);
                seq.Append(fill.DOSizeDelta(new Vector2(i[1] * original.x, original.y), 
                    duration / len).SetEase(Ease.Linear));
                seq.AppendInterval(0.01f);
            });
        }
    }
}
