/*
 * Drives the shop screen. On load it fetches the shop data from the server, then selects a tab
 * toggle. List tabs instantiate a purchase list view under popupListObj, while the IAB and
 * accounting tabs load an additive sub-scene tracked on a stack. Switching tabs through
 * ChangeButtonState unloads the sub-scene and destroys lists and popups, so only one tab's content
 * exists at a time. A purchase runs a create-then-update transaction pair; a per-kind completion
 * handler then updates local owned counts, deducts coins locally through UpdateUserCoin and shows
 * a thank-you dialog.
 */
using biscuit.Network;
using biscuit.Utils;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR;
using DRAVILOR.Data;
using Y3.Entities;
using Y3.Scene;
using DRAVILOR.Sound;
using Y3.Utils;
using Y3.Shop;
using Y3.Data;
using Y3.Sound;

namespace DRAVILOR.Shop
{
    public class ShopSceneRootController : SceneRootController, ICacheable
    {
        /// <summary>
        /// The order of these toggles defines the tab indexes: OnLoaded uses 4 for the IAB
        /// sub-scene and 5 for the accounting sub-scene, and ChangeButtonState treats indexes below
        /// 4 as list tabs.
        /// </summary>
        [SerializeField]
        List<ButtonItem> buttons;

        [SerializeField]
        UnityEngine.UI.Button closeButton;

        [SerializeField]
        BuyAccessoryListView buyAccessoryListPrefab;   //アクセサリー購入用リスト

        [SerializeField]
        BuyItemListView buyItemListPrefab;     //アイテム購入用リスト

        [SerializeField]
        BuyCardItemListView buyCardListPrefab;   //カードスケッチ購入用リスト

        [SerializeField]
        BuyRoomItemListView buyRoomItemListPrefab;   //部屋アイテム購入用リスト

        /// <summary>
        /// Parent of the instantiated purchase list views; DestroyAllList empties it on each tab
        /// switch.
        /// </summary>
        [SerializeField]
        private Transform popupListObj;

        /// <summary>
        /// Parent handed to the list views for their popups; its children are destroyed on each tab
        /// switch.
        /// </summary>
        [SerializeField]
        private Transform popupContainerObj;

        /// <summary>
        /// Active while a list popup is open; turned off on popup close, on tab switch and during
        /// load.
        /// </summary>
        [SerializeField]
        GameObject layerBlockInput;  //入力受付用ブロック

        [SerializeField]
        Text billingPtTxt;

        [SerializeField]
        Text gameCoinPtTxt;

        [SerializeField]
        Text braveCoinPtTxt;

        [SerializeField]
        UnityEngine.UI.Button nextButton;

        [SerializeField]
        UnityEngine.UI.Button prevButton;

        [SerializeField]
        private UILoading loading;

        /// <summary>
        /// Instances made from the prefabs. Unity's null check turns true once DestroyAllList has
        /// destroyed them, so revisiting a tab builds a fresh list.
        /// </summary>
        BuyAccessoryListView buyAccessoryList;

        BuyItemListView buyItemList;

        BuyCardItemListView buyCardList;

        BuyRoomItemListView buyRoomItemList;

        /// <summary>
        /// Shop response read by GetShopData; it stays null until OnDataLoadComplete runs.
        /// </summary>
        ShopEntity data;

        /// <summary>
        /// Index into buttons of the active tab. The value -1 means none, which lets the first
        /// selection pass the duplicate check in ChangeButtonState.
        /// </summary>
        int selectedIndex = -1;

        /// <summary>
        /// Paths of additively loaded sub-scenes; created lazily by AddSubScene and popped one at a
        /// time by UnloadSubSceneLoad.
        /// </summary>
        Stack<string> subScenes;
        Toggle currentToggle;

        /// <summary>
        /// One-shot parameter for the accounting sub-scene, set by OnLoaded and cleared after
        /// ShowAccountingItemScene passes it on.
        /// </summary>
        string accountSceneParam;

        /// <summary>
        /// Only the selected tab index is cached; OnRestore casts the stored value back to int, so
        /// it must be the boxed int stored here.
        /// </summary>
        public CacheObject Cache => new CacheObject { value = this.selectedIndex };

        public void OnRestore(CacheObject cache)
        {
            this.selectedIndex = (int)cache.value;
        }

        /// <summary>
        /// If the scene name differs from the shop scene path, the start scene is loaded instead.
        /// </summary>
        void Start()
        {
            if (gameObject.scene.name != "App/Scenes/Shop/ShopScene")
                SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
        }

