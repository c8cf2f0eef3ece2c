/*
 * Displays weekday stamina as a timer, number labels and a fill gauge. Awake subscribes to the
 * recovery-second stream and to the merged max, exceeded and current stamina streams. Each
 * emission rewrites the timer and calls UpdateStamina, and Setup forces the same refresh without
 * waiting for an emission.
 */
using Y3.Data;
using Y3.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using static UserManager;
using Envr;
using Race.User.Logic;

public class SpecialStaminaBar:MonoBehaviour
{
    #region-----SerializeField
    [SerializeField]
    private Text timer;
    [SerializeField]
    private Image gaugeImg;
    [SerializeField]
    private Text gaugeNumber;
    [SerializeField]
    private Text gaugeNumberFull;
    #endregion

    #region---- Board Message
    public void Awake()
    {
        // Both subscriptions are bound to this component with AddTo, so they are disposed when its
        // GameObject is destroyed.
        IData.WeekdayStamina.FullRecoverySecondObservable().Subscribe(_ =>
        {
            ConvertUtil.SetText(timer, IData.WeekdayStamina.TimeLeft(), "--:--");
            UpdateStamina();
        }).AddTo(this);

        Observable.Merge(
            IData.WeekdayStamina.MaxWeekdayStamina,
            IData.WeekdayStamina.ExceededWeekdayStamina,
            IData.WeekdayStamina.CurrentWeekdayStamina).
            Subscribe(_ =>
        {
            ConvertUtil.SetText(timer, IData.WeekdayStamina.TimeLeft(), "--:--");
            UpdateStamina();
        }).AddTo(this);

        
    }

    public void Setup(ChapterData data)
    {
        UpdateStamina();
    }

    #endregion

    #region---- 

    private void UpdateStamina() {
        if (gaugeNumber != null)
        {
            gaugeNumber.text = IData.WeekdayStamina.CurrentWeekdayStamina.Value.ToString();
        }
        if (gaugeNumberFull != null)
        {
            gaugeNumberFull.text = IData.WeekdayStamina.CurrentWeekdayStamina.Value + "/" + IData.WeekdayStamina.MaxWeekdayStamina.Value;
        }
        // Casting the numerator makes this float division, so 30 current over 60 max gives a fill
        // of 0.5; Image clamps a ratio above 1 to a full gauge.
        float rate = (float)IData.WeekdayStamina.CurrentWeekdayStamina.Value / IData.WeekdayStamina.MaxWeekdayStamina.Value;
        gaugeImg.fillAmount = rate;
    }
    #endregion
}
