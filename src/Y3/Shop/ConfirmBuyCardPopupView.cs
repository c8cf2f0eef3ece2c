/*
 * Card purchase popup. It adds a nickname, a rarity icon and a copied thumbnail to the base popup,
 * and routes its two buy buttons to the base buy callbacks.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.UI;
using Y3.Utils;
using Y3.Data;

namespace Y3.Shop
{
    public class ConfirmBuyCardPopupView : BaseConfirmBuyPopup
    {
        [SerializeField] Text nickNameTxt;
        public Transform thumbContainer;

        void Start()
        {
            // ThrottleFirst passes the first click and drops further clicks for one second, so a
            // quick double tap fires only one purchase.
            this.buyMaxButton.button.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromMilliseconds(1000))
                .Subscribe(_ => BuyAllListItem());
            this.buyButton.button.OnClickAsObservable()
               .ThrottleFirst(TimeSpan.FromMilliseconds(1000))
               .Subscribe(_ => BuyOneItem());
        }

        public void SetData(MasterCardData m, ShopEntity.ShopItem shopitem, int hadCount)
        {
            base.SetData(m.name, shopitem, hadCount);
            nickNameTxt.text = m.nickname;
            rarityIcon.sprite = ResourceUtil.GetRarityIcon(m.IndexRarity());
        }

        public void SetIcon(CardThumbnail thumb)
        {
            // The popup gets its own copy, so the list button keeps its thumbnail.
            var c = (CardThumbnail)Instantiate(thumb, thumbContainer, false);
            c.SetDisplayMode(CardThumbnail.DisplayMode.Shop);
        }
    }
}