        /// <summary>
        /// Pairs a tab toggle with a scene path, serialized so both can be set in the inspector.
        /// </summary>
        [Serializable]
        public class ButtonItem
        {
            public string scenePath;
            public Toggle button;
        }

        internal override void OnLoaded(object data)
        {
            base.OnLoaded(data);

            // The value -1 means no tab was requested, so OnDataLoadComplete falls back to the
            // first toggle.
            int first = -1;
            if (data != null)
            {
                // The load parameter picks the starting tab; for example, the BuyBoxCapacity
                // variant opens tab 5 and passes "BuyBoxCapacity" to the accounting scene.
                // Resetting selectedIndex clears any restored index, so the requested tab is not
                // skipped as already selected.
                switch (data.ToString())
                {
                    case "App/Scenes/Shop/ShopIABItemScene":
                        first = 4;
                        selectedIndex = -1;
                        break;
                    case "App/Scenes/Shop/ShopAccountingItemScene":
                        first = 5;
                        selectedIndex = -1;
                        accountSceneParam = "RecoverStamina";
                        break;
                    case "App/Scenes/Shop/ShopAccountingItemScene:BuyBoxCapacity":
                        first = 5;
                        selectedIndex = -1;
                        accountSceneParam = "BuyBoxCapacity";
                        break;
                    default:
                        break;
                }
            }

            // Each subscription rewrites its label with the formatted display value whenever the
            // point value changes; AddTo disposes it when this GameObject is destroyed.
            UserManager.IData.BillingPoint.Subscribe(_ =>
            {
                this.billingPtTxt.text = UserManager.IData.GetDisplayBillingPoint().ToString("N0");
            }).AddTo(this.gameObject);

            UserManager.IData.GameCoinPoint.Subscribe(_ =>
            {
                this.gameCoinPtTxt.text = UserManager.IData.GetDisplayGameCoinPoint().ToString("N0");
            }).AddTo(this.gameObject);

            UserManager.IData.BraveCoinPoint.Subscribe(_ =>
            {
                this.braveCoinPtTxt.text = UserManager.IData.GetDisplayBraveCoinPoint().ToString("N0");
            }).AddTo(this.gameObject);

            // The loading indicator stays on until the shop data arrives in OnDataLoadComplete.
            this.loading.SetLoading(true);

            PaymentManager.Instance.CheckIfAnyUnconsumeProduct(null, null);

            // The lambda captures first, so the requested tab survives the asynchronous request.
            BaseEntity<ShopEntity>.Get(x => OnDataLoadComplete(x, first), ApiErrorCallback, ApiTimeoutCallback);

            layerBlockInput.gameObject.SetActive(false);

            // Unloading this scene leads to OnUnload, which also unloads any open sub-scene.
            closeButton.onClick.AddListener(() =>
            {
                Conductor.PlaySE(SEList.system_se_cancel_button);
                SceneTransfer.UnloadScene(this.gameObject.scene);
            });

        }

        /// <summary>
        /// Sends one request for each master list that DataStore does not yet hold; the requests
        /// run independently and are not awaited here.
        /// </summary>
        void InitLoadItems()
        {
            if (DataStore.EvolutionItemData == null)
            {
                BaseEntity<EvolutionItemsEntity>.Get(x =>
                {
                    DataStore.UpdateEvolutionItems(x);
                }, ApiErrorCallback, ApiTimeoutCallback);
            }

            if (DataStore.EnhancementItemData == null)
            {
                BaseEntity<EnhancementItemsEntity>.Get(DataStore.UpdateEnhancementItems, ApiErrorCallback, ApiTimeoutCallback);
            }

            if (DataStore.StaminaItemData == null)
            {
                BaseEntity<StaminaItemsEntity>.Get(DataStore.UpdateStaminaItemData, ApiErrorCallback, ApiTimeoutCallback);
            }

            if (DataStore.AccessoryData == null)
            {
                BaseEntity<AccessoryListEntity>.Get(DataStore.UpdateAccessoryData, ApiErrorCallback, ApiTimeoutCallback);
            }

            if (DataStore.CardData == null)
            {
                BaseEntity<CardsEntity>.Get(DataStore.UpdateCardData, ApiErrorCallback, ApiTimeoutCallback);
            }

        }


