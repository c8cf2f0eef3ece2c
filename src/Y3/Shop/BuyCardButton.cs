/*
 * Shop list button for a card. SetData builds a thumbnail scaled to the container, looks up the
 * card's master data and any owned card with the same base card id, and fills in rarity, name,
 * nickname and owned count before passing the item to the base button. An owned card, if found,
 * supplies both the thumbnail data and the owned count (potential + 1).
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.UI;
using Y3.Utils;
using DRAVILOR.Shop;

namespace Y3.Shop
{

    public class BuyCardButton : BaseBuyItemButton
    {
        [SerializeField] Image imgRare;
        [SerializeField] RectTransform thumbContainer;
        [SerializeField] Text nicknameTxt;
        /// <summary>
        /// Public so the list view can hand it to the confirmation popup, which shows a copy of it.
        /// </summary>
        [HideInInspector] public CardThumbnail thumb;

        MasterCardData masterCard;
        CardData exist;

        public MasterCardData MasterData { get { return masterCard; } }
        public CardData ExistData { get { return exist; } }

        public override void SetData(ShopEntity.ShopItem itemData)
        {
            thumb = CardThumbnail.Create(thumbContainer, false);
            var rect = thumb.GetComponent<RectTransform>();
            var thumbSize = rect.sizeDelta;
            // Scales the thumbnail to fit the container width; for example, a 120-wide container
            // and a 240-wide thumbnail give 0.5.
            var scale = thumbContainer.sizeDelta.x / thumbSize.x;
            // A zero-duration tween sets local Y at once to half the height difference minus 5.
            // For example, a 300-tall thumbnail in a 200-tall container gives 45.
            thumb.transform.DOLocalMoveY((thumbSize.y - thumbContainer.sizeDelta.y) / 2f - 5.0f, 0f);
            thumb.transform.localScale = Vector3.one * scale;
            masterCard = MasterDataStore.GetCardData(itemData.item_master_id);
            // First owned card whose master shares the base_card_id; null when none is owned.
            exist = DataStore.CardData.Values.ToList().Find(o => o.MasterData().base_card_id == masterCard.base_card_id);
            imgRare.sprite = ResourceUtil.GetRarityIcon(((CardRarity)masterCard.rarity));
            txtName.text = masterCard.name;
            nicknameTxt.text = masterCard.nickname;
            nicknameTxt.gameObject.SetActive(!string.IsNullOrEmpty(masterCard.nickname));
            if (exist != null)
            {
                thumb.SetData(exist);
            }
            else
            {
                // For an unowned card, a new CardData from the item's master id lets the thumbnail
                // still render.
                thumb.SetData(new CardData(itemData.item_master_id));
            }
            // All is used only to visit every Image; the lambda returns true so iteration never
            // stops early. Turning off raycast targets lets clicks pass through the thumbnail to
            // the button.
            thumb.GetComponentsInChildren<Image>().All(i =>
            {
                i.raycastTarget = false;
                return true;
            });


            thumb.GetComponentsInChildren<RawImage>().All(i =>
            {
                i.raycastTarget = false;
                return true;
            });
            thumb.SetDisplayMode(CardThumbnail.DisplayMode.Shop);
            UpdateQuantity();
            base.SetData(itemData);
        }

        public override int GetHadCount()
        {
            // For example, potential 2 gives 3; 0 when the card isn't owned.
            return exist == null ? 0 : (exist.potential + 1);
        }

        public override void UpdateQuantity()
        {
            if (exist != null)
                txtNumber.text = TextData.Format(TextData.IDs.Have_1, exist.potential + 1);
			else
				txtNumber.text = TextData.Format(TextData.IDs.Have_1, "0");
        }
    }
}
