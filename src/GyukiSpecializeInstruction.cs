/*
 * Special login-bonus effect that places the accessory image for master ID 1 inside this object,
 * scales it to this object's width and bobs it up and down without end. SetupInstruction hooks
 * every slot of the login bonus view, so this object plays a short vertical squash each time a
 * slot's animation finishes.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// スターとしてギュウギュウの特別演出
/// </summary>
public class GyukiSpecializeInstruction : SpecializeInstruction
{
    /// <summary>ギュウギュウのID</summary>
    public const long GyukiMasterID = 1;

    /// <summary>
    /// Start this instance.
    /// </summary>
    public void Start()
    {
        GameObject gyuki = biscuit.Utils.SingletonMonoBehaviour<Y3.GameResourceManager>.Instance.GetAccessoryImage(GyukiMasterID);
        gyuki.transform.SetParent(this.transform);
        gyuki.transform.localPosition = Vector3.zero;
        var gyukiScale = this.GetComponent<RectTransform>().sizeDelta;
        // The scale is uniform and makes the image's width match this object's width. For example,
        // a 200-wide holder and a 400-wide image give 0.5 on both X and Y.
        var scale = gyukiScale.x / gyuki.GetComponent<RectTransform>().sizeDelta.x;
        gyuki.transform.localScale = new Vector3(scale,scale, 1.0f);

        var rect = this.transform as RectTransform;
        var pos = rect.anchoredPosition.y;
        // A loop count of -1 with Yoyo moves the object 50 units up over one second and back,
        // repeating until the tween is killed.
        rect.DOAnchorPosY(pos + 50, 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    } 

    /// <summary>
    /// Setups the instruction.
    /// </summary>
    /// <param name="baseItem">Base item.</param>
    public override void SetupInstruction(LoginBonusView baseItem)
    {
        /// 見た後のアニメーションをセット
       foreach (var slot in baseItem.Slots)
        {
            slot.OnFinishAnimationDelegate(OnCompleteAnimation);
        }
    }

    /// <summary>
    /// Raises the complete animation action.
    /// </summary>
    private void OnCompleteAnimation()
    {
        /// ギュウギュウの演出
        var rect = this.transform as RectTransform;
        // From() starts the Y scale 0.1 lower and eases back. Because there are three Yoyo loops,
        // the last loop ends at the original scale.
        rect.DOBlendableScaleBy(new Vector3(0.0f, -0.1f, 0.0f), 0.2f)
            .From()
            .SetEase(Ease.OutSine)
            .SetLoops(3, LoopType.Yoyo);
    }
}
