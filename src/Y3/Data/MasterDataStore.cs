using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

using Y3.Download;
using Y3.Gacha;
using Y3.Utils;

using Gk;
using DRAVILOR.Gacha;
using DRAVILOR.Data;


namespace Y3.Data
{
	/// <summary>
	/// マスターデータストア
	/// </summary>
	public static class MasterDataStore
	{
		/// <summary>
		/// 内部 マスターDBの読み込みに失敗した場合の例外
		/// </summary>
		private class MasterDBNotCreateException : Exception
		{
			private string dbName;
			public MasterDBNotCreateException( string message, string name )
				: base(message)
			{
				this.dbName = name;
			}
			public override string ToString()
			{
				return "DB Create Abort : " + dbName;
			}
		}

		#region	TEST

		/// <summary>
		/// 内部 マスターデータのキャッシュ
		/// </summary>
		private class MasterDataCacheDictionary : Dictionary<long, object>
		{
			public string DbChecksum { get; set; }
		}
		#endregion

		/// <summary> マスターカードデータキャッシュ </summary>
		private static Dictionary<long, MasterCardData> cards;
		/// <summary> マスターカードレベルデータキャッシュ </summary>
		private static Dictionary<long, MasterCardLevelData> cardLevels;
		/// <summary> マスター進化レシピデータキャッシュ </summary>
		private static Dictionary<long, MasterEvolutionRecipe> evolutinRecipes;

		/// <summary> マスターキャラクターデータキャッシュ </summary>
		private static Dictionary<long, MasterCharacterData> characters;
		/// <summary> 親密度レベルデータ </summary>
		private static Dictionary<long, MasterFamiliarityLevelsData> familiarityLevels;

		/// <summary> マスターアクセサリーデータキャッシュ </summary>
		private static Dictionary<long, MasterAccessoryData> accessories;
		/// <summary> マスターアクセサリーレベルデータキャッシュ </summary>
		private static Dictionary<long, MasterAccessoryLevelData> accessoryLevels;

		/// <summary> 強化アイテムデータ </summary>
		private static Dictionary<long, MasterEnhancementItemData> enhancementItems;

		/// <summary> 進化アイテムデータ </summary>
		private static Dictionary<long, MasterEvolutionItemData> evolutionItems;

		/// <summary> スタミナアイテムデータ </summary>
		private static Dictionary<long, MasterStaminaItemData> staminaItems;

		/// <summary> プレゼントデータ </summary>
		private static Dictionary<long, MasterGiftData> giftData;

		/// <summary> マスターアクティブスキルデータキャッシュ </summary>
		private static Dictionary<long, MasterActiveSkillData> activeSkills;
		/// <summary> マスターパッシプスキルデータキャッシュ </summary>
		private static Dictionary<long, MasterPassiveSkillData> passiveSkills;
		/// <summary> マスターパーツスキルデータキャッシュ </summary>
		private static Dictionary<long, MasterSkillPartData> skillParts;
		/// <summary> マスター領域スキルデータキャッシュ </summary>
		private static Dictionary<long, MasterZoonSkillData> zoneSkills;
		/// <summary> マスターエリアスキルデータキャッシュ </summary>
		private static Dictionary<long, MasterAreaSkillData> areaSkills;
		/// <summary> マスターアクティブスキルレベルデータキャッシュ </summary>
		private static Dictionary<long, MasterActiveSkillLevelData> activeSkillsLevel;

		/// <summary> マスタークエストデータキャッシュ(ストーリー) </summary>
		private static Dictionary<long, MasterStageData> stages;
		/// <summary> マスタークエストデータキャッシュ(エピソード) </summary>
		private static Dictionary<long, MasterEpisodeData> episodes;
		/// <summary> マスタークエスト解禁データキャッシュ </summary>
		private static Dictionary<long, QuestReleaseMasterData> stageRelaseConditions;
		/// <summary> マスターチャプター解禁データキャッシュ </summary>
		private static Dictionary<long, ChapterRelaseCondition> chapterReleaseConditions;
		/// <summary> マスターエピソード解禁データキャッシュ </summary>
		private static Dictionary<long, EpisodeReleaseMasterData> episodeReleaseConditions;
		/// <summary> マスターチャプターデータキャッシュ </summary>
		private static Dictionary<long, MasterChapterData> chapters;
		/// <summary> マスターエピソードの難易度データ </summary>
		private static Dictionary<long, EpisodeDifficulties> episodeDifficulties;
		/// <summary> マスターシーンデータ </summary>
		private static Dictionary<long, MasterStageBattleData> stageBattles;

		/// <summary> マスターイベントシーンデータ </summary>
		private static Dictionary<long, MasterEventStageBattleData> stageBattlesEvent;

