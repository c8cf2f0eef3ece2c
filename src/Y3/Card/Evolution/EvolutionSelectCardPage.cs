/*
 * Card selection page for evolution. Tapping a card opens a status popup backed by ConfirmPage.
 * Its success button pushes an item popup while keeping the status popup open. Confirming there
 * dismisses the status popup, asks the scene controller to evolve the card, deducts resources
 * locally and loads the animation scene. Tutorial mode disables the cancel buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Card.Enhancement;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Tutorial;
using DRAVILOR.Card.Evolution;

namespace Y3.Card.Evolution
{
    /// <summary>
    /// 進化画面で使用される汎用カード選択画面
    /// </summary>
    public class EvolutionSelectCardPage : Y3.Card.Enhancement.SelectCardPage
    {
        private CardEvolutionSceneRootController controller { get { return SceneTransfer.GetSceneRootController<CardEvolutionSceneRootController>(gameObject.scene); } }

        /// <summary>
        /// These four fields are shared by the tap handler and the item popup, so the item popup
        /// always uses the card tapped last.
        /// </summary>
        Y3.Data.CardData cardData;
        Y3.Data.MasterCardData cardMaster;
        ConfirmPage confirmPage;

        ModalObject popup;

        public override void OnAppearWindow(object data)
        {
            // The base appearance runs only in the callback, after the controller has processed
            // the evolution item entities.
            controller.ProcessEvolutionItemsEntity(_ => { base.OnAppearWindow(data); }, null);
        }

        protected override void OnTap(Y3.View.Thumb.BaseThumbnailListController<Y3.Data.CardData>.TapObject x)
        {
            var id = x.data.id;
            // Reads the card by id from DataStore instead of using the tapped thumbnail's data.
            cardData = DataStore.CardData[id];
            cardMaster = MasterDataStore.GetCardData(cardData.master_id);

            popup = new ModalObject("Layouts/Prefabs/Modal/Card/ConfirmEvolutionStatus")
                .OnInit((cmp, _, __) =>
                {
                    confirmPage = cmp["base"].FetchComponent<ConfirmPage>();
                    confirmPage.SetData(cardData, cardMaster);

                    var judge = cmp["success"].FetchComponent<ModalComponent>();
                    // None keeps the status popup open when success is tapped. It is dismissed
                    // only when the item popup succeeds.
                    judge.ComponentDismiss = ModalComponent.ComponentDissmissEnum.None;
                    judge.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
                    {
                        ShowConfirmEvolutionItem();
                    });

                    if (TutorialRootController.Tutee)
                    {
                        controller.TutorialEvolutionConfirm(judge.GetComponent<Button>());
                        cmp["cancel"].FetchComponent<Button>().interactable = false;
                    }

                })
                .ShowPopup();
        }

        void ShowConfirmEvolutionItem()
        {
            var evoItemPopup = new ModalObject("Layouts/Prefabs/Modal/Card/ConfirmEvolutionItem");
            evoItemPopup.OnInit((cmp, _, __) =>
                {
                    cmp["base"].FetchComponent<ConfirmEvolutionContent>().SetData(cardMaster, confirmPage.DialogData);

                    if (TutorialRootController.Tutee)
                    {
                        controller.SetupModalButton(cmp["ok"].FetchComponent<Button>());
                        cmp["cancel"].FetchComponent<Button>().interactable = false;
                    }
                })
                .OnSuccess((cmp) =>
                {
                    popup.DismissPopup();
                    controller.ProcessEvolution(cardData,
                        result =>
                        {
                            // Resources are deducted locally only after ProcessEvolution delivers
                            // a result.
                            confirmPage.ConsumeResource();

                            var e = new EvolutionAnimationData()
                            {
                                Card = result.card,
                                OldCard = result.GetOldCard(),
                                WindowId = WindowId
                            };

                            // Loads the animation scene as a single scene, passing the evolution
                            // data with this page's WindowId.
                            SceneTransfer.LoadSceneSingle("App/Scenes/Card/EvolutionAnimationScene", null, e, false);
                        },
                        null);
                })
                .PushPopup();
        }

        /// <summary>
        /// 進化結果を表示する
        /// </summary>
        public void ShowConfirmEvolutionResult(EvolutionAnimationData data, System.Action onCallBack)
        {
            Y3.Sound.SoundUtil.PlayHomeBGM();

            var popup = new ModalObject("Layouts/Prefabs/Modal/Card/ConfirmEvolutionResult");
            popup.OnInit((cmp, _, __) =>
                {
                    cmp["base"].FetchComponent<ResultPage>().SetData(data);
                })
                .OnSuccess(cmp =>
                    {
                        // onCallBack runs only when the result popup succeeds.
                        onCallBack();
                    })
                .PushPopup();
        }
    }
}
