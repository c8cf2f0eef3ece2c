/*
 * Displays a caption as text over a background image that is resized to the text. Setup finds the
 * Image, Text and CanvasGroup and then applies the static default colours and font size. SetText
 * and SetFontSize resize the box to 1.3 times the text's preferred size. Fades act on the
 * CanvasGroup alpha, so text and background fade together, while colour calls tint only the
 * background image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using biscuit.Scenario.Common;
using biscuit.Utils;

namespace biscuit.Scenario.Entity
{
    public class CaptionEntity : BaseEntity
    {
        /// <summary>
        /// These static defaults are shared by every caption and applied in Setup, so changing them
        /// affects captions set up afterwards.
        /// </summary>
        public static Color defaultColor = new Color(1f, 1f, 1f, 1f);
        public static Color defaultFontColor = new Color(0f, 0f, 0f, 1f);
        /// <summary>
        /// Zero means keep the Text component's existing size; see SetFontSize.
        /// </summary>
        public static int defaultFontSize = 0;

        [SerializeField]
        public Image image;

        [SerializeField]
        public Text text;

        [SerializeField]
        public CanvasGroup cg;

        public override Type Type
        {
            get
            {
                return typeof(CaptionEntity);
            }
        }

        public override void Setup(string name)
        {
            // These lookups replace any serialized references. GetComponentInChildren also checks
            // this object and returns the first match.
            this.image = this.GetComponentInChildren<Image>();
            this.text = this.GetComponentInChildren<Text>();
            this.cg = this.GetComponent<CanvasGroup>();

            this.Name = name;
            // Tints the background image, not the text.
            this.SetColor(defaultColor.r, defaultColor.g, defaultColor.b, defaultColor.a);
            this.SetFontColor(defaultFontColor);
            this.SetFontSize(defaultFontSize);
        }

        public void SetText(string text)
        {
            this.text.text = text;
            // An empty configured font name, or a font that fails to load, leaves the current font
            // in place.
            var fontName = SingletonMonoBehaviour<ScenarioConfig>.Instance.detaultNameFont;
            if (!string.IsNullOrEmpty(fontName))
            {
                var font = DataLoader.LoadFont(fontName, false);
                if (font != null)
                {
                    this.text.font = font;
                }
            }
            // Resizes after the font change because the preferred size depends on the font.
            AdjustSize();
        }

        private void AdjustSize()
        {
            var size = new Vector2(text.preferredWidth, text.preferredHeight);
            text.rectTransform.sizeDelta = size;
            // Preferred size 200×40 gives text 200×40 and image 260×52.
            image.rectTransform.sizeDelta = size * 1.3f;
        }

        private void AdjustHeight()
        {
            // Keeps the current width and updates only the height. The image gets exactly the text
            // size, without the 1.3 margin.
            var size = new Vector2(text.rectTransform.sizeDelta.x, text.preferredHeight);
            text.rectTransform.sizeDelta = size;
            image.rectTransform.sizeDelta = size;
        }

        public void SetFont(Font font)
        {
            // Does not resize, so the box keeps its old size until SetText or SetFontSize runs.
            this.text.font = font;
        }

        public void SetFontSize(int fontSize = 0)
        {
            // Zero keeps the current size, but AdjustSize still runs.
            this.text.fontSize = (fontSize != 0) ? fontSize : this.text.fontSize;
            AdjustSize();
        }

        public void SetFontColor(Color color)
        {
            this.text.color = color;
        }

        public override void DoFade(float startValue, float endValue, float duration, Action onFinish = null)
        {
            // The start alpha is applied immediately, before the tween begins. The ease below is
            // fixed to linear, whatever ease other calls use.
            this.cg.alpha = startValue;
            var seq = DOTween.Sequence();
            seq.Append(cg.DOFade(endValue, duration));
            seq.SetEase(TweenUtil.GetEase("linear"));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        public override void DoCrossFade(BaseEntity after, float duration, Action onFinish = null)
        {
            var a = after as CaptionEntity;
            if (a == null)
            {
                // The log uses the GameObject name, not Name. onFinish still runs so that
                // sequencing continues.
                Debug.LogError("CrossFade after object missmatch. [name: " + this.name + "]");
                if (onFinish != null)
                    onFinish();
                return;
            }

            // The incoming caption's group alpha is set to 0 and then faded in while this one
            // fades out.
            a.cg.alpha = 0;
            var seq = DOTween.Sequence();
            seq.Append(cg.DOFade(0, duration));
            // Join makes the two fades run at the same time over one duration.
            seq.Join(a.cg.DOFade(1, duration));
            seq.SetEase(TweenUtil.GetEase("linear"));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        public override void SetColor(float r, float g, float b, float a)
        {
            var color = new Color(r, g, b, a);
            this.image.color = color;
        }

        public override void SetColor(float r, float g, float b, float a, float duration, string ease, Action onFinish = null)
        {
            var color = new Color(r, g, b, a);
            var seq = DOTween.Sequence();
            // DOColor also tweens the image's alpha, independently of the CanvasGroup alpha.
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
            return this.image.color;
        }

        public float GetAlpha()
        {
            // This is the group alpha, which multiplies the image colour's own alpha returned by
            // GetColor.
            return this.cg.alpha;
        }

        public override void Delete()
        {
            // Drops the component references before base.Delete destroys the GameObject.
            this.image = null;
            this.text = null;
            base.Delete();
        }

    }
}
