/*
 * Purchase confirmation popup for an accessory, showing its name, rarity, a copy of the shop
 * thumbnail and a potential gauge. The buy-one and buy-max buttons are throttled, so only the
 * first click within each second acts.
 */
using System;
using Y3.Data;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using Y3.Utils;

namespace Y3.Shop
{
	public class ConfirmBuyAccessoryPopupView : BaseConfirmBuyPopup {
		[SerializeField]
		Text txtTitleRemain;

		[SerializeField]
		Transform barGaugeContainer;

		[SerializeField] Transform lstIconImage;

		[SerializeField]
		Text potentialTxt;

		[SerializeField]
		Image maxFill;

		[SerializeField]
		Image fill;

		void Start()
		{
			buyMaxButton.button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(1000)).Subscribe(obj =>
			{
				BuyAllListItem();
			});
			buyButton.button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(1000)).Subscribe(obj =>
			{
				BuyOneItem();
			});
		}

		public void SetData(MasterAccessoryData m, ShopEntity.ShopItem shopItem, int hadCount)
		{
			SetData(m.name, shopItem, hadCount);
			rarityIcon.sprite = ResourceUtil.GetRarityIcon(m.IndexRarity());
		}

		public void SetIcon(AccessoryThumbnail thumb)
		{
			// A copy is instantiated under the icon list, so the shop cell keeps its own
			// thumbnail.
			AccessoryThumbnail newThumb = (AccessoryThumbnail)Instantiate(thumb, lstIconImage, false);
			newThumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.ShopComfirm);
		}

		public void SetPotential(int current, int max)
		{
			potentialTxt.text = $"{current}/{max}";
			try
			{
				// With 3 of 5, the text reads "3/5" and the fill tweens to 0.6 over half a second;
				// the max marker appears once current reaches max. Any exception here resets the
				// fill to 0 and hides the marker.
				fill.DOFillAmount((float)current / max, 0.5f);
				maxFill.gameObject.SetActive(current >= max);
			}
			catch
			{
				fill.DOFillAmount(0, 0.5f);
				maxFill.gameObject.SetActive(false);
			}
		}

		public void Reflesh(int hadCount, int remain)
		{
		}

	}
}
