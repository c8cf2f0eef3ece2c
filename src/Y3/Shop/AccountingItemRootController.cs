/*
 * Runs the shop screen where billing points are spent to recover stamina or to enlarge the
 * enhancement-item box, and where the point balance breakdown can be viewed. OnLoaded first
 * fetches the shop's price table. It then wires the two purchase buttons to confirmation popups
 * built from that table, and opens one of those popups at once when the scene data is
 * "RecoverStamina" or "BuyBoxCapacity". Submitting a popup runs a create-then-update transaction
 * pair on the server, subtracts the cost from the local balance, stores the server's new values
 * and switches the popup to its success view. While a stored confirmation popup still exists,
 * requests to open either popup return early.
 */
using static biscuit.Network.APIClient;
using biscuit.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3.Entities;
using Y3.Scene;
using Y3.Sound;
using Y3.Utils;
using Y3.Data;
using DRAVILOR.Sound;

namespace Y3.Shop
{
    public class AccountingItemRootController : SceneRootController
    {
        /// <summary>
        /// Scene-load data values; OnLoaded compares data.ToString() against these to decide which
        /// popup to open without a button press.
        /// </summary>
        public const string Stamina = "RecoverStamina";
        public const string BuyBoxCapacity = "BuyBoxCapacity";
        [SerializeField] Button btnBoxUpperLimit;
        [SerializeField] Button btnRecoverStamina;
        [SerializeField] Button btnPossessionAccountingItem;
        [SerializeField] ConfirmUseUdonRecoverStaminaView confirmRecoverStaminaPopupObj;
        [SerializeField] ConfirmUseUdonIncreaseBoxView confirmIncreaseBoxPopupObj;
        [SerializeField] IABItemStatsPopupView popupStatsObj;
        [SerializeField] Transform popupContainer;
        [SerializeField] Y3.Utils.UILoading loaing;

        ConfirmUseUdon popupConfirmUseUdon;
        IABItemStatsPopupView popupStatsView;

        void Start()
        {
            // Outside the shop-accounting scene, this component sends the player to the start
            // scene instead of running the shop.
            if (this.gameObject.scene.name != "App/Scenes/Shop/ShopAccountingItemScene")
            {
                Y3.Scene.SceneTransfer.LoadSceneSingle("App/Scenes/StartScene", null, null, true, false);
            }
        }

        internal override void OnLoaded(object data)
        {
            base.OnLoaded(data);
            // Listeners are cleared so repeated OnLoaded calls don't stack handlers. The box and
            // stamina buttons get new listeners only after the price table arrives, so until then
            // pressing them does nothing.
            btnBoxUpperLimit.onClick.RemoveAllListeners();
            btnRecoverStamina.onClick.RemoveAllListeners();
            btnPossessionAccountingItem.onClick.RemoveAllListeners();
            // Stats are fetched on every press. ShowIABItemStatus hides the loading indicator but
            // discards the result if a stats popup is already open.
            btnPossessionAccountingItem.onClick.AddListener(() =>
            {
                Conductor.PlaySE(SEList.system_se_common_button);
                loaing.SetLoading(true);
                BaseEntity<IABItemStatsEntity>.Get(ShowIABItemStatus, ApiErrorCallback, ApiTimeoutCallback);
            });

            loaing.SetLoading(true);
            // The button closures below capture capacityData, so both popups show prices from this
            // one fetch. Failures go to the shared error and timeout callbacks and leave those two
            // buttons without listeners.
            BaseEntity<BillingPointShopEntity>.Get(assetBundles =>
            {
                loaing.SetLoading(false);
                var capacityData = assetBundles.billing_point_shop;

                // Null data, or any other string, opens no popup automatically.
                if (data != null)
                {
                    if (Stamina == data.ToString())
                    {
                        RecoverStamina(capacityData);
                    }
                    else if (BuyBoxCapacity == data.ToString())
                    {
                        ShowPopupBuyBoxCapacity(capacityData);
                    }
                }

                btnBoxUpperLimit.onClick.AddListener(() =>
                {
                    ShowPopupBuyBoxCapacity(capacityData);
                });

                btnRecoverStamina.onClick.AddListener(() =>
                {
                    RecoverStamina(capacityData);
                });
            },
            ApiErrorCallback, ApiTimeoutCallback);
        }

