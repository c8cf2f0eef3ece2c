/*
 * Maps a row of the active_skill table in skills.db. A row holds up to five effect parts, each
 * with a part id and a min and max value, and up to three sound effects with delays. partIds and
 * skillSe build new filtered lists on every read. ReplaceInfo computes a level-scaled value for
 * each of the five parts, appends cost and cool_time, and hands them to MasterPassiveSkillData's
 * placeholder replacer.
 */
using System.Linq;
using SQLite4Unity3d;
using Y3.Utils;
using DRAVILOR.Data;

namespace Y3.Data
{
	[SQLRegisteryAttribute("skills.db")]
	[Table("active_skill")]
	public class MasterActiveSkillData : BaseMasterData
	{
		public string name { get; set; }
		public string detail { get; set; }
        public float   cost { get; set; }
        public string  icon_name { get; set; }
        public string  prefab_name { get; set; }
        public float   prefab_scall { get; set; }
        public int     cutin_type { get; set; }
        public float   prefab_move_x { get; set; }
        public int     skill_type { get; set; }
        public float   cool_time { get; set; }

        public long part_1 { get; set; }
        public float part_1_min { get; set; }
        public float part_1_max { get; set; }

        public long part_2 { get; set; }
        public float part_2_min { get; set; }
        public float part_2_max { get; set; }

        public long part_3 { get; set; }
        public float part_3_min { get; set; }
        public float part_3_max { get; set; }

        public long part_4 { get; set; }
        public float part_4_min { get; set; }
        public float part_4_max { get; set; }

        public long part_5 { get; set; }
        public float part_5_min { get; set; }
        public float part_5_max { get; set; }

        public int level_category { get; set; }

        public string se_1_name { get; set; }
        public string se_2_name { get; set; }
        public string se_3_name { get; set; }
        public float se_1_delay { get; set; }
        public float se_2_delay { get; set; }
        public float se_3_delay { get; set; }

        /// <summary>
        /// There is no setter, and nothing in the class changes _level_max, so every row uses 20 as
        /// the level cap in ReplaceInfo.
        /// </summary>
        public int     level_max { get { return _level_max; } }
        int _level_max = 20;

        /// <summary>
		/// lv表示用パーツIDテーブル
		/// </summary>
		/// <returns>The parts level I.</returns>
		public System.Collections.Generic.List<SkillPartSet> partIds
		{
			get
			{
				// The list covers only part_1 through part_4 and is rebuilt on each access.
				var partIds = new System.Collections.Generic.List<SkillPartSet>();
				partIds.Add(new SkillPartSet(part_1, part_1_min, part_1_max));
				partIds.Add(new SkillPartSet(part_2, part_2_min, part_2_max));
				partIds.Add(new SkillPartSet(part_3, part_3_min, part_3_max));
				partIds.Add(new SkillPartSet(part_4, part_4_min, part_4_max));

				// Drops slots whose part id is 0 or less. With part_1 10 and part_2 0, only one
				// entry remains.
				return partIds.Where (x => x.part > 0).ToList ();
			}
		}

        /// <summary>
        /// スキルで使用するSE取得
        /// </summary>
        /// <returns>スキルで使用するSE配列</returns>
        public System.Collections.Generic.List<SkillSeSet> skillSe
        {
            get
            {
                // The list is rebuilt on each read. Null or empty names are dropped and the
                // remaining order is kept.
                var seList = new System.Collections.Generic.List<SkillSeSet>();
                seList.Add(new SkillSeSet(se_1_name, se_1_delay));
                seList.Add(new SkillSeSet(se_2_name, se_2_delay));
                seList.Add(new SkillSeSet(se_3_name, se_3_delay));

                return seList.Where(x => !string.IsNullOrEmpty(x.se_name)).ToList();
            }
        }

        public override string ToString()
        {
            return string.Format("id:{0},name:{1}", id, name);
        }

        /// <summary>
        /// スキルのパーツIDをパラメーターで置き換えて
        /// テキストでパラメーターを返す
        /// </summary>
        /// <returns>置き換えたスキルのテキスト</returns>
        public string ReplaceInfo (string info, int skillLevel)
		{
			// Unlike partIds, all five slots are kept unfiltered, so values[i] always belongs to
			// part_{i+1} even when that part id is 0.
			var partIds = new System.Collections.Generic.List<SkillPartSet>();
			partIds.Add(new SkillPartSet(part_1, part_1_min, part_1_max));
			partIds.Add(new SkillPartSet(part_2, part_2_min, part_2_max));
			partIds.Add(new SkillPartSet(part_3, part_3_min, part_3_max));
			partIds.Add(new SkillPartSet(part_4, part_4_min, part_4_max));
			partIds.Add(new SkillPartSet(part_5, part_5_min, part_5_max));

			// The order is five part values, then cost at index 5 and cool_time at index 6. This
			// lines up with the placeholder order in ReplaceSkillWords.
			var values = new float[]
			{
				LogicUtil.CalcValuePassiveSkill (skillLevel, level_max, partIds[0].min, partIds[0].max),
				LogicUtil.CalcValuePassiveSkill (skillLevel, level_max, partIds[1].min, partIds[1].max),
				LogicUtil.CalcValuePassiveSkill (skillLevel, level_max, partIds[2].min, partIds[2].max),
				LogicUtil.CalcValuePassiveSkill (skillLevel, level_max, partIds[3].min, partIds[3].max),
				LogicUtil.CalcValuePassiveSkill (skillLevel, level_max, partIds[4].min, partIds[4].max),
                cost,
                cool_time
			};

			// The replacement itself is done by the passive skill class's static helper, so both
			// skill types share one placeholder format.
			info = MasterPassiveSkillData.ReplaceParamedPlacement(info, values);
			return info;
		}

		/// <summary>
		/// These placeholder tokens are listed in the same order as the values array built in
		/// ReplaceInfo.
		/// </summary>
		static System.Collections.Generic.List<string> ReplaceSkillWords = new System.Collections.Generic.List<string> ()
		{
			"[part_1_value]",
			"[part_2_value]",
			"[part_3_value]",
			"[part_4_value]",
			"[part_5_value]",
            "[cost]",
            "[cool_time]",
		};

        const string Cost = "[cost]";
        const string CoolTime = "[cool_time]";
    }
}
