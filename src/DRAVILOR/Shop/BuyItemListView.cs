/*
 * List view for regular shop items. It opens a purchase confirmation popup set up with the item's
 * name, owned count, icon and a per-category display cap.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using Y3.Utils;

namespace DRAVILOR.Shop
{
	public class BuyItemListView : ItemListView<ConfirmBuyItemPopupView, BuyItemButton>
    {
        protected override void ShowPopupConfirmBuyItem(BaseBuyItemButton button)
        {
			// Only one confirmation popup at a time; clicks while one is open are ignored.
			if (popup != null) return;

			BuyItemButton b = (BuyItemButton)button;
            
            ShopEntity.ShopItem item = button.ShopItem;
            popup = CreatePopupConfirm();

            // Categories without a case leave displayMaxquantity at the popup's default.
            switch (item.item_category_id)
            {
                case Y3.Data.ItemCategory.EnhancementItem:
                    popup.displayMaxquantity = Y3.Data.DisplayMaxCount.EnhancementItem;
                    break;
                case Y3.Data.ItemCategory.EvolutionItem:
                    popup.displayMaxquantity = Y3.Data.DisplayMaxCount.EvolutionItem;
                    break;
                case Y3.Data.ItemCategory.StaminaItem:
                    popup.displayMaxquantity = Y3.Data.DisplayMaxCount.StaminaItem;
                    break;
            }

			popup.SetData(b.MasterData.name, item, b.GetHadCount());
            popup.SetIcon(b.thumb);
            base.ShowPopupConfirmBuyItem(button);
        }
    }
}
