/*
 * Box capacity variant of the billing point popup. It shows current capacity and capacity after
 * purchase, capped at the given maximum, and disables the action once the box is at that maximum.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Entities;
using Y3.UI;
using Y3.Utils;

namespace Y3.Shop
{
    public class ConfirmUseUdonIncreaseBoxView : ConfirmUseUdon
    {
        public void ShowInfo(int useNum, int addCapacity, int maxCapacity)
        {
            base.ShowInfo(useNum);

            // At or above the maximum, the before and after numbers are equal, the box-max message
            // is shown and the action button is disabled.
            if (UserManager.IData.BoxCapacity.Value >= maxCapacity)
            {
                txtContent.text = ConvertUtil.ConvertToString(TextData.IDs.Shop_BoxMax);
                txtNumberBefore.text = UserManager.IData.BoxCapacity.Value.ToString();
                txtNumberAfter.text = UserManager.IData.BoxCapacity.Value.ToString();
                btnRecoverStamina.interactable = false;
            }
            else
            {
                // For example, capacity 280, addCapacity 50 and maximum 300 give 300.
                var boxBuyAfter = Mathf.Min(UserManager.IData.BoxCapacity.Value + addCapacity, maxCapacity);
                Debug.LogFormat("box {0} {1}", useNum, addCapacity);
                txtContent.text = TextData.Format(TextData.IDs.Shop_BoxUpgrade_Disc, useNum, addCapacity);
                txtNumberBefore.text = UserManager.IData.BoxCapacity.Value.ToString();
                txtNumberAfter.text = boxBuyAfter.ToString();
            }
        }

        public override void UpdateInfo()
        {
            base.UpdateInfo();
            // Reads BoxCapacity, which the caller updates from the server before calling
            // UpdateInfo.
            txtNumberFinal.text = UserManager.IData.BoxCapacity.Value.ToString();
        }
    }
}
