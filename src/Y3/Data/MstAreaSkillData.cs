/*
 * Maps an area_skill row in skills.db with one effect part and its min and max. The partId
 * property wraps these three values in a new AreaSkillPartSet on every read, so changing the
 * returned object never alters the row.
 */
using SQLite4Unity3d;
using DRAVILOR.Data;

namespace Y3.Data
{
	[SQLRegisteryAttribute("skills.db")]
	[Table("area_skill")]
	public class MasterAreaSkillData : BaseMasterData
	{
		public string name { get; set; }
		public string detail { get; set; }
		public string  prefab_name { get; set; }
		public int     area_type { get; set; }

		public long part { get; set; }
		public float part_min { get; set; }
		public float part_max { get; set; }


		/// <summary>
		/// lv1部位の確率テーブル取得
		/// </summary>
		/// <returns>The lv1 parts.</returns>
		public AreaSkillPartSet partId
		{
			get
			{
				return new AreaSkillPartSet(part, part_min, part_max);
			}
		}

		public override string ToString()
		{
			return string.Format("id:{0},name:{1}", id, name);
		}

	}

	public class AreaSkillPartSet
	{
		public long part;
		public float min;
		public float max;


		/// <summary>
		/// val1 is stored as min and val2 as max, with no ordering check.
		/// </summary>
		public AreaSkillPartSet (long p, float val1, float val2)
		{
			this.part = p;
			this.min = val1;
			this.max = val2;
		}
	}

}
