/*
 * DOTween helpers for UI motion: typing and erasing text, resizing RectTransforms, fading or
 * tinting every Image and Text under a transform, and snapshotting positions and scales. Most
 * helpers return their tween or sequence so callers can chain or kill it. ToColor starts its
 * tweens without returning them.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;
using Y3.Sound;

namespace Y3.Utils
{
    public static class MotionUtil
    {
        public static Sequence DeleteAndInputText(Text text, string message, float deleteDuration = 0.3f, float inputDuration = 0.5f)
        {
            // A null message becomes empty, so the typing step ends with empty text.
            if (string.IsNullOrEmpty(message))
            {
                message = string.Empty;
            }
            // The erase step tweens the length down to 0 and keeps that prefix each frame, so
            // "Hello" shrinks through "Hel" and "H" to "". Typing is started by a callback, so it
            // is not part of the returned sequence and keeps running after the sequence completes.
            return DOTween.Sequence()
                          .Append(DOTween.To(() => text.text.Length, x => text.text = text.text.Substring(0, x), 0, deleteDuration).SetEase(Ease.OutSine))
                          .AppendCallback(() => text.DOText(message, inputDuration).SetEase(Ease.InOutSine));
        }

        public static Sequence DeleteAndInputText(Text text, TextData.IDs id, float deleteDuration = 0.3f, float inputDuration = 0.5f)
        {
            string message = TextData.Get(id).text;
            return DeleteAndInputText(text, message, deleteDuration, inputDuration);
        }

        public static Tweener InputTextById(Text text, TextData.IDs id, float duration = 0.5f)
        {
            // The text is cleared first, so DOText types the message from nothing.
            text.text = string.Empty;
            string message = TextData.Get(id).text;
            return text.DOText(message, duration);
        }

        public static Tweener InputTextById(Text text, string message, float duration = 0.5f)
        {
            text.text = string.Empty;
            return text.DOText(message, duration);
        }

        /*
		 * sizeDeltaをx, yの値だけ増やす.
		 * d: 完了までの期間(秒)
         */
        public static Tweener AddSizeDelta(RectTransform r, float x, float y, float d = 1f, Ease e = Ease.OutSine)
        {
            // The target is computed from sizeDelta at call time. For example, (100,50) with x=20
            // and y=0 tweens to (120,50).
            Vector2 s = r.sizeDelta;
            s.x += x;
            s.y += y;
            return r.DOSizeDelta(s, d).SetEase(e);
        }

        public static Tweener FromToWidth(RectTransform r, float from, float to, float d = 1f, Ease e = Ease.OutSine)
        {
            // Width jumps to from at once with the height kept, then tweens to the target.
            Vector2 s = r.sizeDelta;
            r.sizeDelta = new Vector2(from, s.y);
            s.x = to;
            return r.DOSizeDelta(s, d).SetEase(e);
        }

        public static Tweener FromToHeight(RectTransform r, float from, float to, float d = 1f, Ease e = Ease.OutSine)
        {
            // Height jumps to from at once with the width kept, then tweens to the target.
            Vector2 s = r.sizeDelta;
            r.sizeDelta = new Vector2(s.x, from);
            s.y = to;
            return r.DOSizeDelta(s, d).SetEase(e);
        }

        public static Sequence FadeIn(this Transform t, float duration = 0.2f, float delay = 0)
        {
            Sequence s = DOTween.Sequence();
            // Each Image and Text goes to alpha 0 at time 0 and then fades to 1. The delay sits on
            // the inner tweens, so all children start fading together.
            foreach(var i in t.GetComponentsInChildren<Image>())
            {
                s.Insert(0f, i.DOFade(0, 0)).
                    Insert(0, i.DOFade(1, duration).SetEase(Ease.Linear).SetDelay(delay));
            }
            foreach (var i in t.GetComponentsInChildren<Text>())
            {
                s.Insert(0f, i.DOFade(0, 0)).
                    Insert(0, i.DOFade(1, duration).SetEase(Ease.Linear).SetDelay(delay));
            }
            return s;
        }

        /// <summary>
        /// No alpha reset is done, so each child fades to 0 from whatever alpha it has now.
        /// </summary>
        public static Sequence FadeOut(Transform t, float duration)
        {
            Sequence s = DOTween.Sequence();
            foreach (var i in t.GetComponentsInChildren<Image>())
            {
                s.Insert(0f, i.DOFade(0, duration).SetEase(Ease.Linear));
            }
            foreach (var i in t.GetComponentsInChildren<Text>())
            {
                s.Insert(0f, i.DOFade(0, duration).SetEase(Ease.Linear));
            }
            return s;
        }

        /// <summary>
        /// As an extension on Color it is called as color.ToColor(t, d). The target includes the
        /// color's alpha.
        /// </summary>
        public static void ToColor(this Color c, Transform t, float duration)
        {
            foreach (var i in t.GetComponentsInChildren<Image>())
            {
                i.DOColor(c, duration).SetEase(Ease.Linear);
            }
            foreach (var i in t.GetComponentsInChildren<Text>())
            {
                i.DOColor(c, duration).SetEase(Ease.Linear);
            }
        }

        public static Dictionary<MonoBehaviour, Vector3> GetLocalPositions(params MonoBehaviour[] objects)
        {
            // ToDictionary rejects duplicate keys, so passing the same object twice throws.
            return objects.ToDictionary(arg => arg, arg => arg.transform.localPosition);
        }

        public static Dictionary<MonoBehaviour, Vector3> GetLocalScale(params MonoBehaviour[] objects)
        {
            return objects.ToDictionary(arg => arg, arg => arg.transform.localScale);
        }
    }
}
