/*
 * Maps the special_stage_conditions table onto the shared unlock-condition shape by exposing
 * special_stage_id and finish_special_stage_id under the base names.
 */
using UnityEngine;
using SQLite4Unity3d;

namespace Y3.Data
{
	/// <summary>
	/// クエスト解放条件
	/// </summary>
	[Table ("special_stage_conditions")]
	public class EventQuestReleaseMasterData : AbstractQuestReleaseMasterData
	{
		public override long stage_id
		{
			get { return special_stage_id; }
			// The empty setter drops any value written through the base name; set special_stage_id
			// instead.
			set { }
		}

		public override long finish_stage_id
		{
			get { return finish_special_stage_id; }
			set { }
		}

		public long special_stage_id { get; set; }

		public long finish_special_stage_id { get; set; }
	}
}
