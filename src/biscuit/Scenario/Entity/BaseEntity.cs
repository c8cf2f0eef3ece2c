/*
 * Provides the shared behaviour of scenario entities: positioning on the RectTransform, uniform
 * scaling, Z rotation, pivot changes, a stored order value and GameObject visibility. Timed
 * changes are built as DOTween sequences, with the ease applied to the whole sequence and onFinish
 * appended as a final callback. One-shot tweens are not tracked. The looping *Animation methods
 * record their sequences in per-kind lists so the matching Stop method can kill them. A kill
 * before completion starts an untracked tween back to the value captured when the animation began.
 * Subclasses must supply Setup, fading, cross-fading and colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using biscuit.Scenario.Common;

namespace biscuit.Scenario.Entity
{
    public abstract class BaseEntity : MonoBehaviour
    {
        public virtual Type Type { get { return typeof(BaseEntity); } }

        /// <summary>
        /// Only stored and returned by SetOrder and GetOrder; nothing here applies it to rendering.
        /// </summary>
        public int order { get; protected set; }

        public string Name { get; set; }

        public string InstanceName { get; set; }

        public abstract void Setup(string name);

        public virtual void SetParent(Transform parent)
        {
            this.transform.SetParent(parent);
        }

        public virtual Transform GetParent()
        {
            return this.transform.parent;
        }

        public virtual void SetPosition(Vector3 pos)
        {
            // Positions are anchor-relative, and the object needs a RectTransform.
            this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }

        public virtual Vector3 GetPosition()
        {
            return this.gameObject.GetComponent<RectTransform>().anchoredPosition3D;
        }

        public virtual void SetScale(float scale)
        {
            this.transform.localScale = Vector3.one * scale;
        }

        public virtual void SetScale(float scaleX, float scaleY, float duration, string ease, Action onFinish = null)
        {
            var seq = DOTween.Sequence();
            // The target is absolute, with z kept at 1. This sequence is not added to
            // scaleAnimations, so StopScaleAnimation does not affect it.
            seq.Append(transform.DOScale(new Vector3(1 * scaleX, 1 * scaleY, 1), duration));
            seq.SetEase(TweenUtil.GetEase(ease));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        public virtual void SetScaleAnimation(float scaleX, float scaleY, float duration, string ease, bool rebound, int loop, Action onFinish =null)
        {
            // Captured at call time; both the rebound step and the restore-on-kill return to this
            // value.
            Vector3 startScale = transform.localScale;
            // DOTween also fires OnKill when a finished sequence is auto-killed, so this flag
            // keeps the restore tween from running after a normal finish.
            bool completed = false;
            var seq = DOTween.Sequence();
            seq.Append(transform.DOScale(new Vector3(1 * scaleX, 1 * scaleY, 1), duration));
            if (rebound)
            {
                seq.Append(transform.DOScale(new Vector3(1 * startScale.x, 1 * startScale.y, 1), duration));
            }
            // A negative loop is passed through, and DOTween treats -1 as infinite. Otherwise the
            // count means repeats after the first play, so loop 0 plays once and loop 2 plays
            // three times.
            var inosyuretu = loop < 0 ? loop : loop + 1;
            // Without rebound, the default restart loop type jumps back to the start scale at each
            // iteration; with rebound, each iteration goes out and back.
            seq.SetLoops(inosyuretu);
            seq.SetEase(TweenUtil.GetEase(ease));
            seq.OnComplete(() =>
            {
                completed = true;
                // Infinite loops never reach OnComplete, so their entries stay in the list until
                // StopScaleAnimation is called.
                scaleAnimations.Remove(seq);
                if (onFinish != null)
                    onFinish();
            });
            seq.OnKill(() =>
            {
                if (completed)
                    return;
                // The restore tween lasts the same duration, ignores the ease and is not tracked
                // in any list.
                var seqTorikesi = DOTween.Sequence();
                seqTorikesi.Append(transform.DOScale(new Vector3(1 * startScale.x, 1 * startScale.y, 1), duration));
            });
            scaleAnimations.Add(seq);
        }
        public virtual void SetRotate(float rotate, float duration, string ease, Action onFinish = null)
        {
            var seq = DOTween.Sequence();
            // The rotation is relative: it rotates by the given degrees around Z and blends with
            // other rotations running at the same time. FastBeyond360 lets 720 make two full
            // turns.
            seq.Append(transform.DOBlendableLocalRotateBy(new Vector3(0, 0, rotate), duration, RotateMode.FastBeyond360));
            seq.SetEase(TweenUtil.GetEase(ease));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        public virtual void SetRotateAnimation(float rotate, float duration, string ease, bool rebound, int loop, Action onFinish = null)
        {
            Vector3 startRotate = transform.eulerAngles;
            bool completed = false;
            var seq = DOTween.Sequence();
            seq.Append(transform.DOBlendableLocalRotateBy(new Vector3(0, 0, rotate), duration, RotateMode.FastBeyond360));
            if (rebound)
            {
                // With rebound, the sequence rotates back to the angles captured at the call.
                seq.Append(transform.DOLocalRotate(startRotate, duration, RotateMode.FastBeyond360));
            }

            var inosyuretu = loop < 0 ? loop : loop + 1;
            seq.SetLoops(inosyuretu);
            seq.SetEase(TweenUtil.GetEase(ease));
            seq.OnComplete(() =>
            {
                completed = true;
                rotateAnimations.Remove(seq);
                if (onFinish != null)
                    onFinish();
            });
            seq.OnKill(() =>
            {
                if (completed)
                    return;
                var seqTorikesi = DOTween.Sequence();
                seqTorikesi.Append(transform.DOLocalRotate(startRotate, duration, RotateMode.FastBeyond360));
            });
            rotateAnimations.Add(seq);
        }

        /// <summary>
        /// Moves the pivot without visually shifting the rect by offsetting anchoredPosition by the
        /// pivot change times sizeDelta. For a size of 200×100 and a move from pivot (0.5, 0.5) to
        /// (0, 0), the position shifts by (-100, -50).
        /// </summary>
        public virtual void SetPivot(float x, float y)
        {
            RectTransform rect = this.gameObject.GetComponent<RectTransform>();
            if (rect != null)
            {
                Vector2 pos = rect.anchoredPosition;

                pos.x -= rect.sizeDelta.x * rect.pivot.x;
                pos.x += rect.sizeDelta.x * x;
                pos.y -= rect.sizeDelta.y * rect.pivot.y;
                pos.y += rect.sizeDelta.y * y;

                rect.pivot = new Vector2(x, y);
                rect.anchoredPosition = pos;
            }
        }

        public virtual float GetScale()
        {
            // Reads only x, matching the uniform scale set by SetScale(float).
            return this.transform.localScale.x;
        }

        public virtual void SetOrder(int order)
        {
            this.order = order;
        }

        public virtual int GetOrder()
        {
            return this.order;
        }

        public virtual void SetShow(bool flg, float duration = 0f, Action onFinish = null)
        {
            // The base ignores duration and does not call onFinish.
            this.gameObject.SetActive(flg);
        }

        public virtual bool IsShow()
        {
            // activeSelf reports the object's own flag, so it can be true while a parent is
            // inactive.
            return this.gameObject.activeSelf;
        }

        public virtual void MovePosition(Vector2 pos, float scale, float duration, string ease,
            Action onFinish = null)
        {
            // Keeps the current z; the Vector3 overload uses only x and y anyway.
            MovePosition(new Vector3(pos.x, pos.y, GetPosition().z), scale, duration, ease, onFinish);
        }

        public virtual void MovePosition(Vector3 pos, float scale, float duration, string ease,
            Action onFinish = null)
        {
            var seq = DOTween.Sequence();
            var rect = this.gameObject.GetComponent<RectTransform>();
            // The target is an offset from the position at call time: current (10, 20) plus pos
            // (5, -5) moves to (15, 15). Scale is set absolutely.
            seq.Append(rect.DOAnchorPosX(pos.x + rect.anchoredPosition.x, duration));
            seq.Join(rect.DOAnchorPosY(pos.y + rect.anchoredPosition.y, duration));
            seq.Join(transform.DOScale(Vector3.one * scale, duration));
            seq.SetEase(TweenUtil.GetEase(ease));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        /// <summary>
        /// Running *Animation sequences by kind. Entries are added at start and removed on
        /// completion or by the matching Stop method.
        /// </summary>
        protected List<Sequence> moveAnimations = new List<Sequence>();
        protected List<Sequence> scaleAnimations = new List<Sequence>();
        protected List<Sequence> rotateAnimations = new List<Sequence>();

        public virtual void MovePositionAnimation(Vector2 pos, float duration, string ease, bool rebound, int loop, Action onFinish =null)
        {
            var rect = this.gameObject.GetComponent<RectTransform>();
            // Start point for both the rebound and the restore-on-kill tween.
            var startPos = rect.anchoredPosition;
            bool completed = false;

            var seq = DOTween.Sequence();
            seq.Append(rect.DOAnchorPosX(pos.x + rect.anchoredPosition.x, duration));
            seq.Join(rect.DOAnchorPosY(pos.y + rect.anchoredPosition.y,duration));
            if(rebound)
            {
                seq.Append(rect.DOAnchorPosX(startPos.x, duration));
                seq.Join(rect.DOAnchorPosY(startPos.y, duration));
            }

            // Uses the same loop rule as SetScaleAnimation: negative values pass through, and
            // other counts get one added for the first play.
            var inosyuretu = loop < 0 ? loop : loop + 1;
            seq.SetLoops(inosyuretu);
            seq.SetEase(TweenUtil.GetEase(ease));
            seq.OnComplete(() =>
            {
                completed = true;
                moveAnimations.Remove(seq);
                if (onFinish != null)
                    onFinish();
            });
            seq.OnKill(() =>
            {
                if (completed)
                    return;
                var seqTorikesi = DOTween.Sequence();
                seqTorikesi.Append(rect.DOAnchorPosX(startPos.x, duration));
                seqTorikesi.Join(rect.DOAnchorPosY(startPos.y, duration));
            });
            moveAnimations.Add(seq);
        }

        public virtual void StopMoveAnimation()
        {
            foreach(var seq in moveAnimations)
            {
                // Kill(false) does not jump to the end, so OnKill runs and starts the tween back
                // to the captured start position.
                seq.Kill(false);
            }
            // Cleared here because killed sequences never reach OnComplete, which is where they
            // would otherwise remove themselves.
            moveAnimations.Clear();
        }

        public virtual void StopScaleAnimation()
        {
            foreach (var seq in scaleAnimations)
            {
                seq.Kill(false);
            }
            scaleAnimations.Clear();
        }

        public virtual void StopRotateAnimation()
        {
            foreach (var seq in rotateAnimations)
            {
                seq.Kill(false);
            }
            rotateAnimations.Clear();
        }

        public virtual void SetPosition(Vector2 pos, float scale, float duration, string ease,
            Action onFinish = null)
        {
            SetPosition(new Vector3(pos.x, pos.y, GetPosition().z), scale, duration, ease, onFinish);
        }

        public virtual void SetPosition(Vector3 pos, float scale, float duration, string ease,
            Action onFinish = null)
        {
            var seq = DOTween.Sequence();
            var rect = this.gameObject.GetComponent<RectTransform>();
            // Unlike MovePosition, this target is absolute and not added to the current position.
            seq.Append(rect.DOAnchorPosX(pos.x, duration));
            seq.Join(rect.DOAnchorPosY(pos.y, duration));
            seq.Join(transform.DOScale(Vector3.one * scale, duration));
            seq.SetEase(TweenUtil.GetEase(ease));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        public virtual void Delete()
        {
            // Unity destroys the object at the end of the current frame, not immediately.
            GameObject.Destroy(this.gameObject);
        }

        public virtual void StopAnimation()
        {

        }

        public virtual void SetFace(string motion)
        {

        }

        public virtual void SetAnimation(string motion, bool loop = false)
        {

        }

        public virtual void SetAnimation(string motion, bool loop, Action finishCallback)
        {
            // Without an override, the callback runs at once, so callers waiting on it continue
            // immediately.
            if (finishCallback != null)
                finishCallback();
        }

        public abstract void DoFade(float startValue, float endValue, float duration, Action onFinish = null);

        public abstract void DoCrossFade(BaseEntity after, float duration, Action onFinish = null);

        public abstract void SetColor(float r, float g, float b, float a);

        public abstract void SetColor(float r, float g, float b, float a, float duration, string ease, Action onFinish = null);
    }
}
