/*
 * Maps active_skill_levels rows, linking a level category and level to a level-up parameter.
 */
using SQLite4Unity3d;

namespace Y3.Data
{
	[Table("active_skill_levels")]
	public class MasterActiveSkillLevelData : BaseMasterData
	{
		public long level_categoy { get; set; }
        public int  level { get; set; }
		public long level_up_param { get; set; }

		public override string ToString ()
		{
            // Dumps every property through ConvertUtil rather than listing fields by hand.
            return Utils.ConvertUtil.DumpObject(this);
        }
	}
}
