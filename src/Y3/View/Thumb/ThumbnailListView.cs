/*
 * Scrollable thumbnail list with an ascending/descending toggle and a button that opens a settings
 * popup. Awake swaps in a custom scrollbar, SetMenu and SetMenuButton wire the buttons, and
 * SetThumbnail rebuilds the list items through the base class. Tapping the order button flips
 * orderType, relabels the button and publishes the new order through onChangeOrder. Subscribers
 * can re-sort with GetSortResult, which reads the same orderType.
 */
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using System;
using UniRx;
using DRAVILOR.View.Thumb;

namespace Y3.View.Thumb
{

    // 一覧リスト
    public class ThumbnailListView : DRAVILOR.UI.RecycleScrollView
    {
        [UnityEngine.SerializeField]
        private MenuButton chgOrderButton;
        [UnityEngine.SerializeField]
        private MenuButton    openSettingViewButton;
        [UnityEngine.SerializeField]
        public SettingView        settingViewPrebfab;


        [UnityEngine.SerializeField]
        private Scrollbar scrollbarPrebfab;

        [UnityEngine.HideInInspector]
        public ModalObject settingView;

        [UnityEngine.SerializeField]
        private RectTransform settingViewContainer;

        public enum OrderType
        {
            Ascending,
            Descending,
        }

        public Text countTxt;
        /// <summary>
        /// Starts as Descending, so the first tap switches to Ascending.
        /// </summary>
        private OrderType orderType = OrderType.Descending;
        protected Subject<OrderType> onChangeOrder = new Subject<OrderType>();

        public ThumbnailListView.OrderType CurrentOrderType { get { return orderType; } }

        public IObservable<OrderType> AsChangeOrderObservable()
        {
            return onChangeOrder.AsObservable();
        }

        void Awake()
        {
            // The replacement copies the old scrollbar's position, size, pivot and anchors before
            // the old object is destroyed, so the layout stays the same. Without an existing
            // scrollbar, the copy is parented to the scroll rect and keeps the prefab's own
            // layout.
            if(scrollbarPrebfab) {
                if(scrollRect.verticalScrollbar) {
                    var rect = scrollRect.verticalScrollbar.GetComponent<RectTransform>();
                    var pos = rect.localPosition;
                    var parent = rect.parent;
                    this.scrollRect.verticalScrollbar = (Instantiate(scrollbarPrebfab, parent, false) as Scrollbar);
                    var newRect = scrollRect.verticalScrollbar.GetComponent<RectTransform>();
                    newRect.localPosition = pos;
                    newRect.sizeDelta = rect.sizeDelta;
                    newRect.pivot = rect.pivot;
                    newRect.anchorMax = rect.anchorMax;
                    newRect.anchorMin = rect.anchorMin;
                    GameObject.DestroyImmediate(rect.gameObject);
                } else {
                    this.scrollRect.verticalScrollbar = Instantiate(scrollbarPrebfab, scrollRect.transform, false);
                }
            }
        }

        public void  SetMenu()
        {
            // Listeners are cleared first so repeated calls leave one handler per button instead
            // of stacking them.
            chgOrderButton.button.onClick.RemoveAllListeners();
            chgOrderButton.button.onClick.AddListener(TapchgOrderButton);

            SetMenuButton();
        }

        public System.Collections.Generic.List<BaseThumb<T>> SetThumbnail<T>(System.Collections.Generic.List<T> models,
                                                                                      BaseThumb<T> prefab)
        {
            this.RemoveAllItems();
            // Cast throws if any item produced by Setup is not a BaseThumb<T>.
            var models2 = this.Setup(models, prefab).Cast<BaseThumb<T>>().ToList();
            return models2;
        }

        public void CloseDetail()
        {
        }

        public void SetMenuButton()
        {
            this.SetOpenChgOrderButtonText(orderType);
            openSettingViewButton.button.onClick.RemoveAllListeners();
            // settingView is read at click time, so it only needs to be assigned before the button
            // is tapped.
            openSettingViewButton.button.onClick.AddListener(() => {
                settingView.ShowPopup(0f);
            });
        }

        public void SetOpenListDetailViewButtonText<S>(S type)
        {
            openSettingViewButton.SetType<S>(type);
        }

        public void SetOpenListDetailViewButtonText(Utils.TextData.IDs id)
        {
            openSettingViewButton.SetTextDataId(id);
        }

        private void SetOpenChgOrderButtonText(OrderType type)
        {
            var id = type == OrderType.Ascending
            ? Utils.TextData.IDs.LIST_ORDER_ASCEND
            : Utils.TextData.IDs.LIST_ORDER_DESCEND;
            chgOrderButton.SetTextDataId(id);
        }

        void TapchgOrderButton()
        {
            Y3.Sound.Conductor.PlaySE( DRAVILOR.Sound.SEList.system_se_common_button, null);
            // The label is updated before OnNext, so subscribers see the button already showing
            // the new order.
            orderType = (orderType == OrderType.Ascending
            ? OrderType.Descending
            : OrderType.Ascending);

            this.SetOpenChgOrderButtonText(orderType);

            this.onChangeOrder.OnNext(orderType);
        }

        public int GetSortResult<T>(T a, T b) where T : System.IComparable<T>
        {
            // Returns the comparison for the current order. With a=1 and b=2, Ascending gives a
            // negative result and Descending a positive one, so the same call suits List.Sort
            // either way.
            var result = 0;
            if(orderType == OrderType.Ascending) {
                result = a.CompareTo(b);
            } else if(orderType == OrderType.Descending) {
                result = b.CompareTo(a);
            }
            return result;
        }

        public void SetTutorial()
        {
            // Locks both menu buttons and scrolling; nothing here re-enables them.
            chgOrderButton.button.interactable = false;
            openSettingViewButton.button.interactable = false;
            scrollRect.enabled = false;
        }

    }
}
