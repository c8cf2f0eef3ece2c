/*
 * Shows one room item in the shop list. SetData looks up the player's owned record and the master
 * record by the item's master id, fills the name and owned-count labels, then passes the item to
 * the base button. MasterData and ExistData expose both lookups.
 */
using Y3.Data;
namespace DRAVILOR.Shop
{
    using System.Linq;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using Data;

    public class BuyRoomItemButton : Shop.BaseBuyItemButton
    {
        /// <summary>
        /// Master record for this item, assigned by SetData.
        /// </summary>
        private MasterRoomItemData m;
        /// <summary>
        /// Owned record, or null when the player holds none. SetData must run before the count
        /// methods read it.
        /// </summary>
        private RoomItemData exist;

        public MasterRoomItemData MasterData
        {
            get
            {
                return this.m;
            }
        }

        public RoomItemData ExistData
        {
            get
            {
                return this.exist;
            }
        }

        public override void SetData(ShopEntity.ShopItem itemData)
        {
            var roomItems = DataStore.RoomItemData.Values.ToList();
            // Find returns the first owned record whose master id matches, or null when none does.
            exist = roomItems.Find(o => o.master_id == itemData.item_master_id);
            m = MasterDataStore.GetRoomItemData(itemData.item_master_id);

            this.txtName.text = itemData.MasterRoomData().name;
            // Runs after exist is assigned, because the label reads it.
            this.UpdateQuantity();

            base.SetData(itemData);
        }

        /// <summary>
        /// Returns 0 when no owned record exists, otherwise the stored quantity.
        /// </summary>
        public override int GetHadCount()
        {
            if(exist == null)
            {
                return 0;
            }
            return exist.quantity;
        }

        /// <summary>
        /// Shows the stored quantity, the same count that GetHadCount returns.
        /// </summary>
        public override void UpdateQuantity()
        {
            if(exist != null)
            {
                this.txtNumber.text = Y3.Utils.TextData.Format(Y3.Utils.TextData.IDs.Have_1, new object[] { exist.quantity, });;
            }
            else
            {
                // A string "0" is passed here instead of an integer, so the label reads as zero
                // owned.
                this.txtNumber.text = Y3.Utils.TextData.Format(Y3.Utils.TextData.IDs.Have_1, new object[] { "0", });;
            }
        }
   }
}
