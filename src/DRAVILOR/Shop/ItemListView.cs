/*
 * Generic shop list that builds one buy button per shop item in a grid and shows a pagination
 * indicator that follows the horizontal scroll. Purchases go through a confirm popup to buyAction.
 * SetData must be called first: it stores the popup container and the data, then InitItem creates
 * the buttons and the pagination. Selecting a button records it and calls ShowPopupConfirmBuyItem.
 * Subclasses override that method to create the popup before the base method wires its callbacks.
 */
using Y3.Shop;
using Y3.UI;
using Y3.Sound;
namespace DRAVILOR.Shop
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using Sound;
    using UI;
    using Data;

    public abstract class ItemListView<Popup, BuyButton> : MonoBehaviour, Shop.IItemListView
        where Popup : BaseConfirmBuyPopup
        where BuyButton : BaseBuyItemButton
    {
        protected const int SECONDS_IN_DAY = 86400;
        [SerializeField] private Popup confirmPopupObj;
        [SerializeField] private BuyButton buyButtonObj;
        [SerializeField] protected GridLayoutGroup grid;
        [SerializeField] protected CountdownShopTimer timerCountdownObj;
        [SerializeField] protected Pagenation pagenationPrefab;

        /// <summary>
        /// Parent for new popups. It is assigned by SetData, so CreatePopupConfirm depends on
        /// SetData having run.
        /// </summary>
        protected Transform popupContainer;
        protected Popup popup;
        protected BaseBuyItemButton selectedButton;
        protected List<ShopEntity.ShopItem> listItemData;
        protected Pagenation pagenation;

        public Action onOpenPopup { get; set; }
        /// <summary>
        /// Handed to each popup as its onClose callback.
        /// </summary>
        public Action onClosePopup { get; set; }

        /// <summary>
        /// Receives the shop item and quantity for each purchase. BuyItem does nothing while this
        /// is null.
        /// </summary>
        public Action<ShopEntity.ShopItem, int> buyAction { get; set; }

        public Popup ConfirmPopup
        {
            get
            {
                return this.popup;
            }
        }

        public BaseBuyItemButton SelectedButton
        {
            get
            {
                return this.selectedButton;
            }
        }

        public List<ShopEntity.ShopItem> ListItemData
        {
            get
            {
                return this.listItemData;
            }
            set
            {
                this.listItemData = value;
            }
        }


        public void SetupPagenation(int numItems)
        {
            pagenation = Instantiate(pagenationPrefab, transform, false);
            pagenation.Setup(numItems);
            // The indicator marks a window of three items and starts on indices 0 to 2.
            pagenation.SetActiveIndex(0, 2);
            pagenation.transform.localPosition = new Vector3(
                780f - pagenation.Width / 2f,
                -385f
            );

            // With three or fewer items the window never moves, so no scroll listener is attached.
            if (numItems < 4)
            {
                return;
            }
            var scrollRect = grid.GetComponentInParent<ScrollRect>();
            var scrollStream = scrollRect.OnValueChangedAsObservable();
            scrollStream
                .Subscribe(pos =>
                {
                    // Maps the normalized scroll x to the first visible index. With 10 items,
                    // pos.x 0 gives indices 0 to 2 and pos.x 1 gives 7 to 9.
                    int start = Mathf.RoundToInt((numItems - 3) * pos.x);
                    pagenation.SetActiveIndex(start, start + 2);
                });
        }

        protected Popup CreatePopupConfirm()
        {
            var popup = Instantiate(confirmPopupObj, this.popupContainer, false) as Popup;
            return popup;
        }

        protected BuyButton CreateBuyButton(Transform parent)
        {
            var button = Instantiate(this.buyButtonObj, parent, false) as BuyButton;
            return button;
        }

        public void SetData(List<ShopEntity.ShopItem> data, Transform pPopupContainer)
        {
            this.popupContainer = pPopupContainer;
            this.listItemData = data;
            // Each call creates new buttons and a new pagination without removing the earlier
            // ones.
            InitItem();
        }

        public void SetEndTime(int unixtime)
        {
            timerCountdownObj.SetTimeLeftData(unixtime, Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Shop_TitleTimeCountdownShopItem).text);
        }

        void InitItem()
        {
            listItemData.ForEach(i =>
            {
                BaseBuyItemButton itemBuy = (BaseBuyItemButton)CreateBuyButton(this.grid.transform);
                itemBuy.SetData(i);
                itemBuy.onSelect = () =>
                {
                    // The selection is recorded before the popup opens, so SelectedButton refers
                    // to the item being confirmed.
                    selectedButton = itemBuy;
                    ShowPopupConfirmBuyItem(itemBuy);
                };
            });
            this.SetupPagenation(listItemData.Count);
        }

        protected virtual void ShowPopupConfirmBuyItem(BaseBuyItemButton button)
        {
            Conductor.PlaySE(SEList.system_se_common_button);
            // The overriding class must already have created popup. The buy-all quantity comes
            // from the popup.
            popup.onBuyAllItem = (quantity) => BuyItem(button.ShopItem, quantity);
            popup.onBuyOneItem = () => BuyItem(button.ShopItem, 1);
            popup.onClose = onClosePopup;

            if (onOpenPopup != null)
            {
                onOpenPopup();
            }

            Y3.Utils.MotionUtil.FadeIn(popup.transform);
        }

        protected virtual void BuyItem(ShopEntity.ShopItem itemData, int quantity)
        {
            if (buyAction != null)
            {
                buyAction(itemData, quantity);
            }
        }

        public void SetScrollButton(Button next, Button prev)
        {
            ScrollRect scrollview = grid.GetComponentInParent<ScrollRect>();

            next.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Moves the content 400 units left, clamped so its right edge does not pass the
                // viewport's. With a 1200 viewport and 2000 content the floor is -800, so from
                // -600 it stops at -800 rather than -1000.
                float posNext = scrollview.content.localPosition.x - 400f;
                posNext = Mathf.Max(scrollview.GetComponent<RectTransform>().sizeDelta.x - scrollview.content.sizeDelta.x, posNext);
                scrollview.content.DOLocalMoveX(posNext, 0.5f);
            })
            .AddTo(gameObject);
            prev.OnClickAsObservable()
            .Subscribe(_ =>
            {
                float posNext = scrollview.content.localPosition.x + 400f;
                // Clamped at 0 so the content's left edge stops at the viewport's left edge.
                posNext = Mathf.Min(0, posNext);
                scrollview.content.DOLocalMoveX(posNext, 0.5f);
            })
            .AddTo(gameObject);
        }
    }
}
