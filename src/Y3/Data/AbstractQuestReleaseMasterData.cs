/*
 * Base shape of an unlock-condition row: it pairs a stage with the stage that must be finished to
 * open it, and leaves storage to the subclasses.
 */
using UnityEngine;
using SQLite4Unity3d;
using Y3;

namespace Y3.Data
{
	/// <summary>
	/// クエスト解放条件
	/// </summary>
	public abstract class AbstractQuestReleaseMasterData : BaseMasterData {
		public abstract long stage_id { get; set; }

		public abstract long finish_stage_id { get; set; }
	}
}
