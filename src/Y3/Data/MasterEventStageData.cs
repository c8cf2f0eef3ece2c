/*
 * Event stage row from special_stages. It maps the special_ episode and chapter ids onto the base
 * properties and passes the event flag true to every MasterDataStore lookup. Neighbour lookups are
 * cached on the instance.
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
	[Table ("special_stages")]
	public class MasterEventStageData : AbstractMasterStageData
	{
		/// <summary>
		/// Filled on the first NextQuest call; if the store returns null, it stays null and is
		/// queried again on the next call.
		/// </summary>
		private AbstractMasterStageData[] nextQuestCache;

		private AbstractMasterStageData prevQuestCache;

		public MasterEventStageData ()
		{
		}

		/** エピソード ID */
		public long special_episode_id { get; set; }

		/** チャプター ID */
		public long special_chapter_id { get; set; }

		/**エピソードID*/
		public override long episode_id {
			get { return special_episode_id; }
			// Ignores assigned values; the id comes only from special_episode_id.
			set { }
		}
		
		/**チャプターID*/
		public override long chapter_id {
			get { return special_chapter_id; }
			set { }
		}

		/// <summary>
		/// 解放したクエストID
		/// </summary>
		/// <returns>The stage identifier.</returns>
		public override long FinishStageId ()
		{
			return MasterDataStore.GetStageReleaseData (id, true).finish_stage_id;
		}

		public override AbstractMasterStageData[] NextQuest ()
		{
			if (nextQuestCache == null)
				nextQuestCache = MasterDataStore.FindNextStages (id, true);
			return nextQuestCache;
		}

		public override AbstractMasterStageData PrevQuest ()
		{
			if (prevQuestCache == null) {
				prevQuestCache = MasterDataStore.GetStageData (FinishStageId (), true);
			}
			return prevQuestCache;
		}

		public override AbstractMasterStageData GetHeader (long episode_id)
		{
			var prev = PrevQuest ();
			// Stops at the first stage whose predecessor is missing or in another episode, so the
			// result is the first stage of the run. For example, with A, B and C in episode 5,
			// each unlocked by the one before, and A's predecessor in episode 4, C.GetHeader(5)
			// returns A.
			if (prev == null || prev.episode_id != episode_id) {
				return this;
			}
			return prev.GetHeader (episode_id);
		}

		public override string ToString ()
		{
			return ConvertUtil.DumpObject (this);
		}
	}
}
