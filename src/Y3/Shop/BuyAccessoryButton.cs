/*
 * Shop cell for one accessory. SetData builds a thumbnail inside the container, fills in the name
 * and rarity from master data, finds the player's owned accessory with the same master ID, and
 * then runs the base setup. The stored master and owned data back the public getters, GetHadCount
 * and UpdateQuantity.
 */
using Y3.Data;
using Y3.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using DRAVILOR.Shop;

namespace Y3.Shop
{
	public class BuyAccessoryButton : BaseBuyItemButton {
		[SerializeField]
		Image txtItemRare;

		[SerializeField]
		RectTransform thumbContainer;

		[HideInInspector]
		public AccessoryThumbnail thumb;
		AccessoryData exist;
		MasterAccessoryData masterAccessory;

		public MasterAccessoryData MasterData { get { return masterAccessory; } }
		public AccessoryData ExistData { get { return exist; } }

		public override void SetData(ShopEntity.ShopItem itemData)
		{
			thumb = AccessoryThumbnail.Create(thumbContainer, false);
			thumb.SetDisplayMode( AccessoryThumbnail.DisplayMode.Shop);
			Vector2 size = thumb.GetComponent<RectTransform>().sizeDelta;
			// The thumbnail is scaled uniformly to fit the container width, and its local Y is set
			// to half the height difference minus 5. For example, a 100x120 thumbnail in a 200x100
			// container gets scale 2 and local Y 5.
			float xScale = thumbContainer.sizeDelta.x / size.x;
			thumb.transform.DOLocalMoveY((size.y - thumbContainer.sizeDelta.y) / 2 - 5, 0f);
			thumb.transform.localScale = Vector3.one * xScale;

			masterAccessory = MasterDataStore.GetAccessoryData(itemData.item_master_id);
			txtName.text = masterAccessory.name;
			txtItemRare.sprite = ResourceUtil.GetRarityIcon(masterAccessory.rarity);
			// When the accessory is not owned, a fresh AccessoryData for the master ID is shown
			// instead, and GetHadCount returns 0.
			exist = DataStore.AccessoryData.Values.ToList().Find(o => o.master_id == itemData.item_master_id);
			if (exist != null)
			{
				thumb.SetData(exist);
			}
			else
			{
				thumb.SetData(new AccessoryData(itemData.item_master_id));
			}
			// All is used only to visit each image, since the predicate always returns true;
			// turning off raycastTarget keeps the thumbnail images from receiving pointer
			// raycasts.
			thumb.GetComponentsInChildren<Image>().All((i) => { i.raycastTarget = false; return true; });
			thumb.GetComponentsInChildren<RawImage>().All((i) => { i.raycastTarget = false; return true; });
			base.SetData(itemData);
		}

		public override int GetHadCount()
		{
			if (exist == null) { return 0; }
			return exist.quantity;
		}

		public override void UpdateQuantity()
		{
			if (exist != null)
			{
				thumb.SetPotential(exist.quantity, exist.quantity, exist.next_quantity);
			}
			else
			{
				thumb.SetPotential(thumb.Potential, 0, thumb.MaxPotential);
			}
		}
	}
}
