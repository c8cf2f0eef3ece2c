/*
 * Room-item list that creates its confirm popup when a button is selected and keeps at most one
 * popup at a time.
 */
using Y3.Shop;
namespace DRAVILOR.Shop
{
    using UnityEngine;
    using Data;
    using Sound;

    public class BuyRoomItemListView : ItemListView<ConfirmBuyCardPopupView, BuyRoomItemButton>
    {

        protected override void ShowPopupConfirmBuyItem(BaseBuyItemButton button)
        {
            if(this.popup != null)
            {
                return;
            }
            var itemData = button.ShopItem;
            // The popup is created before the base call, because the base method sets callbacks on
            // it and fades it in.
            this.popup = this.CreatePopupConfirm();
            popup.onBuyOneItem = () => BuyItem(itemData, 1);
            base.ShowPopupConfirmBuyItem(button);
        }
    }
}
