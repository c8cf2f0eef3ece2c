/*
 * Base for purchase-confirmation popups. A subclass supplies the name, price and shop item; this
 * class works out how many units can be bought, enables the buy-one and buy-max buttons against
 * the balance of the item's currency, and reports the player's choice through callbacks. Awake
 * wires the close button to destroy the popup, raise onClose and play the cancel sound. Subclasses
 * call BuyOneItem or BuyAllListItem from their own button handlers. Remain and MaxBuyCount are set
 * only by the ShopItem overload of SetData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using Y3.Data;
using Y3.Sound;
using Y3.UI;
using Y3.Utils;
using DRAVILOR.Shop;
using DRAVILOR.Sound;

namespace Y3.Shop
{
    public abstract class BaseConfirmBuyPopup : MonoBehaviour
    {
        [SerializeField] protected Text nameTxt;
        [SerializeField] protected Button closeBtn;
        [SerializeField] protected SubmitButton buyButton;
        [SerializeField] protected SubmitButton buyMaxButton;
        [SerializeField] protected Image rarityIcon;
        [SerializeField] protected Text hadCountTxt;
        [SerializeField] protected Text txtItemRemain;

        public Action onBuyOneItem;
        public Action<int> onBuyAllItem;
        public Action onClose;
        /// <summary>
        /// Remain is the number of purchases left under the limit. MaxBuyCount equals Remain,
        /// lowered to the free box space for enhancement items.
        /// </summary>
        public int Remain { get; protected set; }
        public int MaxBuyCount { get; protected set; }

        /// <summary>
        /// Upper bound on the owned count shown in hadCountTxt; the default int.MaxValue leaves it
        /// effectively uncapped.
        /// </summary>
        public int displayMaxquantity = int.MaxValue;

        protected void Awake()
        {
            // Destroy is deferred to the end of the frame, so the second close listener still runs
            // after Hide.
            closeBtn.onClick.AddListener(Hide);
            closeBtn.onClick.AddListener(() =>
            {
                if (onClose != null)
                {
                    onClose.Invoke();
                }
                Conductor.PlaySE(SEList.system_se_cancel_button);
            });
        }

        protected void Hide()
        {
            if (null != gameObject)
            {
                Destroy(gameObject);
            }
        }

        public virtual void SetData(string name, int price, int hadCount = 0)
        {
            nameTxt.text = name;
            buyButton.price.text = price.ToString("N0");
            if (hadCountTxt != null)
            {
                // For example, displayMaxquantity 99 and hadCount 150 show 99.
                var count = Mathf.Min(displayMaxquantity, hadCount);
                hadCountTxt.text = TextData.Format(TextData.IDs.Have_1, count);
            }
        }

        public virtual void SetData(string name, ShopEntity.ShopItem shopItem, int hadCount = 0)
        {
            // For example, a limit of 10 with 3 already bought gives Remain 7.
            Remain = shopItem.purchase_limit_quantity - shopItem.purchased_quantity;
            // A price of 0 is passed here; SetButton then overwrites the price text with the
            // item's current price.
            SetData(name, 0, hadCount);
            SetButton(shopItem);

            if (txtItemRemain != null)
            {
                txtItemRemain.text = string.Format("x {0}", Remain);
            }
        }

        protected virtual void SetButton(ShopEntity.ShopItem item)
        {
            MaxBuyCount = Remain;
            //「強化素材」は拡張ボックスの上限まで上限に達している時は、購入できない
            if (item.item_category_id == ItemCategory.EnhancementItem)
            {
                // Free slots are box capacity minus all enhancement items held. For example,
                // capacity 200, 190 held and Remain 30 give MaxBuyCount 10. A full box gives 0 or
                // less, which disables buying below.
                var freeBox = UserManager.IData.BoxCapacity.Value - DataStore.SumEnhancementItem;
                MaxBuyCount = Mathf.Min(freeBox, Remain);
            }
            var price = item.CurrentPrice();
            // AllPrice is asked for purchase numbers from the next unit to the last affordable
            // one. For example, 3 bought and MaxBuyCount 4 cover units 4 through 7.
            var allPrice = item.AllPrice(item.purchased_quantity + 1, item.purchased_quantity + MaxBuyCount);
            // Buy-one is enabled only while under the limit and while the balance of the item's
            // currency covers the current price. Other currency ids leave the interactable state
            // and the icon unchanged.
            switch (item.consumption_resource_id)
            {
                case ConsumptionResourceId.BillingPoint:
                    buyButton.button.interactable = item.purchased_quantity < item.purchase_limit_quantity && (price <= UserManager.IData.BillingPoint.Value);
                    buyButton.icon.sprite = ResourceUtil.GetBillingPointIcon();
                    break;

                case ConsumptionResourceId.GameCoinPoint:
                    buyButton.button.interactable = item.purchased_quantity < item.purchase_limit_quantity && (price <= UserManager.IData.GameCoinPoint.Value);
                    buyButton.icon.sprite = ResourceUtil.GetGameCoinPointIcon();
                    break;
                case ConsumptionResourceId.BraveCoinPoint:
                    buyButton.button.interactable = item.purchased_quantity < item.purchase_limit_quantity && (price <= UserManager.IData.BraveCoinPoint.Value);
                    buyButton.icon.sprite = ResourceUtil.GetBraveCoinPointIcon();
                    break;
                default:
                    break;
            }
            // This overrides the currency check whenever no unit can be bought.
            if (MaxBuyCount < 1)
            {
                buyButton.button.interactable = false;
            }
            buyButton.price.text = price.ToString("N0");
            if (buyMaxButton == null)
            {
                return;
            }
            // Buy-max is hidden when fewer than two units can be bought.
            if (MaxBuyCount < 2)
            {
                buyMaxButton.gameObject.SetActive(false);
                return;
            }

            // The title is formatted with its own text id and MaxBuyCount. The icon is copied from
            // buy-one, so this must run after the first switch sets it.
            buyMaxButton.title.text = TextData.Format(((ExText)buyMaxButton.title).TextDataId, MaxBuyCount);
            buyMaxButton.icon.sprite = buyButton.icon.sprite;
            buyMaxButton.price.text = allPrice.ToString("N0");
            // Same currency checks as buy-one, but against the total price of MaxBuyCount units.
            switch (item.consumption_resource_id)
            {
                case ConsumptionResourceId.BillingPoint:
                    buyMaxButton.button.interactable = item.purchased_quantity < item.purchase_limit_quantity && (allPrice <= UserManager.IData.BillingPoint.Value);
                    break;

                case ConsumptionResourceId.GameCoinPoint:
                    buyMaxButton.button.interactable = item.purchased_quantity < item.purchase_limit_quantity && (allPrice <= UserManager.IData.GameCoinPoint.Value);
                    break;
                case ConsumptionResourceId.BraveCoinPoint:
                    buyMaxButton.button.interactable = item.purchased_quantity < item.purchase_limit_quantity && (allPrice <= UserManager.IData.BraveCoinPoint.Value);
                    break;
                default:
                    break;
            }
        }

        protected void BuyAllListItem()
        {
            if (onBuyAllItem != null)
            {
                onBuyAllItem.Invoke(MaxBuyCount);
            }
        }

        protected void BuyOneItem()
        {
            if (onBuyOneItem != null)
            {
                onBuyOneItem.Invoke();
            }
        }
    }
}
