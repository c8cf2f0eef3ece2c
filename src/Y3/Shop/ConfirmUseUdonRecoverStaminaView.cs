/*
 * Stamina recovery variant of the billing point popup. It shows current stamina and stamina after
 * recovery, and disables the action when stamina is already full.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Y3.Entities;
using Y3.UI;
using Y3.Utils;

namespace Y3.Shop
{

    public class ConfirmUseUdonRecoverStaminaView : ConfirmUseUdon
    {

        [SerializeField] Text txtExplain;
        [SerializeField] Image imgItemIcon;

        void Awake()
        {
            // Falls back to the billing point icon when the prefab sets no sprite.
            if (imgItemIcon.sprite == null)
            {
                imgItemIcon.sprite = ResourceUtil.GetBillingPointIcon();
            }
        }
        public override void ShowInfo(int useNum = 1)
        {
            if (UserManager.IData.CurrentStamina.Value >= UserManager.IData.MaxStamina.Value)
            {
                // With full stamina the cost is passed as 0, so the after balance equals the
                // current one. Both stamina numbers show the maximum.
                base.ShowInfo(0);
                txtExplain.text = String.Empty;
                txtContent.text = ConvertUtil.ConvertToString(TextData.IDs.Shop_StaminaMax);
                btnRecoverStamina.interactable = false;
                txtNumberAfter.text = txtNumberBefore.text = UserManager.IData.MaxStamina.Value.ToString();
            }
            else
            {
                base.ShowInfo(useNum);
                txtExplain.text = ConvertUtil.ConvertToString(TextData.IDs.Shop_RecoverStamina_Notice);
                txtContent.text = TextData.Format(TextData.IDs.Shop_ContentUseUdonForRecoverStamina, useNum);
                txtNumberBefore.text = UserManager.IData.CurrentStamina.Value.ToString();
                // The after value is current plus maximum and is not capped; for example, 30
                // current and 100 maximum show 130.
                txtNumberAfter.text = (UserManager.IData.CurrentStamina.Value + UserManager.IData.MaxStamina.Value).ToString();
            }
        }

        public override void UpdateInfo()
        {
            base.UpdateInfo();
            // Reads CurrentStamina, which UpdateStamina sets from the server response before this
            // runs.
            txtNumberFinal.text = UserManager.IData.CurrentStamina.Value.ToString();
        }
    }
}
