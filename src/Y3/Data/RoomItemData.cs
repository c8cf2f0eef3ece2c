/*
 * Represents an owned room item linked to MasterRoomItemData through
 * MasterDataStore.GetRoomItemData by master_id. Its display cap stays at the base int.MaxValue,
 * and Clone copies memberwise.
 */
namespace Y3.Data
{
    public class RoomItemData : BaseItemData, IMasterDataLinkable<RoomItemData, MasterRoomItemData, long>
    {
        public RoomItemData()
        {
        }

        public long ID()
        {
            return base.id;
        }

        public MasterRoomItemData MasterData()
        {
            return MasterDataStore.GetRoomItemData(base.master_id);
        }

        public RoomItemData Clone()
        {
            return this.MemberwiseClone() as RoomItemData;
        }
    }
}
