/*
 * Shows a named sprite in a UI Image and changes its alpha or color either at once or through
 * DOTween sequences that call onFinish when done. StillEntity reuses this image handling and
 * replaces the loading and scaling.
 */
using System;
using biscuit.Scenario.Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace biscuit.Scenario.Entity
{
    public class SpriteEntity : BaseEntity
    {
        [SerializeField]
        public Image image;
        

        public override Type Type { get { return typeof(SpriteEntity); } }

        /// <summary>
        /// The Image is resized to the sprite's native pixel size.
        /// </summary>
        public override void Setup(string name)
        {
            var sprite = DataLoader.LoadSprite(name, false);
            Name = name;
            this.image.sprite = sprite;
            this.image.SetNativeSize();
        }

        /// <summary>
        /// Alpha is forced to startValue before the tween, so the fade starts there whatever alpha
        /// the image had.
        /// </summary>
        public override void DoFade(float startValue, float endValue, float duration, Action onFinish = null)
        {
            var color = image.color;
            color.a = startValue;
            image.color = color;

            var seq = DG.Tweening.DOTween.Sequence();
            seq.Append(image.DOFade(endValue, duration));
            seq.SetEase(TweenUtil.GetEase("linear"));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        /// <summary>
        /// Fades this image out and the other in at the same time, with the other starting at alpha
        /// 0. If the other is not a SpriteEntity, an error is logged and onFinish runs at once.
        /// </summary>
        public override void DoCrossFade(BaseEntity after, float duration, Action onFinish = null)
        {
            var sa = after as SpriteEntity;
            if (sa == null)
            {
                Debug.LogError("CrossFade after object missmatch. [name: " + this.name + "]");
                if (onFinish != null)
                    onFinish();
                return;
            }
            var color = sa.image.color;
            color.a = 0;
            sa.image.color = color;

            var seq = DG.Tweening.DOTween.Sequence();
            seq.Append(image.DOFade(0, duration));
            seq.Join(sa.image.DOFade(1, duration));
            seq.SetEase(TweenUtil.GetEase("linear"));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        /// <summary>
        /// Sets all four channels at once, alpha included.
        /// </summary>
        public override void SetColor(float r, float g, float b, float a)
        {
            var color = new Color(r, g, b, a);
            image.color = color;
        }

        public override void SetColor(float r, float g, float b, float a, float duration, string ease, Action onFinish = null)
        {
            var color = new Color(r, g, b, a);
            var seq = DG.Tweening.DOTween.Sequence();

            seq.Append(image.DOColor(color, duration));

            seq.SetEase(TweenUtil.GetEase(ease));

            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        public Color GetColor()
        {
            return image.color;
        }

        /// <summary>
        /// Drops the Image reference before the base cleanup.
        /// </summary>
        public override void Delete()
        {
            image = null;
            base.Delete();
        }
    }
}
