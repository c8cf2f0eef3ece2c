/*
 * Shop button for enhancement and evolution items. SetData looks up the item's master record and
 * the player's owned copy by master id, and shows the icon, name and owned quantity. It then lets
 * the base class fill price and availability.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using Y3.Utils;
using Y3.Data;

namespace DRAVILOR.Shop
{
	public class BuyItemButton : BaseBuyItemButton
    {
        // Item Instance Data
        MasterItemData m;
        BaseItemData exist;
        public GameObject thumb;

        public MasterItemData MasterData { get { return m; } }
        public BaseItemData ExistData { get { return exist; } }

        /// <summary>
        /// Items of any other category return before touching the UI or calling the base, so
        /// ShopItem and the shown contents stay as they were.
        /// </summary>
        public override void SetData(ShopEntity.ShopItem itemData)
        {
            switch (itemData.GetItemCategory())
            {
                case Y3.Data.ItemCategory.EnhancementItem:
                    this.exist = GetExistEnhance(itemData);
                    this.m = itemData.GetEnhancementItemData();
                    break;
                case Y3.Data.ItemCategory.EvolutionItem:
                    this.exist = GetExistEvo(itemData);
                    this.m = itemData.GetEvolutionItemData();
                    break;
                default:
                    return;
            }

            imgItemIcon.sprite = ResourceUtil.GetItemSprite(m.image_id);
            txtName.text = m.name;

            this.UpdateQuantity();
            base.SetData(itemData);
        }

        EnhancementItemData GetExistEnhance(ShopEntity.ShopItem itemData)
        {
            if (DataStore.EnhancementItemData == null)
            {
                return null;
            }

            // Linear search over all owned items; returns null when none has this master id, which
            // GetHadCount and UpdateQuantity treat as owning zero.
            return DataStore.EnhancementItemData.Values.ToList().Find (o => o.master_id == itemData.item_master_id);
        }

        EvolutionItemData GetExistEvo(ShopEntity.ShopItem itemData)
        {
            if (DataStore.EvolutionItemData == null)
            {
                return null;
            }

            return DataStore.EvolutionItemData.Values.ToList().Find (o => o.master_id == itemData.item_master_id);
        }


        public override int GetHadCount()
        {
            return (exist == null) ? 0 : exist.quantity;
        }

        public override void UpdateQuantity()
        {
            if (exist != null)
            {
                // The label uses GetDisplayQuantity while GetHadCount returns the raw quantity.
                this.txtNumber.text = TextData.Format(TextData.IDs.Have_1, exist.GetDisplayQuantity());
            }
            else
            {
                this.txtNumber.text = TextData.Format(TextData.IDs.Have_1, "0");
            }
        }
    }
}
