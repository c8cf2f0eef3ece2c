/*
 * Read-only popup listing total, compensation and user-charge coin amounts, each with thousand
 * separators and a unit suffix, closed by its OK button.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Sound;
using Y3.Utils;
using DRAVILOR.Sound;

namespace Y3.Shop
{
    public class IABItemStatsPopupView : MonoBehaviour
    {
        [SerializeField] Text txtTitle;
        [SerializeField] Button btnOk;
        [SerializeField] Text txtTotalCoin;
        [SerializeField] Text txtCompensationCoin;
        [SerializeField] Text txtUserChargeCoin;

        void Start()
        {
            btnOk.onClick.AddListener(Hide);
        }

        public void SetContent(int totalCoin, int compensationCoin, int userChargeCoin)
        {
            // For example, 12345 shows as "12,345" in a comma-grouping culture, followed by the
            // unit text.
            txtTotalCoin.text = totalCoin.ToString("N0") + TextData.Get(TextData.IDs.Shop_UnitCoinBuyItemStats).text;
            txtCompensationCoin.text = compensationCoin.ToString("N0") + TextData.Get(TextData.IDs.Shop_UnitCoinBuyItemStats).text;
            txtUserChargeCoin.text = userChargeCoin.ToString("N0") + TextData.Get(TextData.IDs.Shop_UnitCoinBuyItemStats).text;
        }

        void Hide()
        {
            if (null != gameObject)
            {
                Destroy(gameObject);
            }
            // Closing also hides the global input blocker and plays the OK sound.
            BlockInputManager.Instance.Hide();
            Conductor.PlaySE(SEList.system_se_ok_button);
        }
    }
}
