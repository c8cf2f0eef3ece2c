/*
 * Room item master data that adds a public description field to MasterItemData.
 */
namespace Y3.Data
{
    public class MasterRoomItemData : MasterItemData
    {
        public string description;

        public MasterRoomItemData()
        {
        }
    }
}
