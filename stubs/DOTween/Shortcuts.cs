// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions) on Transform,
// RectTransform and the UI: each tweens one property of its target and dies with the target.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        static Tweener V3(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false) =>
            DOTween.Make(get, v => set(Snap(v, snapping)), end, duration, Vector3.LerpUnclamped, (a, b) => a + b, target);

        static Tweener Axis(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration, bool snapping) =>
            DOTween.Float(get, v => set(Snap(v, snapping)), end, duration, target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.localPosition.z, z => { var p = target.localPosition; p.z = z; target.localPosition = p; }, endValue, duration, snapping);

        // Fast turns each angle the short way round; FastBeyond360 goes through the angles as given.
        static Tweener Rotate(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, RotateMode mode) =>
            DOTween.Make(get, set, endValue, duration, (a, b, t) =>
            {
                if (mode == RotateMode.Fast) b = new Vector3(a.x + Turn(a.x, b.x), a.y + Turn(a.y, b.y), a.z + Turn(a.z, b.z));
                return Vector3.LerpUnclamped(a, b, t);
            }, (a, b) => a + b, target);

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return d;
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);

        // The blendable tweens add their change to whatever else moves the same property.
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var done = Vector3.zero;
            return V3(target, () => done, v => { target.Rotate(v - done); done = v; }, byValue, duration);
        }

        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
        {
            var done = Vector3.zero;
            return V3(target, () => done, v => { target.localScale += v - done; done = v; }, byValue, duration);
        }

        // Moves to endValue in numJumps arcs that rise jumpPower above the straight path.
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            var move = DOTween.Make(() => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, (a, b, t) =>
            {
                float f = t * jumps % 1f;
                if (t >= 1f) f = 0f;
                return Vector3.LerpUnclamped(a, b, t) + Vector3.up * (jumpPower * 4f * f * (1f - f));
            }, (a, b) => a + b, target);
            move.ease = Ease.Linear;
            return DOTween.Sequence().Append(move);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, snapping);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, snapping);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            V3(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.Make(() => target.color, c => target.color = c, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, target);

        // Only the alpha moves: the other channels stay whatever they are as it goes.
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.Float(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, target);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Float(() => target.alpha, a => target.alpha = a, endValue, duration, target);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            DOTween.Float(() => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration, target);

        /// <summary>
        /// This stub ignores richTextEnabled, scrambleMode and scrambleChars, so rich-text tags are
        /// typed out as plain characters. DOTween, by contrast, with richTextEnabled interprets
        /// such tags while it animates.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None,
            string scrambleChars = null) =>
            DOTween.Make(() => target.text ?? "", s => target.text = s, endValue ?? "", duration, DOTween.TypeOut, null, target);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v, endValue, duration, snapping);

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration, snapping);
    }
}
