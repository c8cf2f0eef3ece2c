/*
 * Maps one familiarity level row. ApplyFriendshipBonus reads its coefficients and bonus, and uses
 * the max_exp of this level and of the level below as the bounds of progress.
 */
using SQLite4Unity3d;
using DRAVILOR.Data;


namespace Y3.Data{
    [SQLRegisteryAttribute("characters.db")]
    [Table("familiarity_levels")]
    public class MasterFamiliarityLevelsData : BaseMasterData
    {
        public int level { get; set; }
        public long max_exp { get; set; }
        public int support_point_bonus { get; set; }
        public double hit_point_coefficient { get; set; }
        public double attack_coefficient { get; set; }
        public override string ToString()
        {
            return string.Format("id:{0},level:{1},max_exp:{2}", id, level, max_exp);
        }
    }
}
