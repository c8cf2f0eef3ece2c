/*
 * Represents a generic owned item that keeps the base display cap of int.MaxValue. It looks up
 * MasterItemData through MasterDataStore.GetItemData by master_id and clones memberwise.
 */
namespace Y3.Data
{
    using SQLite4Unity3d;
    using UnityEngine;

    public class ItemData : BaseItemData, IMasterDataLinkable<ItemData, MasterItemData, long>
    {
        public ItemData()
        {
        }
        
        public long ID()
        {
            return base.id;
        }
        
        public MasterItemData MasterData()
        {
            return MasterDataStore.GetItemData(base.master_id);
        }

        public ItemData Clone()
        {
            return this.MemberwiseClone() as ItemData;
        }
    }
}
