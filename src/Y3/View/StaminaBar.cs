/*
 * Shows the user's stamina as a fill bar and a "current/max" label. Each new value from either
 * stamina stream recomputes the ratio and tweens the fill over 1.2 seconds. When the tween
 * finishes, the colour and text are set depending on whether stamina exceeds its maximum. The
 * selector's plain string is also pushed into the same text right away. The subscription ends with
 * this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

namespace Y3.View
{
    /// <summary>
    /// スタミナ値表示バー
    /// </summary>
    public class StaminaBar : MonoBehaviour
    {
        public Image fill;
        public Text text;

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {

            Observable.CombineLatest(
                UserManager.IData.CurrentStamina,
                UserManager.IData.MaxStamina,
                (arg1, arg2) =>
                {
                    // The ratio is clamped at zero but not at one. For example, 30/60 gives 0.5.
                    var fillAmount = Mathf.Max((float)arg1 / (float)arg2, 0f);
                    fill.DOFillAmount(fillAmount, 1.2f).OnComplete(delegate {

                        // Over the maximum, for example 70/60, the bar turns pink and the current
                        // value is wrapped in colour markup.
                        if (arg1 > arg2)
                        {
                            fill.color = Y3.Data.ColorPreset.Pink;
                            text.text = string.Format("<color=#E95295>{0:#0}</color>/{1:#0}", arg1, arg2);
                        }
                        else
                        {
                            fill.color = Y3.Data.ColorPreset.Yellow;
                            text.text = string.Format("{0:#0}/{1:#0}", arg1, arg2);

                        }
                    }).SetEase(Ease.InOutCubic);

                    // This plain text shows at once and is replaced when the tween completes.
                    return string.Format("{0:#0}/{1:#0}", arg1, arg2);
                })
            .SubscribeToText(text).AddTo(this.gameObject);
        }
    }
}
