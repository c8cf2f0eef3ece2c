/*
 * Confirm-purchase popup. It wires its buy-one and buy-max buttons to the base purchase methods,
 * sets localized labels, and can add copies of item icons to its icon list.
 */
using Y3.Shop;
namespace DRAVILOR.Shop
{
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class ConfirmBuyItemPopupView : BaseConfirmBuyPopup
    {
        [SerializeField] private Text txtTitleRemain;
        [SerializeField] private Transform lstIconImage;

        void Start()
        {
            // ThrottleFirst lets the first click through and drops any further clicks for one
            // second, so a quick double tap makes only one purchase.
            this.buyMaxButton.button
                .OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromMilliseconds(1000))
                .Subscribe(_ =>
                    {
                        this.BuyAllListItem();
                    }
                );
            this.buyButton.button
                .OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromMilliseconds(1000))
                .Subscribe(_ =>
                    {
                        this.BuyOneItem();
                    }
                );
            this.buyButton.title.text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Shop_Buy1Item).text;
            this.txtTitleRemain.text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Shop_RemainItem).text;
        }

        public void SetIcon(GameObject thumb)
        {
            // The copy is parented under the icon list without keeping its world position, so it
            // takes the list's local layout.
            var popupIcon = Object.Instantiate(thumb, this.lstIconImage, false);
        }

        public void Reflesh(int hadCount, int remain)
        {
        }
    }
}
