/*
 * Regular stage row from the stages table. Episode and chapter ids are stored directly, and
 * lookups pass the event flag false. NextQuest and PrevQuest query MasterDataStore once and cache
 * results that are not null on the instance.
 */
using UnityEngine;
using Y3;
using Y3.Utils;
using SQLite4Unity3d;

namespace Y3.Data
{
	/// <summary>
	/// ステージMasterData
	/// </summary>
	[Table ("stages")]
	public class MasterStageData : AbstractMasterStageData
	{
		private AbstractMasterStageData[] nextQuestCache;

		private AbstractMasterStageData prevQuestCache;
		
		public MasterStageData ()
        	{
        	}

		/**エピソードID*/
		public override long episode_id { get; set; }
		
		/**チャプターID*/
		public override long chapter_id { get; set; }
		
		public override AbstractMasterStageData[] NextQuest ()
		{
			if (nextQuestCache == null) {
					nextQuestCache = MasterDataStore.FindNextStages (id, false);
			}
			return nextQuestCache;
		}

		public override AbstractMasterStageData PrevQuest ()
		{
			if (prevQuestCache == null) {
				prevQuestCache = MasterDataStore.GetStageData (FinishStageId (), false);
			}
			return prevQuestCache;
		}

		public override AbstractMasterStageData GetHeader (long chapter_id)
		{
			var prev = PrevQuest ();
			// Recurses back through PrevQuest while the predecessor's episode_id equals the
			// argument, returning the earliest stage of that run.
			if (prev == null || prev.episode_id != chapter_id) {
				return this;
			}
			return prev.GetHeader (chapter_id);
		}

		public override string ToString ()
		{
			return ConvertUtil.DumpObject (this);
		}
	}
}
