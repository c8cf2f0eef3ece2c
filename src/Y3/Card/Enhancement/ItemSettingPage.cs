/*
 * Page where the player picks an enhancement item and count for one card, then runs the
 * enhancement. OnAppearWindow takes a Model, resets the card, preview and payment views, and
 * leaves submit disabled. Each count change in itemSelector goes through OnUpdateItemNum, which
 * first clamps the count in ValidUseItem and then refreshes the preview and cost. Submit checks
 * the count and coins and asks for confirmation, twice for high-rare items. StartProcess sends the
 * request through the scene controller, and the result modal then returns to item select, reopens
 * this page with refreshed data for another round, or on cancel goes to card select.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;
using Y3.Data;
using Y3.Utils;
using System.Linq;
using Y3.Tutorial;
using P31RestKit;
using Y3.Scene;
using biscuit.Utils;
using DRAVILOR.Card.Enhancement;

namespace Y3.Card.Enhancement
{
    public class ItemSettingPage : BasePage
    {
        /// <summary>
        /// Input passed to OnAppearWindow: the card to enhance and the item preselected in
        /// itemSelector.
        /// </summary>
        public struct Model
        {
            public CardData cardData;
            public EnhancementItemData itemData;

        }

        Model model;

        [SerializeField] private CardThumbnail card;

        [SerializeField] private Button submit;

        [SerializeField] private ItemSelector itemSelector;

        [SerializeField] private CardInfoView cardInfo;

        [SerializeField] private PaymentInfoView paymentInfo;

        [SerializeField] private ConfirmEnchanceItem confirmPrefab;

        [SerializeField] private Button maxButton;

        CardData cardData;

        static long lastCardId = 0;

        bool isLevelMax;

        bool isSkillLevelMax;

        int canUseNum = 0;

        CardEnhancementSceneRootController controller;

        protected void Awake()
        {
            submit.OnClickAsObservable().Subscribe(_ =>
            {
                Submit();
            });

            itemSelector.Initialize(1, 10);

            // Clearing first leaves OnUpdateItemNum as the only listener on count updates.
            itemSelector.onUpdateNum.RemoveAllListeners();
            itemSelector.onUpdateNum.AddListener(OnUpdateItemNum);
        }

        public override void OnAppearWindow(object data)
        {
            // data must be a Model; the unboxing cast throws on anything else, including null.
            model = (Model)data;
            cardData = model.cardData;

            card.SetData(cardData);
            card.SetDisplayMode(CardThumbnail.DisplayMode.Enhancement);

            cardInfo.SetData(cardData);

            paymentInfo.Reset();

            // Submit stays disabled until a count update arrives through OnUpdateItemNum.
            submit.interactable = false;

            this.isLevelMax = cardData.level >= cardData.MasterData().max_level;
            isSkillLevelMax = cardData.active_skill_level >= 20;

            itemSelector.SetData(model.itemData);

            this.controller = GetSceneRootController<CardEnhancementSceneRootController>();
        }

        void OnUpdateItemNum()
        {
            // ValidUseItem runs first because it may lower itemSelector.NumUse, so the preview and
            // the cost both use the clamped count.
            EnhancementItemData itemData = DataStore.EnhancementItemData[itemSelector.ID];

            var afterLv = ValidUseItem(itemData);

            cardInfo.SetData(cardData, itemData, afterLv, itemSelector.NumUse);

            var cost = LogicUtil.CalcRequiredEnhacementMoney(itemSelector.NumUse, cardData, itemData);

            paymentInfo.SetData(cost);

            // Submit is enabled only when the count exceeds canUseNum, which starts at 0, so at
            // least one item must be chosen.
            submit.interactable = (itemSelector.NumUse > canUseNum);
        }

        /// <summary>
        /// Caps the usable count on the selector and returns the level row the card reaches with
        /// that count.
        /// </summary>
        MasterCardLevelData ValidUseItem(EnhancementItemData item)
        {
            var cardMaster = cardData.MasterData();

            var itemData = item.MasterData();

            var supplyexp = itemData.exp * itemSelector.NumUse;

            var lvMasters = MasterDataStore.GetCardLevelData();

            // The row one below max level in the card's level category; its max_exp is the cap
            // used below. First throws if no such row exists.
            var levelMax = lvMasters.First(i => ((i.level == (cardMaster.max_level - 1)) && (i.level_category == cardMaster.level_category)));

            // Default cap: the owned quantity, but never more than 10.
            var supplymax = Mathf.Min(10, item.quantity);

            var posibility = LogicUtil.CalcEnchancementChance(item, cardData.active_skill_id, cardData.active_skill_level, itemSelector.NumUse);

            // With a chance of 1 or more, the cap becomes the count divided by the chance, rounded
            // up. For example, 3 items at chance 1.5 give ceil(2.0) = 2. This replaces the
            // quantity-based cap.
            if (posibility >= 1)
            {
                supplymax = Mathf.CeilToInt(itemSelector.NumUse / posibility);
            }

            // For items without skill potential, exp past the cap is not used, so the cap becomes
            // the fewest items that reach it. Cap 1000, card exp 850 and item exp 100 give
            // ceil(1.5) = 2. The float cast avoids integer division.
            if (supplyexp + cardData.exp > levelMax.max_exp && item.active_skill_level_potential <= 0)
            {
                supplymax = Mathf.CeilToInt((levelMax.max_exp - cardData.exp) / (float)itemData.exp);
            }

            itemSelector.Max = supplymax;

            // The count is clamped to the new cap, and exp is recomputed with the clamped count
            // before looking up the resulting level.
            itemSelector.NumUse = Mathf.Clamp(itemSelector.NumUse, 0, supplymax);

            supplyexp = itemData.exp * itemSelector.NumUse;

            return LogicUtil.GetLevelFromExp(cardMaster.level_category, supplyexp + cardData.exp);
        }

        void ShowLevelMax()
        {
            ModalObject.Popup(
                "Layouts/Prefabs/Modal/GenericMsgBoxOk",
                ConvertUtil.ConvertToString(TextData.IDs.Card_Enh_Warning),
                ConvertUtil.ConvertToString(TextData.IDs.Card_Enh_lvmax_msg),
                ConvertUtil.ConvertToString(TextData.IDs.Ok)
            );
        }

        void ShowMoneyShort()
        {
            ModalObject.Popup(
                "Layouts/Prefabs/Modal/GenericMsgBoxOk",
                ConvertUtil.ConvertToString(TextData.IDs.Card_Enh_Warning),
                TextData.Format(TextData.IDs.Short_1, TextData.IDs.Coin),
                ConvertUtil.ConvertToString(TextData.IDs.Ok)
            );
        }

        void ShowInvalid()
        {
            ModalObject.Popup(
                "Layouts/Prefabs/Modal/GenericMsgBoxOk",
                TextData.Get(TextData.IDs.Rm_Enhancement).text,
                TextData.Format(TextData.IDs.PleaseSelect_1, TextData.IDs.EnhanceMaterial),
                TextData.Get(TextData.IDs.Confirm).text
            );
        }


        void ShowFinalConfirm( EnhancementResultEntitiy.Request req, EnhancementItemData item )
        {
            ModalObject.Popup(
                "Layouts/Prefabs/Modal/BlackAutoTextBox",
                TextData.Get(TextData.IDs.Confirm).text,
                ConvertUtil.ConvertToString(TextData.IDs.Confirm_HighRare),
                ConvertUtil.ConvertToString(TextData.IDs.Ok),
                ConvertUtil.ConvertToString(TextData.IDs.Cancel),
                () =>
                {
                    StartProcess( req, item );
                }
            );
        }

        [SerializeField] private ModalComponent resultModal;

        /// <summary>
        /// Checks run in order: at least one item, then enough coins. Each failure shows its popup
        /// and stops.
        /// </summary>
        void Submit()
        {
            if (itemSelector.NumUse < 1)
            {
                ShowInvalid();

                return;
            }

            var itemData = DataStore.EnhancementItemData[itemSelector.ID];

            if (!EnoughMoney(itemSelector.NumUse, itemData))
            {
                ShowMoneyShort();

                return;
            }

            // The request captures the count now; the confirmation modal reads the selector again
            // when it initializes.
            var req = new EnhancementResultEntitiy.Request(cardData.id, itemSelector.ID, itemSelector.NumUse);

            //	Ask about normal confirmation.
            var confirm = new ModalObject(confirmPrefab.gameObject.GetComponent<ModalComponent>());
            confirm.OnInit((comp, OnSuccess, OnFailure) =>
            {
                comp["base"].FetchComponent<ConfirmEnchanceItem>().SetupData(cardData, DataStore.EnhancementItemData[itemSelector.ID], itemSelector.NumUse);

                // During the tutorial, the confirm OK button is handed to the scene controller.
                if( TutorialRootController.Tutee ){
                    controller.SetupModalButton( comp["ok"].FetchComponent<Button>() );
                }
            })
            .OnSuccess(comp =>
            {
                //	Ask about high-rare item.
                if( ConstsSettings.IsHighRareItem( itemData ) ){
                    ShowFinalConfirm( req, itemData );
                    return;
                }

                StartProcess( req, itemData );
            })
            .ShowPopup();
        }

        void StartProcess( EnhancementResultEntitiy.Request req, EnhancementItemData itemData )
        {
            // Blocks back-key changes while the request runs; the result modal's OK and cancel
            // handlers clear the flag again.
            SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = true;

            // Cloned before the request so the result page can compare the card before and after.
            var startCard = cardData.Clone();

            controller.ProcessEnhancement(req, (result, suc) =>
            {
                var model = new ResultPage.Model
                {
                    oldCard = startCard,
                    sourceItem = itemData,
                    itemQuantity = req.enhancement_item.quantity,
                    result = result
                };

                //	古いキャッシュを、更新した情報をもとに上書きして新しくする
                cardData = DataStore.GetCardData(startCard.ID());

                //	前の情報を初期化してからResultをだす
                cardInfo.SetData(cardData);
                // ShowResult receives suc, which its OK handler calls before moving on.
                ShowResult(model, suc);

                // Local item stock drops by the quantity sent in the request, and an emptied item
                // is removed from DataStore.
                itemData.quantity -= req.enhancement_item.quantity;
                if (itemData.quantity <= 0)
                {
                    DataStore.EnhancementItemData.Remove(itemData.id);
                }
            });
        }

        void ShowResult( ResultPage.Model model, System.Action success )
        {
            // resultDialog keeps the modal so SetTutorialResult can dismiss it.
            resultDialog = new ModalObject( resultModal )
                .OnInit((comp, OnSuccess, OnFailure) =>
                {
                    comp["base"].FetchComponent<ResultPage>().Setup(model);

                    if( TutorialRootController.Tutee ){
                        SetTutorialResult();
                    }
                })
                .OnSuccess(comp =>
                {
                    //	Do callback to process enhancement process.
                    success();

                    // EnableContinueEnhance on the result page chooses between returning to item
                    // select and staying on this page.
                    var page = comp["base"].FetchComponent<ResultPage>();
                    // 連続強化できなければ、強化画面にもどる
                    if ( !page.EnableContinueEnhance )
                    {
                        //	強化画面に戻る
                        controller.GotoSelectItem();
                        SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = false;
                        SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = false;
                        return;
                    }

                    //	連続強化のときは強化したカードの最新情報をもとに、表示を上書きする
                    var nextModel = new ItemSettingPage.Model
                    {
                        cardData = cardData,
                        itemData = DataStore.EnhancementItemData[model.sourceItem.ID()]
                    };

                    // Reruns the page setup with the refreshed card and item, so another
                    // enhancement can start at once.
                    OnAppearWindow(nextModel);

                    //	Prevent rare case crash filter after enhancement.
                    SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = false;
                    SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = false;
                })
                .OnCancel(() => 
                {
                    // Cancel leaves for card select.
                    controller.GotoSelectCard();

                    //	Prevent rare case crash filter after enhancement.
                    SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = false;
                    SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = false;
                })
                .OnClose(() => 
                {
            // Closing the modal frees SD images through GameResourceManager.
            SingletonMonoBehaviour<GameResourceManager>.Instance.CleanSDImages();
        })
        .ShowPopup();
        }

        bool EnoughMoney(int useNum, EnhancementItemData item)
        {
            // Same cost formula as the preview in OnUpdateItemNum, compared with the raw coin
            // value.
            int value = LogicUtil.CalcRequiredEnhacementMoney(useNum, cardData, item);
            return (UserManager.IData.GameCoinPoint.Value >= value);
        }

        #region Tutorial

        public void SetTutorial()
        {
            // The item's tap calls this before the page has appeared (and set its controller).
            this.controller = GetSceneRootController<CardEnhancementSceneRootController>();
            // The tutorial highlights the max button first, then the submit button once that step
            // completes.
            controller.NextUI(maxButton.gameObject, () =>
            {	
                controller.NextUI(submit.gameObject, null);
            });
        }

        ModalObject resultDialog;

        void SetTutorialResult()
        {
            // The controller is looked up through this object's scene, not taken from the field.
            var controller = SceneTransfer.GetSceneRootController<CardEnhancementSceneRootController>(this.gameObject.scene);

            controller.TutorialEnhancementResult(() =>
            {
                // When the tutorial finishes the result step, it dismisses the result modal with
                // true.
                resultDialog.DismissPopup(true);
            });
        }

        #endregion
    }
}
