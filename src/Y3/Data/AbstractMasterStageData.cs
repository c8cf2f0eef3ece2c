/*
 * Describes one stage row of master data shared by the regular and event stage tables: map
 * placement, difficulty, stamina cost, three score-reward and three finish-reward slots, unlock
 * elements, battle background and music, and scenario ids. Subclasses decide where the episode and
 * chapter ids come from and how neighbouring stages are found. FinishStageId, NextQuest, PrevQuest
 * and GetHeader work together so callers can walk the unlock chain of stages through
 * MasterDataStore.
 */
using Y3.Utils;
using SQLite4Unity3d;
using UnityEngine;

namespace Y3.Data
{
	public abstract class AbstractMasterStageData : BaseMasterData
	{
		/**エピソードID*/
		public abstract long episode_id { get; set; }
		
		/**チャプターID*/
		public abstract long chapter_id { get; set; }
		
		/**記載順番*/
		public long number { get; set; }
		
		/**所属するマップ内の座標*/
		public string position { get; set; }
		
		/**シーン遷移先*/
		public int kind { get; set; }
		
		/**難易度*/
		public int difficulty { get; set; }
		
		/**スタミナ消費*/
		public int stamina_usage { get; set; }
		
		/**解放したクエストID*/
		public virtual long FinishStageId ()
		{
			// Looks up the release condition keyed by this stage's id in the regular tables (flag
			// false) and returns the stage whose finish unlocks this one; the event subclass
			// overrides this to pass true.
			return MasterDataStore.GetStageReleaseData (id, false).finish_stage_id;
		}

		/**ステージ名*/
		public string title { get; set; }

		/**難易度*/
		public string difficulty_rating { get; set; }

		/**スコア1報酬コンテンツID*/
		public long score_reward_1_content_id { get; set; }

		/**スコア1報酬コンテンツ種別*/
		public int score_reward_1_item_category_id { get; set; }

		/**スコア1報酬コンテンツ数*/
		public int score_reward_1_quantity { get; set; }

		/**スコア2報酬コンテンツID*/
		public long score_reward_2_content_id { get; set; }

		/**スコア2報酬コンテンツ種別*/
		public int score_reward_2_item_category_id { get; set; }

		/**スコア2報酬コンテンツ数*/
		public int score_reward_2_quantity { get; set; }

		/**スコア3報酬コンテンツID*/
		public long score_reward_3_content_id { get; set; }

		/**スコア3報酬コンテンツ種別*/
		public int score_reward_3_item_category_id { get; set; }

		/**スコア3報酬コンテンツ数*/
		public int score_reward_3_quantity { get; set; }

		/**終了報酬コンテンツID*/
		public long finished_reward_1_content_id { get; set; }

		/**終了報酬コンテンツ種別*/
		public int finished_reward_1_item_category_id { get; set; }

		/**終了報酬コンテンツ数*/
		public int finished_reward_1_quantity { get; set; }

		/**終了報酬コンテンツID*/
		public long finished_reward_2_content_id { get; set; }

		/**終了報酬コンテンツ種別*/
		public int finished_reward_2_item_category_id { get; set; }

		/**終了報酬コンテンツ数*/
		public int finished_reward_2_quantity { get; set; }

		/**終了報酬コンテンツID*/
		public long finished_reward_3_content_id { get; set; }

		/**終了報酬コンテンツ種別*/
		public int finished_reward_3_item_category_id { get; set; }

		/**終了報酬コンテンツ数*/
		public int finished_reward_3_quantity { get; set; }

		/**解禁属性1*/
		public int element_1 { get; set; }

		/**解禁属性2*/
		public int element_2 { get; set; }

		/**解禁属性3*/
		public int element_3 { get; set; }

		/**バトル背景ID*/
		public string battle_background { get; set; }

		/**通常バトルBGMID*/
		public string battle_bgm_normal { get; set; }
		
		/**絶対絶命バトルBGMID*/
		public string battle_bgm_chance { get; set; }

		/**危機的バトルBGMID*/
		public string battle_bgm_pinch { get; set; }
		
		/**ボスバトルBGMID*/
		public string battle_bgm_boss { get; set; }

		/**シナリオID01*/
		public string scenario_id_a { get; set; }

		/**シナリオID02*/
		public string scenario_id_b { get; set; }

		public Vector2 Position ()
		{
			// Parses the stored position string into map coordinates with ConvertUtil.ToVector2,
			// parsing again on every call.
			return ConvertUtil.ToVector2 (position);
		}

		/// <summary>
		/// 対象のクエストタイプ
		/// </summary>
		[Ignore]
		public StoryConstants.StoryType QuestType {
			// Casts the stored kind integer to the enum; the Ignore attribute keeps this computed
			// value out of the SQLite column mapping.
			get { return (StoryConstants.StoryType)kind; }
		}

		/// <summary>
		/// Returned as an array, so a stage may have zero or more following stages.
		/// </summary>
		public abstract AbstractMasterStageData[] NextQuest ();

		/// <summary>
		/// In both subclasses this is resolved from FinishStageId, giving the stage whose finish
		/// unlocks this one.
		/// </summary>
		public abstract AbstractMasterStageData PrevQuest ();

		/// <summary>
		/// 引数に指定したエピソードIDを含んでいる最初のステージを返します
		/// </summary>
		/// <param name="chapter_id">Chapter identifier.</param>
		public abstract AbstractMasterStageData GetHeader (long chapter_id);
	}
}
