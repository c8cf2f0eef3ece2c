/*
 * Row of stage_release_conditions that stores the unlocked stage id, and the stage whose finish
 * opens it, directly in the base-named columns.
 */
using UnityEngine;
using SQLite4Unity3d;
using Y3.Utils;

namespace Y3.Data
{
	/// <summary>
	/// クエスト解放条件
	/// </summary>
	[Table("stage_release_conditions")]
	public class QuestReleaseMasterData : AbstractQuestReleaseMasterData
	{

		public override long stage_id { get; set; }

		public override long finish_stage_id { get; set; }

    public override string ToString ()
    {
      return ConvertUtil.DumpObject (this);
  	}
	}
}
