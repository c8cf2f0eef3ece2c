/*
 * Base confirmation popup for spending billing points. ShowInfo shows the balance before and after
 * a cost. The action button raises onSubmit, and UpdateInfo switches to a success view with a
 * happy character and the new balance. Cancel and OK both destroy the popup and hide the input
 * blocker. Subclasses add their own before and after numbers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Y3.Entities;
using Y3.Sound;
using Y3.UI;
using Y3.Utils;
using DRAVILOR.Sound;

namespace Y3.Shop
{
    public class ConfirmUseUdon : MonoBehaviour
    {
        [SerializeField] RectTransform charaTarget;
        [SerializeField] Button btnCancel;
        [SerializeField] protected Button btnRecoverStamina;
        [SerializeField] Button btnOK;
        [SerializeField] GameObject infoUseObj;
        [SerializeField] GameObject successUseObj;
        [SerializeField] protected Text txtContent;
        [SerializeField] protected Text txtUdonNumBefore;
        [SerializeField] protected Text txtUdonNumAfter;
        [SerializeField] protected Text txtNumberBefore;
        [SerializeField] protected Text txtNumberAfter;
        [SerializeField] protected Text txtUdonNumFinal;
        [SerializeField] protected Text txtNumberFinal;
        /// <summary>
        /// Must be assigned before the action button can be pressed, since DoAction invokes it
        /// directly.
        /// </summary>
        public Action onSubmit;

        void Start()
        {
            InitEvent();
        }

        void InitEvent()
        {
            // Every popup starts in the info state; UpdateInfo later swaps to the success state.
            infoUseObj.SetActive(true);
            successUseObj.SetActive(false);

            btnCancel.onClick.AddListener(Hide);
            // This one action button is used by every subclass, including the box capacity popup.
            btnRecoverStamina.onClick.AddListener(DoAction);
            btnOK.onClick.AddListener(Hide);
        }

        public virtual void ShowInfo(int useNum)
        {
            txtUdonNumBefore.text = UserManager.IData.GetDisplayBillingPoint().ToString("N0");
            // The after balance is BillingPoint minus the cost, passed through
            // GetDisplayBillingPoint.
            txtUdonNumAfter.text = string.Format(TextData.Get(TextData.IDs.Shop_Num).text, UserManager.IData.GetDisplayBillingPoint(UserManager.IData.BillingPoint.Value - useNum).ToString("N0"));
            // When the balance is short, only the action button's label changes here; the button
            // stays enabled and still raises onSubmit.
            if (UserManager.IData.BillingPoint.Value < useNum)
            {
                btnRecoverStamina.GetComponentInChildren<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Shop_Buy_Gold_In_Shop);
            }
        }

        public virtual void UpdateInfo()
        {
            infoUseObj.SetActive(false);
            successUseObj.SetActive(true);
            // A new character is created under charaTarget on each call.
            var sdCharacter = EffectCreator.CreateSDCharacter(charaTarget, false);
            sdCharacter.SetHappy();

            txtUdonNumFinal.text = string.Format(TextData.Get(TextData.IDs.Shop_Num).text, UserManager.IData.GetDisplayBillingPoint().ToString("N0"));
        }

        public void SetOkButtonActive(bool value)
        {
            btnOK.gameObject.SetActive(value);
        }

        void Hide()
        {
            Conductor.PlaySE(SEList.system_se_cancel_button);
            if (null != gameObject)
            {
                Destroy(gameObject);
            }
            // The global input blocker is hidden together with the popup.
            BlockInputManager.Instance.Hide();
        }

        void DoAction()
        {
            Conductor.PlaySE(SEList.system_se_ok_button);
            onSubmit.Invoke();
        }
    }
}
