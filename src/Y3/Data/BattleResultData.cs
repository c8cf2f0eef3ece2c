/*
 * Serializable battle result: ids of the destroyed wave timelines, which of the three score
 * conditions were met, the MVP card id, and per-card entries.
 */
using UnityEngine;
using System;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
	[Serializable]
	public class BattleResultData 
	{

        /**撃破したWaveTimelineのID*/
		public string[] destroyed_wave_timeline_ids;

        /**スコア条件達成*/
		public bool finished_score_scenario;

        /**時短条件達成*/
		public bool finished_score_speed;

        /**HPノーダメ条件達成*/
		public bool finished_score_no_injury;

        /**MVPカードの特定情報*/ 
		public long mvp_deck_card_id;

        /**使用カード系の情報*/
		public BattleResultCardData[] deck_cards;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
	}

	/// <summary>
	/// One entry in deck_cards, giving a card's id and skill rank.
	/// </summary>
	[Serializable]
	public class BattleResultCardData 
	{

        /**カードのID*/
		public long id;

        /**スキルランク*/
		public int rank;

	}
}
