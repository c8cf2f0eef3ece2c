/*
 * Represents an owned stamina item whose constructor lowers the display cap to
 * DisplayMaxCount.StaminaItem, so GetDisplayQuantity clamps counts to that limit. MasterData
 * fetches the stamina master row by master_id, and Clone makes a memberwise copy.
 */
using SQLite4Unity3d;
using UnityEngine;

namespace Y3.Data
{
    public class StaminaItemData : BaseItemData, IMasterDataLinkable<StaminaItemData, MasterStaminaItemData, long>
    {
        public StaminaItemData() : base() { displayMaxquantity = DisplayMaxCount.StaminaItem; }
        
        /// <summary>IMasterDataLinkableの実装: IDを返す</summary>
        public long ID()
        {
            return base.id;
        }
        
        /// <summary>IMasterDataLinkableの実装: masterIDからマスターデータ検索</summary>
        public MasterStaminaItemData MasterData()
        {
            return MasterDataStore.GetStaminaItemData(base.master_id);
        }

        public StaminaItemData Clone()
        {
            return this.MemberwiseClone() as StaminaItemData;
        }
    }
}
