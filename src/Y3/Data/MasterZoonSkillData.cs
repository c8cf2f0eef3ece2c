using DRAVILOR.Data;
using SQLite4Unity3d;

namespace Y3.Data
{
	/// <summary>
	/// Zone skill master row: the area it covers and the skill part it applies, whose value runs from
	/// part_min at level 1 to part_max at the top level.
	/// </summary>
	[SQLRegisteryAttribute("skills.db")]
	[Table("zoon_skill")]
	public class MasterZoonSkillData : BaseMasterData
	{
		public string name { get; set; }
		public string prefab_name { get; set; }
		public int area_type { get; set; }
		public long part { get; set; }
		public float part_min { get; set; }
		public float part_max { get; set; }

		public override string ToString()
		{
			return string.Format("id:{0},name:{1}", id, name);
		}
	}
}
