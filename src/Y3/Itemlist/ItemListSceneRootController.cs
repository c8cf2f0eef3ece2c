/*
 * Scene root for the item list. On start it returns the app to the start scene unless it is
 * running in the item list scene, and it holds the server calls that the list view triggers.
 * LoadItems fetches evolution, enhancement and stamina items into DataStore. Each Process method
 * opens a modal, sends the chosen action on confirm, patches local state from the response, and
 * then runs the caller's success callback, which the view uses to rebuild the visible tab.
 */
using System;
using UnityEngine.Events;
using biscuit.Utils;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Utils;

namespace Y3.Itemlist
{
    public class ItemListSceneRootController : GlobalNavSceneRootController
    {
        private void Start()
        {
            // Guards against this controller running in any other scene. The start scene is loaded
            // as a single scene, so it replaces what is open.
            if (this.gameObject.scene.name != "App/Scenes/Item/ItemListScene")
            {
                SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
            }
        }

        internal override void OnLoaded(object data = null)
        {
            base.OnLoaded();
        }

        /// <summary>
        /// Starts three independent requests. onSuccess fires only from the evolution response, so
        /// it can run before the enhancement or stamina stores are refreshed. It is not called when
        /// that request goes to the error or timeout callback.
        /// </summary>
        public void LoadItems(Action onSuccess)
        {
            EvolutionItemsEntity.Get(
                (x) =>
                {
                    DataStore.UpdateEvolutionItems(x);

                    onSuccess();
                },
                ApiErrorCallback,
                ApiTimeoutCallback);

            EnhancementItemsEntity.Get(
                (x) =>
                {
                    DataStore.UpdateEnhancementItems(x);
                },
                ApiErrorCallback,
                ApiTimeoutCallback);

            StaminaItemsEntity.Get(
                (x) =>
                {
                    DataStore.UpdateStaminaItemData(x);
                },
                ApiErrorCallback,
                ApiTimeoutCallback);
        }

        public void ProcessDisposeEnhacementItem(EnhancementItemData itemData, Action success)
        {
            // Shows the sale dialog filled with this item. On confirm, the quantity chosen in the
            // dialog is posted as a disposal.
            var disposalModal = new ModalObject("Layouts/Prefabs/Modal/ItemSaleDialog");
            disposalModal.OnInit((component, OnSuccess, OnFailure) =>
            {
                var dialogView = component["base"].FetchComponent<ItemSaleDialogView>();
                dialogView.SetData(itemData);
            })
            .OnSuccess((component) =>
            {
                var dialogView = component["base"].FetchComponent<ItemSaleDialogView>();
                // The dialog value is cast to int before it is sent and before it is used for the
                // coin credit.
                var quantity = (int)dialogView.GetValue();
                var request = new EnhancementItemDisposalEntity.Request(itemData.id, quantity);
                EnhancementItemDisposalEntity.Post(
                    request,
                    (resp) =>
                    {
                        // Coins are credited locally from the price: selling 3 with disposal_price
                        // 50 adds 150. The returned item then replaces the store entry under its
                        // own id.
                        UserManager.IData.GameCoinPoint.Value += quantity * itemData.MasterData().disposal_price;
                        DataStore.EnhancementItemData[resp.enhancement_item.id] = resp.enhancement_item;

                        success();
                    },
                    ApiErrorCallback,
                    ApiTimeoutCallback
                );
            })
            .ShowPopup();
        }

        /// <summary>
        /// Static, so the list view calls it without a controller instance. At or above max stamina
        /// it only shows an OK message and stops; otherwise it asks for confirmation, naming the
        /// item.
        /// </summary>
        public static void ProcessUseStaminaItem(StaminaItemData itemData, Action success)
        {
            if (UserManager.IData.CurrentStamina.Value >= UserManager.IData.MaxStamina.Value)
            {
                var errModal = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk");
                errModal.OnInit((comp, OnSuccess, OnFailure) =>
                {
                    comp["title"].FetchComponent<UnityEngine.UI.Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Confirm);
                    comp["label"].FetchComponent<UnityEngine.UI.Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Shop_StaminaMax);
                })
                .PushPopup();
            }
            else
            {
                var modal = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel");
                modal.OnInit((comp, OnSuccess, OnFailure) =>
                {
                    comp["title"].FetchComponent<UnityEngine.UI.Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Confirm);
                    comp["label"].FetchComponent<UnityEngine.UI.Text>().text =
                        TextData.Format(TextData.IDs.It_UI_UseConfirm, itemData.MasterData().name);
                })
                .OnSuccess((component) =>
                    {
                        // Using an item takes two steps. The POST creates a transaction, and then
                        // that transaction id, together with the same item id, goes into the PUT.
                        var request = new StaminaTransactionCreateEntity.Request(itemData.id);
                        StaminaTransactionCreateEntity.Post(
                            request,
                            (c) =>
                            {
                                var putrequest = new StaminaTransactionUpdateEntity.Request(request.item_id, c.transaction.id);
                                StaminaTransactionUpdateEntity.Put(
                                    putrequest,
                                    (resp) =>
                                    {
                                        // The local count drops by one only after the PUT
                                        // succeeds. Stamina is then set from the server's current,
                                        // max and full-recover values, and success lets the caller
                                        // rebuild.
                                        itemData.quantity--;
                                        SingletonMonoBehaviour<UserManager>.Instance.UpdateStamina(
                                        resp.stamina.current,
                                        resp.stamina.max,
                                        resp.stamina.full_recover_at);

                                        success();
                                    },
                                    APICallBack.Error,
                                    APICallBack.Timeout
                                );
                            },
                            APICallBack.Error,
                            APICallBack.Timeout);
                    }
                ).PushPopup();
            }
        }
    }
}
