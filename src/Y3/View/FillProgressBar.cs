/*
 * Shows a progress value on an Image's fill amount. The value is either set at once from its
 * fractional part, or animated by a coroutine through a list of [from, to] fill pairs, each pair
 * given an equal share of the duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.View
{
    /// <summary>A bar drawn as an Image's fill amount: the fraction of the current bar (a whole bar is full).</summary>
    public class FillProgressBar : BaseProgressBar
    {
        [SerializeField]
        Image fill = null;

        protected override void DrawImmediately(float value)
        {
            var fraction = value - (int)value;
            // So 2.3 fills 0.3 and 2.0 shows a full bar, while 0.0 stays empty.
            fill.fillAmount = value >= 1f && fraction == 0f ? 1f : fraction;
        }

        protected override void Draw(List<float[]> step, float duration) => StartCoroutine(Fill(step, duration));

        IEnumerator Fill(List<float[]> step, float duration)
        {
            float each = duration / step.Count;
            foreach (var s in step)
            {
                for (float t = 0; t < each; t += Time.deltaTime)
                {
                    fill.fillAmount = Mathf.Lerp(s[0], s[1], t / each);
                    yield return null;
                }
                fill.fillAmount = s[1];
            }
        }
    }
}
