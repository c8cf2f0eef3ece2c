/*
 * Previews a weekday stamina recovery by showing current stamina, stamina after recovery, billing
 * points held and the recovery cost, then passes the chapter to the stamina bar.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Y3.Utils;
using Y3.Data;
using Y3;

/// <summary>
/// スタミナ回復ダイアログ.
/// </summary>
public class StaminaRecoveryDialog : MonoBehaviour, ModalBase
{
    /// <summary>
    /// スタミナ描画.
    /// </summary>
    [SerializeField]
    private SpecialStaminaBar staminaBar;

    /// <summary>
    /// 所持個数テキスト.
    /// </summary>
    [SerializeField]
    private Text itemNumber;

    /// <summary>
    /// 回復前スタミナテキスト.
    /// </summary>
    [SerializeField]
    private Text staminaBefore;

    /// <summary>
    /// 回復後スタミナテキスト.
    /// </summary>
    [SerializeField]
    private Text staminaAfter;

    /// <summary>
    /// キャッシュショップテキスト.
    /// </summary>
    [SerializeField]
    private Text cashShopText;

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup(ChapterData data)
    {
        var staminaLimit = UserManager.IData.WeekdayStamina.MaxWeekdayStamina.Value;
        var ownStamina = UserManager.IData.WeekdayStamina.CurrentWeekdayStamina.Value;

        // Recovery adds a full bar: a limit of 50 with 20 held gives 70. Exactly 50 held stays at
        // 50, and a value above the limit is kept as it is.
        var recoverdStamina = staminaLimit + ownStamina;
        if (ownStamina == staminaLimit)
        {
            recoverdStamina = staminaLimit;
        }
        if (ownStamina > staminaLimit)
        {
            recoverdStamina = ownStamina;
        }

        ConvertUtil.SetText(staminaBefore, ownStamina.ToString());
        ConvertUtil.SetText(staminaAfter, recoverdStamina.ToString());
        ConvertUtil.SetText(itemNumber, string.Format("{0:N0}個", UserManager.IData.GetDisplayBillingPoint()));
        // The label's current text is used as the format template with {0} as the cost, so a
        // second Setup finds no placeholder left.
        ConvertUtil.SetText(cashShopText, string.Format(cashShopText.text, DataStore.WeekdayStaminaRecoveryPoint));
        staminaBar.Setup(data);
    }
}
