/*
 * The player's progress on one stage: clear and lock flags and a score count, linked to its master
 * row by master_id.
 */
using UnityEngine;
using System;

namespace Y3.Data
{
	[Serializable]
	public class StageData : IMasterDataLinkable<StageData, AbstractMasterStageData, long>
	{
		public long master_id;
		/// <summary>
		/// Can only be read through ID().
		/// </summary>
		public long id { private get; set; }
		public long ID() { return id; }

		// ステージクリア済みか否か
		public bool finish;

		// ロックフラグ
		public bool locked;

		// スコア条件クリア数
		public int score_finished_count;

		// イベントフラグ
		public bool clientEventFlag;

		public AbstractMasterStageData MasterData ()
		{
			// clientEventFlag chooses between the event and the regular stage tables for this
			// lookup.
			return MasterDataStore.GetStageData (master_id, clientEventFlag);
		}

		public StageData Clone ()
		{
			// A shallow copy; every field is a value type, so the clone is independent of the
			// original.
			return (StageData)this.MemberwiseClone ();
		}

		public override string ToString ()
		{
			return Y3.Utils.ConvertUtil.DumpObject (this);
		}

		/// <summary>
		/// スコアランク達成数を返す
		/// </summary>
		public int StarCount (){
			return score_finished_count;
		}

		/// <summary>
		/// ３つ星かどうか
		/// </summary>
		public bool HasMaxStartCount (){
			// For example, a count of 3 gives true and a count of 2 gives false.
			return score_finished_count >= 3;
		}
	}
}