        void ShowPopupBuyBoxCapacity(BillingPointShopEntity.Body capacityData)
        {
            if (popupConfirmUseUdon != null)
            {
                return;
            }
            Conductor.PlaySE(SEList.system_se_common_button);
            // The popup's cap adds the level-based default capacity to the table's max_capacity.
            // For example, a default of 100 and a max_capacity of 200 give a cap of 300.
            var defaultBoxMax = LogicUtil.GetDefaultEnhancementItemCapacity(UserManager.IData.PlayerLevel.Value);
            var useBillinPotin = capacityData.enhancement_item_capacity.point_amount;

            var viewObj = Instantiate(confirmIncreaseBoxPopupObj, popupContainer, false);
            viewObj.onSubmit = () =>
            {
                IncreaseBoxByGoldCoin(useBillinPotin);
            };
            viewObj.ShowInfo(
                useBillinPotin,
                capacityData.enhancement_item_capacity.added_capacity,
                capacityData.enhancement_item_capacity.max_capacity + defaultBoxMax);

            // Once stored, this popup makes both popup methods return early until its GameObject
            // is destroyed; Unity's null check then reports it as null.
            popupConfirmUseUdon = viewObj;
        }

        void RecoverStamina(BillingPointShopEntity.Body data)
        {
            if (popupConfirmUseUdon != null)
            {
                return;
            }
            Conductor.PlaySE(SEList.system_se_common_button);
            var useBillinPotin = data.stamina_recovery.point_amount;
            var viewObj = Instantiate(confirmRecoverStaminaPopupObj, popupContainer, false);
            viewObj.onSubmit = () =>
            {
                RecoverStaminaByGoldCoin(useBillinPotin);
            };
            viewObj.ShowInfo(useBillinPotin);

            popupConfirmUseUdon = viewObj;
        }

        /// <summary>
        /// Two requests run in sequence: a POST creates a transaction, and a PUT completes it using
        /// the returned id. Only after the PUT succeeds is the loading indicator hidden and the
        /// cost subtracted locally. If either request fails, the error or timeout callback runs and
        /// no local change is made here.
        /// </summary>
        void IncreaseBoxByGoldCoin(int useBillingPoint)
        {
            loaing.SetLoading(true);
            BaseEntity<BoxCapacityTransactionCreateEntity>.Post(new BoxCapacityTransactionCreateEntity.Request(), t =>
            {
                BaseEntity<BoxCapacityTransactionUpdateEntity>.Put(new BoxCapacityTransactionUpdateEntity.Request(t.transaction.id), res =>
                {
                    loaing.SetLoading(false);
                    UserManager.IData.BillingPoint.Value -= useBillingPoint;

                    BuyBoxComplete(res);
                },
                ApiErrorCallback, ApiTimeoutCallback);
            },
            ApiErrorCallback, ApiTimeoutCallback);
        }

        void BuyBoxComplete(BoxCapacityTransactionUpdateEntity data)
        {
            // The new capacity is taken from the server response, not computed locally. It must be
            // set before UpdateInfo, because the popup reads BoxCapacity to show the final number.
            UserManager.IData.BoxCapacity.Value = data.enhancement_item_capacity;
            popupConfirmUseUdon.UpdateInfo();
        }

        /// <summary>
        /// Same create-then-update flow as IncreaseBoxByGoldCoin, using the stamina recovery
        /// transaction entities.
        /// </summary>
        void RecoverStaminaByGoldCoin(int useBillingPoint)
        {
            loaing.SetLoading(true);
            BaseEntity<StaminaRecoveryTransactionCreateEntity>.Post(new StaminaRecoveryTransactionCreateEntity.Request(), t =>
            {
                BaseEntity<StaminaRecoveryTransactionUpdateEntity>.Put(new StaminaRecoveryTransactionUpdateEntity.Request(t.transaction.id), res =>
                {
                    loaing.SetLoading(false);
                    UserManager.IData.BillingPoint.Value -= useBillingPoint;
                    RecoverStaminaComplete(res);
                },
                ApiErrorCallback, ApiTimeoutCallback);
            },
            ApiErrorCallback, ApiTimeoutCallback);
        }

        void RecoverStaminaComplete(StaminaRecoveryTransactionUpdateEntity d)
        {
            // Current stamina, maximum stamina and full-recovery time all come from the server
            // response. They are set before UpdateInfo, which reads CurrentStamina.
            SingletonMonoBehaviour<UserManager>.Instance.UpdateStamina(d.stamina.current, d.stamina.max, d.stamina.full_recover_at);
            popupConfirmUseUdon.UpdateInfo();
        }

        void ShowIABItemStatus(IABItemStatsEntity data)
        {
            loaing.SetLoading(false);
            if (popupStatsView != null)
            {
                return;
            }

            popupStatsView = Instantiate(popupStatsObj, popupContainer, false);
            // The first argument is the total, free_point + paid_point. paid_point fills the
            // second row and free_point the third; for example, 300 free and 200 paid show 500,
            // 200 and 300.
            popupStatsView.SetContent(data.free_point + data.paid_point, data.paid_point, data.free_point);
        }
    }
}
