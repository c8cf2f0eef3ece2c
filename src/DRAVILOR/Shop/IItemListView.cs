using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRAVILOR.Shop
{
	/// <summary>
	/// A shop's product list as the shop scene drives it: fill it, set its closing time and scroll
	/// buttons, and hear when a purchase is asked for.
	/// </summary>
	public interface IItemListView
	{
		Action onOpenPopup { get; set; }
		Action onClosePopup { get; set; }
		Action<ShopEntity.ShopItem, int> buyAction { get; set; }
		BaseBuyItemButton SelectedButton { get; }

		void SetData(List<ShopEntity.ShopItem> data, Transform pPopupContainer);
		void SetEndTime(int unixtime);
		void SetScrollButton(Button next, Button prev);
	}
}