		/// <summary> マスターイベントクエストデータキャッシュ </summary>
		private static Dictionary<long, MasterEventStageData> event_stages;
		/// <summary> マスターイベントエピソードデータキャッシュ </summary>
		private static Dictionary<long, MasterEventEpisodeData> event_episodes;
		/// <summary> マスターイベントクエスト解禁データキャッシュ </summary>
		private static Dictionary<long, EventQuestReleaseMasterData> event_stageRelaseConditions;
		/// <summary> マスターエピソード解禁データキャッシュ </summary>
		private static Dictionary<long, EventEpisodeReleaseMasterData> event_episodeReleaseConditions;
		/// <summary> マスターイベントチャプターデータキャッシュ </summary>
		private static Dictionary<long, MasterEventChapterData> event_chapters;
		/// <summary> マスターエピソードの難易度データ </summary>
		private static Dictionary<long, EventEpisodeDifficulties> event_episodeDifficulties;

		/// <summary> 秘伝のタレデータ </summary>
		private static Dictionary<long, MasterNoodleData> noodles;

		/// <summary> ブレイブシステム・スキルデータ </summary>
		private static Dictionary<long, MasterBraveSystemSkillData> braveSystemSkills;
		/// <summary> ブレイブシステム・レシピデータ </summary>
		private static Dictionary<long, MasterBraveSystemRecipeData> braveSystemResipes;
		/// <summary> ブレイブシステム・コンポーネントデータ </summary>
		private static Dictionary<long, MasterBraveSystemComponentData> braveSystemComponents;
		/// <summary> ブレイブシステム・コンポーネントエフェクトデータ </summary>
		private static Dictionary<long, MasterBraveSystemComponentEffectData> braveSystemComponentEffects;

		/// <summary> ガチャチケットデータ </summary>
		private static Dictionary<long, MasterGachaTicketData> gachaTickets;
		/// <summary> ガチャデータ </summary>
		private static Dictionary<long, MasterGachas> gachas;
		/// <summary> 冒険の書データ </summary>
		private static Dictionary<long, MasterAdventureData> adventures;
		/// <summary> 冒険の書バンドルデータ </summary>
		private static Dictionary<long, MasterBundleAdventureData> bundleAdventures;
		/// <summary>ユーザーレベルデータ</summary>
		private static Dictionary<long, MasterUserLevelData> userLevels;
		/// <summary>クラブ活動データ</summary>
		private static Dictionary<long, MasterClubActivityData> clubActivities;

		/// <summary> マスターアイテムデータキャッシュ </summary>
		private static Dictionary<long, MasterItemData> _itemData;

		/// <summary>
		/// 初期化が完了しているかどうか
		/// </summary>
		private static bool initialized;

		static MasterDataStore()
		{
		}

		/// <summary>
		/// IDと取得したデータのチェックに利用
		/// </summary>
		/// <returns></returns>
		private static bool CheckId<T>(T obj, long id) where T : BaseMasterData, new()
		{
			return obj.ID() == id;
		}
		public static string GetChecksum<T>()
		{
			return null;
		}

		/// <summary>
		/// カードデータを取得する
		/// </summary>
		/// <returns></returns>
		public static MasterCardData GetCardData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (cards.ContainsKey(id))
			{
				return cards[id];
			}

			Debug.LogError("Not Found MasterCardData " + id);
			throw new ArgumentException("Not Found MasterCardData " + id);
		}
		/// <summary>
		/// 進化レシピデータを取得する
		/// </summary>
		/// <returns></returns>
		public static MasterEvolutionRecipe GetEvolutionRecipe(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (evolutinRecipes.ContainsKey(id))
			{
				return evolutinRecipes[id];
			}

			Debug.LogError("Not Found MasterEvolutionRecipe " + id);
			throw new ArgumentException("Not Found MasterEvolutionRecipe " + id);
		}

		/// <summary>
		/// キャラクターカードデータを取得する
		/// </summary>
		/// <returns></returns>
		public static MasterCharacterData GetCharacterCardData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (characters.ContainsKey(id))
			{
				return characters[id];
			}

