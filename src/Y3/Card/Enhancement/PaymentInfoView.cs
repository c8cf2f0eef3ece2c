/*
 * Shows the player's coins, the cost of the chosen enhancement and the balance left after paying,
 * all with thousands separators. Reset clears the cost to 0, and SetData recomputes the balance
 * and flags a shortfall.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card.Enhancement
{
    //	Display usage fee.
    public class PaymentInfoView : MonoBehaviour
    {
        [SerializeField]
        private Text currentCashLabel;
        [SerializeField]
        private Text requiredCashLabel;
        [SerializeField]
        private Text resultCashLabel;
        [SerializeField]
        private Image moneyShortBg;

        public void Reset()
        {
            // Before any cost is chosen, the balance equals the current coins and takes their
            // color.
            resultCashLabel.text = currentCashLabel.text = string.Format("{0:#,0}", UserManager.IData.GetDisplayGameCoinPoint());
            requiredCashLabel.text = "0";
            resultCashLabel.color = currentCashLabel.color;
            moneyShortBg.gameObject.SetActive(false);
        }

        public void SetData(int requireValue)
        {
            requiredCashLabel.text = string.Format("{0:#,0}", requireValue);
            // The balance is raw coins minus cost, passed through GetDisplayGameCoinPoint. A
            // negative result turns the label red and shows the shortage background.
            var result = UserManager.IData.GetDisplayGameCoinPoint(UserManager.IData.GameCoinPoint.Value - requireValue);
            resultCashLabel.text = string.Format("{0:#,0}", result);

            if (result < 0)
            {
                resultCashLabel.color = Color.red;
                moneyShortBg.gameObject.SetActive(true);
            }
            else
            {
                resultCashLabel.color = currentCashLabel.color;
                moneyShortBg.gameObject.SetActive(false);
            }
        }

    }
}
