/*
 * When a card button is chosen, this list view opens a card confirmation popup filled with the
 * card's master data, shop entry, owned count and a copy of its thumbnail.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Scene;
using DRAVILOR.Shop;

namespace Y3.Shop
{
    public class BuyCardItemListView : ItemListView<ConfirmBuyCardPopupView, BuyCardButton>
    {
        protected override void ShowPopupConfirmBuyItem(BaseBuyItemButton button)
        {
            // A request is ignored while a popup already exists.
            if (popup != null)
            {
                return;
            }
            BuyCardButton cb = (BuyCardButton)button;
            var info = button.ShopItem;
            var m = cb.MasterData;
            popup = CreatePopupConfirm();
            popup.SetData(m, info, cb.GetHadCount());
            popup.SetIcon(cb.thumb);
            base.ShowPopupConfirmBuyItem(button);
        }
    }
}
