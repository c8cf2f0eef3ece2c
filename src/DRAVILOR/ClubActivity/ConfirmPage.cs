/*
 * Provides a confirmation page: submit opens an OK/Cancel modal and cancel returns to the previous
 * page. Awake wires both buttons once. Each time the page appears, the ClubActivityData passed in
 * decides whether submit is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using Y3.Entities;
using Y3.Utils;
using DRAVILOR.Data;
using Y3.Data;
using Y3.ClubActivity;

namespace DRAVILOR.ClubActivity
{
    public class ConfirmPage : BasePage
    {
        [SerializeField]
        private Button submitButton;
        [SerializeField]
        private Button cancelButton;


        void Awake()
        {
            submitButton.OnClickAsObservable().Subscribe(_ =>
            {
                Action yesAction = () => { };

                // Opens the generic OK/Cancel message box prefab with localized message and button
                // labels, passing yesAction for Yes and null as the cancel callback.
                ModalObject.Popup(
                    "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel",
                    "title",
                    TextData.Get(TextData.IDs.Cl_Activity_Request_1).text,
                    TextData.Get(TextData.IDs.Yes).text,
                    TextData.Get(TextData.IDs.Cancel).text,
                    yesAction,
                    null
                    );
            });

            cancelButton.OnClickAsObservable().Subscribe(_ => {
                GotoBackPage(null);
            });
        }

        public override void OnAppearWindow(object data)
        {
            base.OnAppearWindow(data);
            // The explicit cast throws InvalidCastException if data is of any other type.
            SetData((ClubActivityData)data);
        }
        void SetData(ClubActivityData data)
        {
            // Submit is enabled only when challenge_id equals 1; any other value, including 0,
            // disables it.
            var isSelectCard = data.challenge_id == 1;
            ChangeButtonInteractable(isSelectCard);
        }

        void ChangeButtonInteractable(bool boo)
        {
            this.submitButton.interactable = boo;
        }
    }
}
