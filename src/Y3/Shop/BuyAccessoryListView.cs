/*
 * Opens the accessory purchase confirmation. It does nothing while a popup is already open;
 * otherwise it fills a new popup from the clicked button's master data, owned count, thumbnail and
 * potential before the base class continues.
 */
using Y3.Data;
using Y3.Scene;
using Y3.Utils;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Shop;

namespace Y3.Shop
{
	public class BuyAccessoryListView : ItemListView<ConfirmBuyAccessoryPopupView, BuyAccessoryButton> {
		protected override void ShowPopupConfirmBuyItem(BaseBuyItemButton button)
		{
			if (popup != null) { return; }

			BuyAccessoryButton	accButton	= (BuyAccessoryButton)button;
			ShopEntity.ShopItem shopItem = button.ShopItem;
			MasterAccessoryData mo = accButton.MasterData;
			popup = CreatePopupConfirm();
			popup.SetData(mo, shopItem, accButton.GetHadCount());
			popup.SetIcon(accButton.thumb);
			popup.SetPotential(accButton.thumb.Potential, accButton.thumb.MaxPotential);
			base.ShowPopupConfirmBuyItem(button);
		}
	}
}