			Debug.LogError("Not Found MasterCharacterData " + id);
			throw new ArgumentException("Not Found MasterCharacterData" + id);
		}
		/// <summary>
		/// 親密度レベルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static MasterFamiliarityLevelsData GetFamiliarityLevelData(int level)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			var setlevel = familiarityLevels.Values.Where((e) => { return e.level == level; }).FirstOrDefault();
			return setlevel;
		}

		/// <summary>
		/// アクセサリーデータを取得する
		/// </summary>
		public static MasterAccessoryData GetAccessoryData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (accessories.ContainsKey(id))
			{
				return accessories[id];
			}

			Debug.LogError("Not Found MasterAccessoryData " + id);
			throw new ArgumentException("Not Found MasterAccessoryData" + id);
		}

		// クエスト情報取得 -----------------------------------------
		/// <summary>
		/// クエストデータを取得する
		/// </summary>
		/// <returns></returns>
		public static AbstractMasterStageData GetStageData(long id, bool isEvent)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (isEvent && event_stages.ContainsKey(id))
			{
				return event_stages[id];
			}

			if (stages.ContainsKey(id))
			{
				return stages[id];
			}

			return null;
		}

		/// <summary>
		/// 指定のIDを持つマスターデータを検索
		/// </summary>
		/// <param name="episode_id"></param>
		/// <param name="stage_id"></param>
		/// <param name="isEvent"></param>
		/// <returns></returns>
		public static AbstractMasterStageData FindHeader( long episode_id, long stage_id, bool isEvent )
		{
			if ( initialized == false )
			{
				Debug.LogWarning( "MasterDataStore Uninitialized." );
				return null;
			}
			if ( isEvent )
			{
				foreach ( var quest in event_stages.Values )
				{
					if ( quest.id != stage_id ) continue;
					if ( quest.episode_id != episode_id ) continue;
					return quest;
				}
			}
			foreach ( var quest in stages.Values )
			{
				if ( quest.id != stage_id ) continue;
				if ( quest.episode_id != episode_id ) continue;
				return quest;
			}
			return null;
		}

		/// <summary>
		/// ステージの次のクエストを取得する
		/// </summary>
		/// <param name="id"></param>
		/// <param name="isEvent"></param>
		/// <returns></returns>
		public static AbstractMasterStageData[] FindNextStages( long id, bool isEvent )
		{
			if ( initialized == false )
			{
				Debug.LogWarning( "MasterDataStore Uninitialized." );
				return null;
			}

			var ret = new List<AbstractMasterStageData>();
			if ( isEvent )
			{
				foreach ( var d in event_stages.Values )
				{
					if ( d.FinishStageId() != id ) continue;
					ret.Add( d );
				}
			}
			else
			{
				foreach ( var d in stages.Values )
				{

					if ( d.FinishStageId() != id ) continue;
					ret.Add( d );
				}
			}
			return ret.ToArray();
		}

		/// <summary>
		/// エピソードデータを取得する
		/// </summary>
		/// <returns></returns>
		public static AbstractMasterEpisodeData GetEpisodeData(long id, bool isEvent = false)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (isEvent && event_episodes.ContainsKey(id))
			{
				return event_episodes[id];
			}

			if (episodes.ContainsKey(id))
			{
				return episodes[id];
			}
			return null;
		}

		/// <summary>
		/// 次のエピソードデータを取得する
		/// </summary>
		/// <returns></returns>
		public static AbstractMasterEpisodeData GetNextEpisode(long chapterId, int number)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return episodes.Values.FirstOrDefault( arg => arg.chapter_id == chapterId && arg.number == number + 1);
		}

		public static AbstractMasterEpisodeData GetEpisodeDataByChapter( long chapterId, bool isEvent )
		{
			if ( initialized == false )
			{
				Debug.LogWarning( "MasterDataStore Uninitialized." );
				return null;
			}
			if ( isEvent )
			{
				return event_episodes.Values.FirstOrDefault( arg => arg.chapter_id == chapterId );
			}
			return episodes.Values.FirstOrDefault( arg => arg.chapter_id == chapterId );
		}

		/// <summary>
		/// クエストデータの開放条件を取得
		/// </summary>
		public static AbstractQuestReleaseMasterData GetStageReleaseData(long id, bool isEvent)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (isEvent && event_stageRelaseConditions.ContainsKey(id))
			{
				return event_stageRelaseConditions[id];
			}

			if (stageRelaseConditions.ContainsKey(id))
			{
				return stageRelaseConditions[id];
			}

			return null;
		}

		/// <summary>
		/// チャプターの解放条件を取得する
		/// </summary>
		/// <param name="id"></param>
		/// <param name="isEvent"></param>
		/// <returns></returns>
		public static ChapterRelaseCondition GetChapterReleaseCondition(long id, bool isEvent)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if(isEvent)
			{
				return null;
			}

			if(chapterReleaseConditions.ContainsKey(id))
			{
				return chapterReleaseConditions[id];
			}

			return null;
		}

		public static ChapterRelaseCondition[] GetAllChapterReleaseCondition(bool isEvent)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}
			if (isEvent)
			{
				return new ChapterRelaseCondition[0];
			}

			return chapterReleaseConditions.Values.ToArray();
		}
		/// <summary>
		/// エピソードデータの開放条件を取得
		/// </summary>
		/// <param name="id"></param>
		/// <param name="isEvent"></param>
		/// <returns></returns>
		public static AbstractEpisodeReleaseMasterData GetEpisodeReleaseCondition(long id, bool isEvent = false)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (isEvent && event_episodeReleaseConditions.ContainsKey(id))
			{
				return event_episodeReleaseConditions[id];
			}

			if (episodeReleaseConditions.ContainsKey(id))
			{
				return episodeReleaseConditions[id];
			}

			return null;
		}

		/// <summary>
		/// エピソードデータの開放条件を全て取得
		/// </summary>
		/// <param name="isEvent"></param>
		/// <returns></returns>
		public static AbstractEpisodeReleaseMasterData[] GetAllEpisodeReleaseCondition(bool isEvent)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}
			if (isEvent)
			{
				return event_episodeReleaseConditions.Values.ToArray();
			}

			return episodeReleaseConditions.Values.ToArray();
		}
		/// <summary>
		/// チャプターデータを取得する
		/// </summary>
		public static MasterChapterData GetChapterData(long id, bool isEvent = false)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (isEvent && event_chapters.ContainsKey(id))
			{
				return event_chapters[id];
			}

			if (chapters.ContainsKey(id))
			{
				return chapters[id];
			}

			return null;
		}

		public static MasterChapterData[] GetAllChapterData( bool isEvent )
		{
			if ( initialized == false )
			{
				Debug.LogWarning( "MasterDataStore Uninitialized." );
				return null;
			}
			if ( isEvent )
			{
				return event_chapters.Values.ToArray();
			}
			return chapters.Values.ToArray();
		}

		/// <summary>
		/// ステージの難易度データを取得する
		/// </summary>
		public static AbstractEpisodeDifficulties GetChapterDifficult(long chapter_id, int difficulty, bool isEvent)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			EventEpisodeDifficulties eventItem;

			if (isEvent)
			{
				eventItem = event_episodeDifficulties.Values.FirstOrDefault(
					arg => arg.episode_id == chapter_id && arg.difficulty == difficulty
				);

				if (eventItem != null)
				{
					return eventItem;
				}
			}

			var item = episodeDifficulties.Values.FirstOrDefault(
				arg => arg.episode_id == chapter_id && arg.difficulty == difficulty
			);

			return item;
		}
		/// <summary>
		/// 得点でスピード消化をした場合の消化時間を取得する
		/// </summary>
		/// <param name="stageId"></param>
		/// <returns></returns>
		public static long GetScoreSpeedExpeditionTime(long stageId, bool isEvent)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return 0;
			}

			if (isEvent)
			{
				var ev_data = stageBattlesEvent.Values.FirstOrDefault((arg) => { return arg.special_stage_id == stageId; });
				return ev_data == null ? 0 : ev_data.score_speed_expedition_second;
			}

			var data = stageBattles.Values.FirstOrDefault((arg) => { return arg.stage_id == stageId; });
			return data == null ? 0 : data.score_speed_expedition_second;
		}

		/// <summary> アイテムデータを取得する </summary>
		public static MasterItemData GetItemData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (_itemData.ContainsKey(id))
			{
				return _itemData[id];
			}

			Debug.LogError("Not Found MasterItemData " + id);
			throw new ArgumentException("Not Found MasterItemData" + id);
		}

		/// <summary> プレゼントを取得する </summary>
		public static MasterGiftData GetGiftData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (giftData.ContainsKey(id))
			{
				return giftData[id];
			}

			Debug.LogError("Not Found MasterGiftData " + id);
			throw new ArgumentException("Not Found MasterGiftData" + id);
		}

		/// <summary>
		/// 秘伝のタレデータを取得する
		/// </summary>
		public static MasterNoodleData GetNoodleData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (noodles.ContainsKey(id))
			{
				return noodles[id];
			}

			Debug.LogError("Not Found MasterNoodleData " + id);
			throw new ArgumentException("Not Found MasterNoodleData" + id);
		}

		/// <summary> 強化アイテムを取得する </summary>
		public static MasterEnhancementItemData GetEnhancementItemData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (enhancementItems.ContainsKey(id))
			{
				return enhancementItems[id];
			}

			Debug.LogError("Not Found MasterEnhancementItemData " + id);
			throw new ArgumentException("Not Found MasterEnhancementItemData" + id);
		}

		/// <summary> 進化アイテムデータを取得する </summary>
		public static MasterEvolutionItemData GetEvolutionItemData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (evolutionItems.ContainsKey(id))
			{
				return evolutionItems[id];
			}

			Debug.LogError("Not Found MasterEvolutionItemData " + id);
			throw new ArgumentException("Not Found MasterEvolutionItemData" + id);
		}

		public static List<MasterEvolutionItemData> GetEvolutionItemData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (evolutionItems != null)
				return evolutionItems.Values.ToList();

			return null;
		}

		public static MasterRoomItemData GetRoomItemData(long id)
		{
			Debug.LogError("Don't use RoomItem!");
			return null;
		}

		public static MasterStaminaItemData GetStaminaItemData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (staminaItems.ContainsKey(id))
			{
				return staminaItems[id];
			}

			return null;
		}

		public static MasterClubActivityData GetClubActivityData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (clubActivities.ContainsKey(id))
			{
				return clubActivities[id];
			}

			return null;
		}

		public static MasterBraveSystemSkillData GetBraveSystemSkill(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (braveSystemSkills.ContainsKey(id))
			{
				return braveSystemSkills[id];
			}

			return null;
		}

		public static List<MasterBraveSystemSkillData> GetBraveSystemSkillByCategory(long category)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return braveSystemSkills.Values.ToList().FindAll(obj => obj.category == category);
		}

		public static MasterBraveSystemRecipeData GetBraveSystemRecipe(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (braveSystemResipes.ContainsKey(id))
			{
				return braveSystemResipes[id];
			}

			return null;
		}

		public static MasterBraveSystemComponentData GetBraveSystemComponent(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (braveSystemComponents.ContainsKey(id))
			{
				return braveSystemComponents[id];
			}

			return null;
		}
		public static MasterBraveSystemComponentEffectData GetBraveSystemComponentEffectData(long componentId, int level)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return braveSystemComponentEffects.Values.Where(arg =>
			{
				return arg.brave_system_component_id == componentId;
			}).First(arg =>
			{
				return arg.level == level;
			});
		}

		public static MasterGachaTicketData GetGachaTicketData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (gachaTickets.ContainsKey(id))
			{
				return gachaTickets[id];
			}

			return null;
		}

		public static MasterGachas GetGachas(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (gachas.ContainsKey(id))
			{
				return gachas[id];
			}

			return null;
		}

		public static MasterCardLevelData GetCardLevelData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (cardLevels.ContainsKey(id))
			{
				return cardLevels[id];
			}

			return null;
		}
		public static List<MasterCardLevelData> GetCardLevelData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return cardLevels.Values.ToList();
		}

		public static MasterAccessoryLevelData GetAccessoryLevelData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (accessoryLevels.ContainsKey(id))
			{
				return accessoryLevels[id];
			}

			return null;
		}
		/// <summary>
		/// アクセサリーレベルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static List<MasterAccessoryLevelData> GetAccessoryLevelData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return accessoryLevels.Values.ToList();
		}

		public static MasterActiveSkillData GetActiveSkillData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (activeSkills.ContainsKey(id))
			{
				return activeSkills[id];
			}

			return null;
		}
		/// <summary>
		/// アクティブスキルレベルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static MasterActiveSkillLevelData[] GetActiveSkillLevelData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return activeSkillsLevel.Values.ToArray();
		}

		/// <summary>
		/// アクティブスキルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static List<MasterActiveSkillData> GetActiveSkillData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return activeSkills.Values.ToList();
		}

		public static MasterSkillPartData GetSkillPartData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (skillParts.ContainsKey(id))
			{
				return skillParts[id];
			}

			return null;
		}
		/// <summary>
		/// スキルパーツデータを取得する
		/// </summary>
		/// <returns></returns>
		public static List<MasterSkillPartData> GetSkillPartData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return skillParts.Values.ToList();
		}

		/// <summary>
		/// パッシブスキルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static MasterPassiveSkillData GetPassiveSkillData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (passiveSkills.ContainsKey(id))
			{
				return passiveSkills[id];
			}

			return null;
		}

		/// <summary>
		/// パッシブスキルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static List<MasterPassiveSkillData> GetPassiveSkillData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return passiveSkills.Values.ToList();
		}

		public static MasterZoonSkillData GetZoonSkillData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (zoneSkills.ContainsKey(id))
			{
				return zoneSkills[id];
			}

			return null;
		}
		/// <summary>
		/// 領域スキルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static List<MasterZoonSkillData> GetZoonSkillData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return zoneSkills.Values.ToList();
		}

		public static MasterAreaSkillData GetAreaSkillData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (areaSkills.ContainsKey(id))
			{
				return areaSkills[id];
			}

			return null;
		}
		/// <summary>
		/// エリアスキルデータを取得する
		/// </summary>
		/// <returns></returns>
		public static List<MasterAreaSkillData> GetAreaSkillData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return areaSkills.Values.ToList();
		}

		public static Dictionary<long, MasterAdventureData> GetAdventureData()
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			return adventures;
		}

		public static MasterAdventureData GetAdventureData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (adventures.ContainsKey(id))
			{
				return adventures[id];
			}

			return null;
		}

		public static MasterBundleAdventureData GetBundleAdventureData(long id)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			if (bundleAdventures.ContainsKey(id))
			{
				return bundleAdventures[id];
			}

			return null;
		}

		/// <summary>
		/// ユーザレベルの取得
		/// </summary>
		/// <returns></returns>
		public static MasterUserLevelData GetUserLevel(long level)
		{
			if (initialized == false)
			{
				Debug.LogWarning("MasterDataStore Uninitialized.");
				return null;
			}

			foreach (var user in userLevels.Values)
			{
				if (user.level == level)
				{
					return user;
				}
			}

			return null;
		}

		private static Dictionary<K, V> FileToMemory<K, V>(string db_path, Func<V, K> keyFunc, Func<V, V> valueFunc)
			where V : class, new()
		{
			//	パスがない
			if ( string.IsNullOrEmpty( db_path ) )
			{
				throw new MasterDBNotCreateException( "db_path is null or empty", db_path ) ;
			}

			//	ファイルを複合化してキャッシュ化
			string temp = WriteDBTemporary(db_path);
			if ( string.IsNullOrEmpty( temp ) )
			{
				throw new MasterDBNotCreateException( "cache create failed", db_path ) ;
			}

			//	SQLDBオープン
			SqlDataStore sql = new SqlDataStore( temp );
			if ( sql == null )
			{
				throw new MasterDBNotCreateException(db_path + " opan failed", db_path);
			}

			//	データ作成
			Dictionary<K, V> data = null;
			try
			{
				//	SQLから読み込み
				data = sql.Fetch<V>().ToDictionary(keyFunc, valueFunc);
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				data = null;
				throw new MasterDBNotCreateException( e.Message, db_path );
			}
			finally
			{
				sql.Close();
				sql = null;
				//	テンポラリファイル削除
				if ( File.Exists( temp ) )
				{
					File.Delete( temp );
				}
			}

			return data;
		}

		// Init ----------------------------------------------------------

		/// <summary>
		/// 初期化
		/// </summary>
		public static void Init(bool reload = false)
		{
			if (reload == false && initialized == true)
				return;

			string db = "cards.db";
			{
				cards = FileToMemory<long, MasterCardData>(db, (MasterCardData arg) => { return arg.id; }, (MasterCardData arg) => { return arg; });
				cardLevels = FileToMemory<long, MasterCardLevelData>(db, (MasterCardLevelData arg) => { return arg.id; }, (MasterCardLevelData arg) => { return arg; });
				evolutinRecipes = FileToMemory<long, MasterEvolutionRecipe>(db, (MasterEvolutionRecipe arg) => { return arg.id; }, (MasterEvolutionRecipe arg) => { return arg; });
			}

			db = "characters.db";
			{
				characters = FileToMemory<long, MasterCharacterData>(db, arg => arg.id, arg => arg);
			}

			{
				familiarityLevels = FileToMemory<long, MasterFamiliarityLevelsData>(db, arg => arg.id, arg => arg);
			}

			db = "accessories.db";
			{
				accessories = FileToMemory<long, MasterAccessoryData>(db, (MasterAccessoryData arg) => { return arg.id; }, (MasterAccessoryData arg) => { return arg; });
				accessoryLevels = FileToMemory<long, MasterAccessoryLevelData>(db, (MasterAccessoryLevelData arg) => { return arg.id; }, (MasterAccessoryLevelData arg) => { return arg; });
			}

			db = "items.db";
			{
				enhancementItems = FileToMemory<long, MasterEnhancementItemData>(db, (MasterEnhancementItemData arg) => { return arg.id; }, (MasterEnhancementItemData arg) => { return arg; });
				evolutionItems = FileToMemory<long, MasterEvolutionItemData>(db, (MasterEvolutionItemData arg) => { return arg.id; }, (MasterEvolutionItemData arg) => { return arg; });
				staminaItems = FileToMemory<long, MasterStaminaItemData>(db, (MasterStaminaItemData arg) => { return arg.id; }, (MasterStaminaItemData arg) => { return arg; });
				clubActivities = FileToMemory<long, MasterClubActivityData>(db, (MasterClubActivityData arg) => { return arg.id; }, (MasterClubActivityData arg) => { return arg; });
				giftData = FileToMemory<long, MasterGiftData>(db, (MasterGiftData arg) => { return arg.id; }, (MasterGiftData arg) => { return arg; });
			}

			db = "skills.db";
			{
				activeSkills = FileToMemory<long, MasterActiveSkillData>(db, (MasterActiveSkillData arg) => { return arg.id; }, (MasterActiveSkillData arg) => { return arg; });
				passiveSkills = FileToMemory<long, MasterPassiveSkillData>(db, (MasterPassiveSkillData arg) => { return arg.id; }, (MasterPassiveSkillData arg) => { return arg; });
				skillParts = FileToMemory<long, MasterSkillPartData>(db, (MasterSkillPartData arg) => { return arg.id; }, (MasterSkillPartData arg) => { return arg; });
				zoneSkills = FileToMemory<long, MasterZoonSkillData>(db, (MasterZoonSkillData arg) => { return arg.id; }, (MasterZoonSkillData arg) => { return arg; });
				areaSkills = FileToMemory<long, MasterAreaSkillData>(db, (MasterAreaSkillData arg) => { return arg.id; }, (MasterAreaSkillData arg) => { return arg; });
				activeSkillsLevel = FileToMemory<long, MasterActiveSkillLevelData>(db, (MasterActiveSkillLevelData arg) => { return arg.id; }, (MasterActiveSkillLevelData arg) => { return arg; });
			}

			db = "quests.db";
			{
				stages = FileToMemory<long, MasterStageData>(db, (MasterStageData arg) => { return arg.id; }, (MasterStageData arg) => { return arg; });
				episodes = FileToMemory<long, MasterEpisodeData>(db, (MasterEpisodeData arg) => { return arg.id; }, (MasterEpisodeData arg) => { return arg; });
				stageRelaseConditions = FileToMemory<long, QuestReleaseMasterData>(db, (QuestReleaseMasterData arg) => { return arg.id; }, (QuestReleaseMasterData arg) => { return arg; });

				chapterReleaseConditions = FileToMemory<long, ChapterRelaseCondition>(db, (ChapterRelaseCondition arg) => { return arg.id; }, (ChapterRelaseCondition arg) => { return arg; });

				episodeReleaseConditions = FileToMemory<long, EpisodeReleaseMasterData>(db, (EpisodeReleaseMasterData arg) => { return arg.id; }, (EpisodeReleaseMasterData arg) => { return arg; });
				chapters = FileToMemory<long, MasterChapterData>(db, (MasterChapterData arg) => { return arg.id; }, (MasterChapterData arg) => { return arg; });
				episodeDifficulties = FileToMemory<long, EpisodeDifficulties>(db, (EpisodeDifficulties arg) => { return arg.id; }, (EpisodeDifficulties arg) => { return arg; });

				stageBattles = FileToMemory<long, MasterStageBattleData>(db, (MasterStageBattleData arg) => { return arg.id; }, (MasterStageBattleData arg) => { return arg; });
			}

			db = "enhancement.db";
			{
				noodles = FileToMemory<long, MasterNoodleData>(db, (MasterNoodleData arg) => { return arg.id; }, (MasterNoodleData arg) => { return arg; });
			}

			db = "brave_system.db";
			{
				braveSystemSkills = FileToMemory<long, MasterBraveSystemSkillData>(db, (MasterBraveSystemSkillData arg) => { return arg.id; }, (MasterBraveSystemSkillData arg) => { return arg; });
				braveSystemResipes = FileToMemory<long, MasterBraveSystemRecipeData>(db, (MasterBraveSystemRecipeData arg) => { return arg.id; }, (MasterBraveSystemRecipeData arg) => { return arg; });
				braveSystemComponents = FileToMemory<long, MasterBraveSystemComponentData>(db, (MasterBraveSystemComponentData arg) => { return arg.id; }, (MasterBraveSystemComponentData arg) => { return arg; });
				braveSystemComponentEffects = FileToMemory<long, MasterBraveSystemComponentEffectData>(db, (MasterBraveSystemComponentEffectData arg) => { return arg.id; }, (MasterBraveSystemComponentEffectData arg) => { return arg; });
			}

			db = "gachas.db";
			{
				gachaTickets = FileToMemory<long, MasterGachaTicketData>(db, (MasterGachaTicketData arg) => { return arg.id; }, (MasterGachaTicketData arg) => { return arg; });
				gachas = FileToMemory<long, MasterGachas>(db, (MasterGachas arg) => { return arg.id; }, (MasterGachas arg) => { return arg; });
			}

			db = "adventure_books.db";
			{
				adventures = FileToMemory<long, MasterAdventureData>(db, (MasterAdventureData arg) => { return arg.id; }, (MasterAdventureData arg) => { return arg; });
				bundleAdventures = FileToMemory<long, MasterBundleAdventureData>(db, (MasterBundleAdventureData arg) => { return arg.id; }, (MasterBundleAdventureData arg) => { return arg; });
			}

			db = "user_levels.db";
			{
				userLevels = FileToMemory<long, MasterUserLevelData>(db, (MasterUserLevelData arg) => { return arg.id; }, (MasterUserLevelData arg) => { return arg; });
			}

			db = "event_stories.db";
			{
				// イベントデータ
				event_stages = FileToMemory<long, MasterEventStageData>(db, (MasterEventStageData arg) => { return arg.id; }, (MasterEventStageData arg) => { return arg; });
				event_episodes = FileToMemory<long, MasterEventEpisodeData>(db, (MasterEventEpisodeData arg) => { return arg.id; }, (MasterEventEpisodeData arg) => { return arg; });
				event_stageRelaseConditions = FileToMemory<long, EventQuestReleaseMasterData>(db, (EventQuestReleaseMasterData arg) => { return arg.id; }, (EventQuestReleaseMasterData arg) => { return arg; });
				event_episodeReleaseConditions = FileToMemory<long, EventEpisodeReleaseMasterData>(db, (EventEpisodeReleaseMasterData arg) => { return arg.id; }, (EventEpisodeReleaseMasterData arg) => { return arg; });
				event_chapters = FileToMemory<long, MasterEventChapterData>(db, (MasterEventChapterData arg) => { return arg.id; }, (MasterEventChapterData arg) => { return arg; });
				event_episodeDifficulties = FileToMemory<long, EventEpisodeDifficulties>(db, (EventEpisodeDifficulties arg) => { return arg.id; }, (EventEpisodeDifficulties arg) => { return arg; });
				stageBattlesEvent = FileToMemory<long, MasterEventStageBattleData>(db, (MasterEventStageBattleData arg) => { return arg.id; }, (MasterEventStageBattleData arg) => { return arg; });
			}

			_itemData = new Dictionary<long, MasterItemData>();
			initialized = true;
		}// func : Init


		/// <summary>
		/// キャッシュファイル名作成
		/// DB名をRC4で暗号化し、そのMD5からファイル名を生成する
		/// </summary>
		/// <param name="base_db_name">読み込むDB名</param>
		/// <returns>キャッシュファイル名</returns>
		private static string MakeCacheFileName(string base_db_name)
		{
			Igarashi rc4 = new Igarashi(LHBParam.YUYUYU.key);
			byte[] arg = Encoding.UTF8.GetBytes(base_db_name);
			Array.Resize(ref arg, 16);
			byte[] crypted = rc4.Encrypt(arg, ENCODE.TAKEDA);
			var cache_file = new StringBuilder();
			var reg_ex = new Regex("[-_a-zA-Z0-9]");
			using (MD5 md5 = MD5.Create())
			{
				byte[] hashResult = md5.ComputeHash(crypted);

				//	各バイトを'1'からの89文字に割り当て、[-_a-zA-Z0-9]以外の文字は'o'に置き換える
				foreach (byte b in hashResult)
				{
					char hex = (char)('1' + (b % 89));
					cache_file.Append(reg_ex.Match(hex.ToString()).Success ? hex : 'o');
				}
			}
			return cache_file.ToString();
		}

        /// <summary>
        /// マスターDBを複合化してテンポラリファイルに書き込む
        /// </summary>
        /// <param name="db_name"></param>
        /// <returns>テンポラリファイルのパス 失敗時は空文字</returns>
        private static string WriteDBTemporary(string db_name)
		{
			//	ファイル名指定がない
			if (string.IsNullOrEmpty(db_name))
			{
				return string.Empty;
			}

			//	ファイルパス生成
			string src = DownloadManager.ToMasterDBPath( db_name ) + ".compress";
			//	ファイルがない
			if (File.Exists( src ) == false )
			{
				return string.Empty;
			}

			try
			{
				//	データ取得 
				byte[] cmem = File.ReadAllBytes( src );
	
				//  キャッシュDB名
				string fileName = MakeCacheFileName( db_name );
				string path = PathUtil.ToTemporaryDirectoryPath( fileName );
	
				//	テンポラリファイルに書き込み
				File.WriteAllBytes( path, dec( cmem ) );
		
				return path;
			}
			catch (Exception e)
			{
				Debug.LogError("Write Cache DB Failed.");
				Debug.LogError(e.Message);
#if UNITY_EDITOR
 Debug.LogError( e.StackTrace );
#endif // UNITY_EDITOR
				return string.Empty;
			}
		}
		
		/// <summary>
		/// RC4で複合化し、LHB方式で複合化した値を返す
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		private static byte[] dec( byte[] target)
		{
			Igarashi rc4 = new Igarashi( LHBParam.YUYUYU.key, KEY_REQUEST.ALL );
			// IVを設定
			rc4.IV = LHBParam.YUYUYU.iv;
			LHB lhb = new LHB(rc4);
			return lhb.Decode(ref target, false).Data;
		}
	}
}
