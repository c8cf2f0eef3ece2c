/*
 * Sets the shared container to the Billing gacha kind and shows the user's paid and free billing
 * point balances. The controller fills both balances through a callback, and they stay blank until
 * it does.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using DRAVILOR.UI;
using Y3.Utils;
using Y3.Data;

namespace DRAVILOR.Gacha.Top
{
    public class BillingContainer : BaseContainer
    {
        [SerializeField]
        Text PayBillingPtTxt;   //!< 購入　ガチャ用　課金ポイント
        [SerializeField]
        Text FreeBillingPtTxt; //!< フリー　ガチャ用　課金ポイント
        protected void Awake()
        {
            kind = Gacha.Kind.Billing;
            // Both balances start blank so that no stale numbers show before the callback arrives.
            PayBillingPtTxt.text = FreeBillingPtTxt.text = string.Empty;
        }

        protected void Start()
        {
            controller.UpdateBillingPt(UpdateBillingPt);
        }

        /// <summary>
        ///    課金ポイント更新
        /// </summary>
        public void UpdateBillingPt(IABItemStatsEntity status)
        {
            // Values are capped at the display maximum and formatted with thousands separators, so
            // 1234567 becomes "1,234,567" when it is under the cap.
            PayBillingPtTxt.text = Mathf.Min(DisplayMaxCount.BillingPoint, status.paid_point).ToString("N0");
            FreeBillingPtTxt.text = Mathf.Min(DisplayMaxCount.BillingPoint, status.free_point).ToString("N0");
        }
    }
}
