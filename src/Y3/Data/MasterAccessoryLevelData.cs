/*
 * Maps accessory_levels rows, giving the required amount and money for each rarity and level pair.
 */
using SQLite4Unity3d;
using DRAVILOR.Data;

namespace Y3.Data
{
    [SQLRegisteryAttribute("accessories.db")]
    [Table("accessory_levels")]
    public class MasterAccessoryLevelData : BaseMasterData
    {
        public int rarity { get; set; }

        public int level { get; set; }

        public int need_amount { get; set; }

        public int money { get; set; }
    }
}