        /// <summary>
        /// The base unload runs first, then the top sub-scene, if any, is unloaded.
        /// </summary>
        internal override void OnUnload(SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
        {
            base.OnUnload(transType);
            UnloadSubSceneLoad();
        }

        /// <summary>
        /// Stores the data and starts the master-list fetches before selecting a tab, so content
        /// built from the toggle change can read this.data; for example, first = 5 turns on
        /// buttons[5], and -1 turns on buttons[0].
        /// </summary>
        void OnDataLoadComplete(ShopEntity data, int first)
        {
            this.data = data;
            InitLoadItems();

            this.loading.SetLoading(false);

            if (first > -1)
                buttons[first].button.isOn = true;
            else
                buttons[0].button.isOn = true;
        }

        /// <summary>
        /// The values are indexes into data.shops. items, enhancement_items, evolution_items and
        /// room_items all equal 2, so they select the same shop entry.
        /// </summary>
        internal enum CategorizeByButton
        {
            cards = 0,
            accessories = 1,
            items = 2,
            enhancement_items = 2,
            evolution_items = 2,
            room_items = 2,
        }

        /// <summary>
        /// Returns true only when target is on and differs from the current tab. In that case it
        /// sets the scroll button visibility, records the index, unloads the sub-scene, destroys
        /// the lists and popups, and unblocks input. Turning a toggle off or reselecting the same
        /// tab changes nothing.
        /// </summary>
        bool ChangeButtonState(Toggle target = null)
        {

            if (!target.isOn)
            {
                return false;
            }

            var _index = buttons.FindIndex(obj => obj.button == target);

            if (_index == selectedIndex)
            {
                return false;
            }

            // InitItemList may override this visibility afterwards, based on the product count.
            nextButton.gameObject.SetActive(_index < 4);
            prevButton.gameObject.SetActive(_index < 4);

            selectedIndex = _index;

            UnloadSubSceneLoad();

            DestroyAllList();

            foreach (Transform child in popupContainerObj)
            {
                GameObject.Destroy(child.gameObject);
            }

            layerBlockInput.gameObject.SetActive(false);

            return true;
        }

        /// <summary>
        /// Pops just one entry; each tab switch unloads before a new sub-scene is pushed, so the
        /// stack holds at most one loaded path at a time.
        /// </summary>
        void UnloadSubSceneLoad()
        {
            if (subScenes != null && subScenes.Count > 0)
            {
                UnityEngine.SceneManagement.SceneManager.UnloadScene(subScenes.Pop());
            }
        }

        /// <summary>
        /// Fills a list view with the shop's products sorted by ascending order, sets the shop's
        /// end time, and wires popup input blocking and buying.
        /// </summary>
        private void InitItemList(IItemListView itemlist, ShopEntity.ShopData shopData,
            Action<ShopProductTransactionUpdateEntity, int, BaseBuyItemButton> onSuccess)
        {

            var shopItems = shopData.products;

            itemlist.SetData(shopItems.Values.OrderBy(arg => arg.order).ToList(), this.popupContainerObj);

            itemlist.SetEndTime(shopData.end_at);

            itemlist.onOpenPopup = () => 
            {
                layerBlockInput.SetActive(true);
            };

            itemlist.onClosePopup = () =>
            {
                layerBlockInput.SetActive(false);
            };

            // SelectedButton is read when the purchase succeeds, not when buy is pressed, and is
            // handed to the completion handler together with the quantity.
            itemlist.buyAction = (item, quantity) =>
            {
                BuyShopItem(shopData.id, item.id, quantity, trans =>
                {
                    onSuccess(trans, quantity, itemlist.SelectedButton);
                });
            };

            // More than three products shows and wires the scroll buttons; for example, 5 products
            // shows them and 3 hides them.
            nextButton.gameObject.SetActive(shopItems.Count > 3);
            prevButton.gameObject.SetActive(shopItems.Count > 3);
            if (shopItems.Count > 3)
            {
                itemlist.SetScrollButton(nextButton, prevButton);
            }

        }

        /// <summary>
        /// Casts the enum to its index in data.shops; for example, accessories reads shops[1].
        /// </summary>
        ShopEntity.ShopData GetShopData(CategorizeByButton kind)
        {
            return data.shops[(int)kind];
        }

        /// <summary>
        /// Plays the button sound only while sender is still off.
        /// </summary>
        public void PlayButtonSE(Toggle sender)
        {
            if (sender.isOn == false)
            {
                Conductor.PlaySE(SEList.system_se_common_button);
            }
        }

        /// <summary>
        /// Builds the list whenever the field is null, whatever ChangeButtonState returns;
        /// room_items is 2, the same shop entry as items.
        /// </summary>
        public void ShowItemScene(Toggle sender)
        {

            ChangeButtonState(sender);

            //シーンで表示している間はずっと表示しっぱなし
            if (buyItemList == null)
            {
                buyItemList = Instantiate(buyItemListPrefab, popupListObj, false);
                InitItemList(buyItemList,
                    GetShopData(CategorizeByButton.room_items),
                    OnBuyItemComplete);
            }
        }

        public void ShowRoomItemScene(Toggle sender)
        {
            ChangeButtonState(sender);

            //シーンで表示している間はずっと表示しっぱなし
            if (buyRoomItemList == null)
            {
                buyRoomItemList = Instantiate(buyRoomItemListPrefab, popupListObj, false);
                InitItemList(buyRoomItemList,
                     GetShopData(CategorizeByButton.room_items),
                     OnBuyRoomComplete);
            }
        }

        /// <summary>
        /// Returns early unless the tab actually changed, so a toggle turning off or a repeated
        /// selection loads no sub-scene.
        /// </summary>
        public void ShowIABItemScene(Toggle sender)
        {
            if (ChangeButtonState(sender) == false)
            {
                return;
            }

            SceneTransfer.LoadSceneAdditive("App/Scenes/Shop/ShopIABItemScene");

            AddSubScene("App/Scenes/Shop/ShopIABItemScene");
        }

        public void ShowAccountingItemScene(Toggle sender)
        {

            if (ChangeButtonState(sender) == false)
            {
                return;
            }

            // accountSceneParam is null unless OnLoaded set it, and it is cleared right after this
            // first use.
            SceneTransfer.LoadSceneAdditive("App/Scenes/Shop/ShopAccountingItemScene", null, this.accountSceneParam);

            AddSubScene("App/Scenes/Shop/ShopAccountingItemScene");

            this.accountSceneParam = null;
        }

        /// <summary>
        /// Builds the accessory list from shops[1] on the first visit, or after a tab switch
        /// destroyed it.
        /// </summary>
        public void ShowShopAccessoryItemScene(Toggle sender)
        {

            ChangeButtonState(sender);

            //シーンで表示している間はずっと表示しっぱなし
            if (buyAccessoryList == null)
            {
                buyAccessoryList = Instantiate(buyAccessoryListPrefab, popupListObj, false);
                InitItemList(buyAccessoryList,
                     GetShopData(CategorizeByButton.accessories),
                     OnBuyAccessoryComplete);
            }
        }

        /// <summary>
        /// Builds the card list from shops[0] on the first visit, or after a tab switch destroyed
        /// it.
        /// </summary>
        public void ShowShopCard(Toggle sender = null)
        {
            ChangeButtonState(sender);

            if (buyCardList == null)
            {
                buyCardList = Instantiate(buyCardListPrefab, popupListObj, false);

                InitItemList(buyCardList, GetShopData(CategorizeByButton.cards), OnBuyCardComplete);
            }
        }

        private void DestroyAllList()
        {
            foreach (Transform child in popupListObj)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Pushed after the load, so UnloadSubSceneLoad finds the path on the next tab switch or
        /// unload.
        /// </summary>
        void AddSubScene(string pathScene)
        {
            if (this.subScenes == null)
            {
                this.subScenes = new Stack<string>();
            }
            subScenes.Push(pathScene);
        }

        /// <summary>
        /// Sends two requests in sequence: the POST creates a transaction for the product and
        /// quantity, then the PUT completes it using the shop product id and transaction id from
        /// the create response. The loading overlay is hidden before onSuccess runs.
        /// </summary>
        private void BuyShopItem(string shopId, long itemId, int quantity, Action<ShopProductTransactionUpdateEntity> onSuccess)
        {
            LoadingManager.Instance.Show();
            //ショッピングトランザクション
            BaseEntity<ShopProductTransactionCreateEntity>.Post(
                new ShopProductTransactionCreateEntity.Request(shopId, itemId, quantity),
                (ShopProductTransactionCreateEntity t) =>
                {
                    //ショッピングトランザクションアップデート
                    BaseEntity<ShopProductTransactionUpdateEntity>.Put(new ShopProductTransactionUpdateEntity.Request(
                        shopId,
                        t.transaction.shop_product_id,
                        t.transaction.id
                        ), res =>
                        {
                            LoadingManager.Instance.Hide();
                            onSuccess(res);
                        }, ApiErrorCallback, ApiTimeoutCallback);
                },
                ApiErrorCallback, ApiTimeoutCallback);
        }

        /// <summary>
        /// The counts shown in the confirm popup depend on whether the accessory was already owned.
        /// </summary>
        void OnBuyAccessoryComplete(ShopProductTransactionUpdateEntity trans, int quantity, BaseBuyItemButton button)
        {
            var btn = (BuyAccessoryButton)button;

            //追加するアクセサリーの情報を格納するクラス。
            AccessoryData addAccessoryData;

            int hadCount = quantity;

            //存在する ＝ 購入済みまたは所持中
            if (btn.ExistData != null)
            {
                // Owned accessory: the local quantity grows by the purchase, and the button
                // reports the new total.
                btn.ExistData.quantity += quantity;
                addAccessoryData = btn.ExistData;
                hadCount = btn.GetHadCount();
            }
            else
            {
                //存在しない ＝ 初めて買う
                BaseEntity<AccessoryListEntity>.Get(x =>
                {
                    DataStore.UpdateAccessoryData(x); //データの取得

                    //はじめて
                    btn.SetData(btn.ShopItem);
                },
                ApiErrorCallback, ApiTimeoutCallback);

                addAccessoryData = new AccessoryData(btn.MasterData.ID());
                addAccessoryData.quantity = quantity - 1;//新たに1追加する実装のため、ここで-1
                hadCount = addAccessoryData.quantity;
            }

            // Deducts the coins and advances purchased_quantity before the popup reads the shop
            // item.
            UpdateBuyButton(trans.shop_id, btn, quantity);

            this.buyAccessoryList.ConfirmPopup.SetData(btn.MasterData, btn.ShopItem, hadCount);
            // Receives the quantity and next_quantity of the accessory record chosen above.
            this.buyAccessoryList.ConfirmPopup.SetPotential(addAccessoryData.quantity, addAccessoryData.next_quantity);

            ShowBuyCompleteDialog(TextData.Format(TextData.IDs.Shop_Buy_Card_Comp,
                btn.MasterData.rarity.ToString() + " " + btn.MasterData.name, quantity));

        }

        /// <summary>
        /// Works like the accessory handler, except that owned cards grow potential instead of
        /// quantity and a first purchase only refetches the card data.
        /// </summary>
        void OnBuyCardComplete(ShopProductTransactionUpdateEntity trans, int quantity, BaseBuyItemButton button)
        {

            var btn = (BuyCardButton)button;

            int hadCount = quantity;

            //存在する ＝ 購入済みまたは所持中
            if (btn.ExistData != null)
            {
                btn.ExistData.potential += quantity;
                hadCount = btn.GetHadCount();
            }
            else
            {
                BaseEntity<CardsEntity>.Get(e =>
                {
                    DataStore.UpdateCardData(e);
                    //はじめて
                    button.SetData(button.ShopItem);
                }, ApiErrorCallback, ApiTimeoutCallback);
            }

            UpdateBuyButton(trans.shop_id, btn, quantity);

            this.buyCardList.ConfirmPopup.SetData(btn.MasterData, btn.ShopItem, hadCount);

            // The rarity number is cast to CardRarity, so its enum name appears in the message.
            ShowBuyCompleteDialog(TextData.Format(TextData.IDs.Shop_Buy_Card_Comp,
                ((CardRarity)btn.MasterData.rarity).ToString() + " " + btn.MasterData.GetDetailName(true), quantity));
        }

        void OnBuyItemComplete(ShopProductTransactionUpdateEntity trans, int quantity, BaseBuyItemButton button)
        {

            var btn = (BuyItemButton)button;

            int hadCount = quantity;

            if (btn.ExistData != null)
            {
                btn.ExistData.quantity += quantity;
                hadCount = btn.GetHadCount();
            }
            else
            {
                // For a first purchase, the master list matching the item category is refetched;
                // any other category fetches nothing.
                switch (btn.ShopItem.GetItemCategory())
                {
                    case ItemCategory.EnhancementItem:
                        BaseEntity<EnhancementItemsEntity>.Get(e =>
                        {
                            DataStore.UpdateEnhancementItems(e);
                            button.SetData(button.ShopItem);
                        }, ApiErrorCallback, ApiTimeoutCallback);
                        break;

                    case ItemCategory.EvolutionItem:
                        BaseEntity<EvolutionItemsEntity>.Get(e =>
                        {
                            DataStore.UpdateEvolutionItems(e);
                            button.SetData(button.ShopItem);
                        }, ApiErrorCallback, ApiTimeoutCallback);
                        break;

                    case ItemCategory.StaminaItem:
                        BaseEntity<StaminaItemsEntity>.Get(e =>
                        {
                            DataStore.UpdateStaminaItemData(e);
                            //はじめて
                            button.SetData(button.ShopItem);
                        }, ApiErrorCallback, ApiTimeoutCallback);
                        break;
                }
            }

            UpdateBuyButton(trans.shop_id, btn, quantity);

            this.buyItemList.ConfirmPopup.SetData(btn.MasterData.name, btn.ShopItem, hadCount);

            ShowBuyCompleteDialog(TextData.Format(TextData.IDs.Shop_BuyComplete, btn.MasterData.name, quantity));
        }

        /// <summary>
        /// Owned room items grow their quantity locally; no confirm popup is updated.
        /// </summary>
        void OnBuyRoomComplete(ShopProductTransactionUpdateEntity trans, int quantity, BaseBuyItemButton button)
        {

            var btn = (BuyRoomItemButton)button;

            if (btn.ExistData != null)
            {
                btn.ExistData.quantity += quantity;
            }

            UpdateBuyButton(trans.shop_id, btn, quantity);

            ShowBuyCompleteDialog(TextData.Format(TextData.IDs.Shop_BuyComplete, btn.MasterData.name, quantity));
        }

        //ショップの個数を管理している箇所を統一するための処理。
        private void UpdateBuyButton(string shopId, BaseBuyItemButton btn, int quantity)
        {
            // Coins are deducted before purchased_quantity advances, because UpdateUserCoin prices
            // the units that follow the current count.
            var shopItem = btn.ShopItem;

            UpdateUserCoin(shopItem, quantity);

            shopItem.purchased_quantity += quantity;

            btn.SetData(shopItem);
        }

        /// <summary>
        /// Plays a random thank-you sound and opens an OK message box with the given text.
        /// </summary>
        private void ShowBuyCompleteDialog(string message)
        {
            SoundUtil.PlayShopThanksRandom();

            ModalObject.Popup(
                        "Layouts/Prefabs/Modal/GenericMsgBoxOk",
                        ConvertUtil.ConvertToString(TextData.IDs.Shop_Buy_Comp_Title),
                        message,
                        ConvertUtil.ConvertToString(TextData.IDs.Ok)
                        );
        }

        //コインを使うための処理。
        private void UpdateUserCoin(ShopEntity.ShopItem shopItem, int quantity)
        {
            // Prices units purchased_quantity + 1 through purchased_quantity + quantity; for
            // example, 2 already bought and 3 more gives AllPrice(3, 5). The deduction only
            // changes local values.
            var quantityprice = shopItem.AllPrice(shopItem.purchased_quantity + 1, shopItem.purchased_quantity + quantity);

            // A resource id not listed here deducts nothing.
            switch (shopItem.consumption_resource_id)
            {
                case ConsumptionResourceId.BillingPoint:
                    UserManager.IData.BillingPoint.Value -= quantityprice;
                    break;
                case ConsumptionResourceId.GameCoinPoint:
                    UserManager.IData.GameCoinPoint.Value -= quantityprice;
                    break;
                case ConsumptionResourceId.BraveCoinPoint:
                    UserManager.IData.BraveCoinPoint.Value -= quantityprice;
                    break;
            }
        }

        public override void ApiErrorCallback(biscuit.Network.APIClient.ErrorInfo error)
        {

            // For this error code, a message box is shown whose close callback unloads the shop
            // scene and reopens the shop through the header; all other errors go to the base
            // handler.
            if (error.errorCode == "A2306")
            {
                ModalObject.Popup(
                    "Layouts/Prefabs/Modal/GenericMsgBoxOk",
                    "通信エラー",
                    error.errorMessage,
                    ConvertUtil.ConvertToString(TextData.IDs.Ok),
                    null, () =>
                    {
                        SceneTransfer.UnloadScene(gameObject.scene);
                        HeaderManager.Instance.ShowShop();
                        return;
                    }
                );
                HideLoding();
            }
            else
            {
                base.ApiErrorCallback(error);
            }
        }

    }
}
