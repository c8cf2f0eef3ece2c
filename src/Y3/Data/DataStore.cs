/*
 * Process-wide cache of the player's data, reached through static members that forward to the
 * Singleton<DataStore> instance. Each collection is a dictionary kept in a private
 * StorageContainer keyed by its record type, replaced whole by the Update methods that convert
 * server entities, and read back with an as-cast. While the tutorial flag is set, the card,
 * enhancement and evolution getters return TutorialData instead. Battle results are pushed onto a
 * stack during play and later applied by UpdateWithBattleResult to cards and user values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using biscuit.Utils;
using Y3.Data;
using Y3.Entities;
using Y3.Deck;
using Y3.Utils;
using UnityEngine;
using Y3.Tutorial;
using UniRx;
using DRAVILOR.Deck;

namespace Y3.Data
{
	public class DataStore : Singleton<DataStore>
	{
		bool inited = false;

		public DataStore()
		{
			if (inited)
			{
				return;
			}

			inited = true;
		}

		/// <summary>
		/// Resets the story data and stores null for the enhancement items, so that getter returns
		/// null and SumEnhancementItem reads 0; other collections and the static battle fields are
		/// left as they are.
		/// </summary>
		public static void Purge()
		{
			Singleton<DataStore>.Instance.storyData = new StoryData();

			EnhancementItemData = null;
		}

#region カードデータ
		public static Dictionary<long, CardData> CardData
		{
			get
			{
				// During the tutorial the cached server data is bypassed entirely, for reads and
				// for AddCardData writes alike.
				if(TutorialRootController.Tutee) return TutorialData.CardData;
				// Null until UpdateCardData stores a dictionary; the as-cast also yields null if
				// the stored object has another type.
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<CardData>() as Dictionary<long, CardData>;
			}
			private set
			{
				Singleton<DataStore>.Instance.dataStorageContainer.Put<CardData>(value);
			}
		}

		/// <summary>
		/// Returns null for a null id or an id not in the cache; the card dictionary itself must be
		/// stored, or TryGetValue is called on null and throws.
		/// </summary>
		public static CardData GetCardData(long? id)
        {
			CardData data = null;
			if (!id.HasValue)
				return data;

			CardData.TryGetValue(id.Value, out data);
			return data;
        }
#endregion

#region エンハンスアイテムデbータ
		public static Dictionary<long, EnhancementItemData> EnhancementItemData
		{
			get
			{
				if(TutorialRootController.Tutee) return TutorialData.EnhancementItem;
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<EnhancementItemData>() as Dictionary<long, EnhancementItemData>;
			}
			private set
			{
				Singleton<DataStore>.Instance.dataStorageContainer.Put<EnhancementItemData>(value);
			}
		}

		public static int SumEnhancementItem
		{
			get
			{
				if (EnhancementItemData == null)
					return 0;
				
				// Total quantity over all enhancement item stacks, not the number of distinct
				// items.
				return EnhancementItemData.Sum(arg => arg.Value.quantity);
			}
		}

		public static int DisplaySumEnhancementItem
        {
			get
            {
				// Caps the total for display, e.g. a sum of 1200 shows as 999.
				return Mathf.Min(DisplayMaxCount.EnhancementItem, SumEnhancementItem);
            }
        }

		public static bool IsFullEnhancementItem
        {
			get
            {
				// An equal count already counts as full, e.g. 100 items in a box of 100.
				return SumEnhancementItem >= UserManager.IData.BoxCapacity.Value;
            }
        }

		public static void UpdateEnhancementItems(EnhancementItemsEntity e)
		{
			// Keys by each item's ID(); duplicate ids make ToDictionary throw before the setter
			// runs, so the previous dictionary stays in place.
			EnhancementItemData = e.enhancement_items.ToDictionary(i => i.ID(), i => i);
		}
#endregion

#region 進化素材アイテムデータ
		/// <summary>
		/// 進化素材アイテム
		/// </summary>
		/// <value>The evolution item data.</value>
		public static Dictionary<long, EvolutionItemData> EvolutionItemData
		{
			get
			{
				if(TutorialRootController.Tutee) return TutorialData.EvolutionItem;
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<EvolutionItemData>() as Dictionary<long, EvolutionItemData>;
			}
			private set
			{
				Singleton<DataStore>.Instance.dataStorageContainer.Put<EvolutionItemData>(value);
			}
		}

		public static void UpdateEvolutionItems(EvolutionItemsEntity e)
		{
			// Keys arrive as strings and are parsed to long; a non-numeric key throws
			// FormatException and the previous dictionary is kept.
			EvolutionItemData = e.evolution_items.ToDictionary(i => long.Parse(i.Key), i => i.Value);
		}
#endregion

#region スタミナアイテム
		public static Dictionary<long, StaminaItemData> StaminaItemData
		{
			get
			{
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<StaminaItemData>() as Dictionary<long, StaminaItemData>;
			}
			private set
			{
				Singleton<DataStore>.Instance.dataStorageContainer.Put<StaminaItemData>(value);
			}
		}

		public static void UpdateStaminaItemData(StaminaItemsEntity e)
		{
			// Same string-to-long key parsing and failure behavior as the evolution items.
			StaminaItemData = e.stamina_items.ToDictionary(i => long.Parse(i.Key), i => i.Value);
		}
#endregion

#region ルームアイテム
		public static Dictionary<long, RoomItemData> RoomItemData
		{
			get
			{
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<RoomItemData>() as Dictionary<long, RoomItemData>;
			}
			private set
			{
				Singleton<DataStore>.Instance.dataStorageContainer.Put<RoomItemData>(value);
			}
		}
#endregion

#region アクセサリーデータ
		public static Dictionary<long, AccessoryData> AccessoryData
		{
			get
			{
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<AccessoryData>() as Dictionary<long, AccessoryData>;
			}
			private set
			{
				Singleton<DataStore>.Instance.dataStorageContainer.Put<AccessoryData>(value);
			}
		}

		/// <summary>
		/// Same null-id and not-found handling as GetCardData.
		/// </summary>
		public static AccessoryData GetAccessoryData(long? id)
        {
			AccessoryData data = null;
			if (!id.HasValue)
				return data;

			AccessoryData.TryGetValue(id.Value, out data);
			return data;
        }

#endregion

#region デッキデータ
		/// <summary>
		/// Unlike the other collections, the setter is public, so code outside this class stores
		/// the deck dictionary directly.
		/// </summary>
		public static Dictionary<long, DeckData> DeckData
		{
			get
			{
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<DeckData>() as Dictionary<long, DeckData>;
			}
			set
			{
                Singleton<DataStore>.Instance.dataStorageContainer.Put<DeckData>(value);
			}
		}
#endregion

		/// <summary>
		/// Keyed by an ordered pair of character ids; UpdateFamiliarData stores every pair in both
		/// orders so lookups need not sort the ids.
		/// </summary>
		static Dictionary<Tuple<long, long>, FamiliarData> Familiarity
		{
			get
			{
				return Singleton<DataStore>.Instance.dataStorageContainer.Get<FamiliarData>() as Dictionary<Tuple<long, long>, FamiliarData>;
			}
			set
			{
				Singleton<DataStore>.Instance.dataStorageContainer.Put<FamiliarData>(value);
			}
		}

		/// <summary>
		/// Splits each character_group on '-', e.g. "12-34" adds keys (12,34) and (34,12) sharing
		/// one FamiliarData. A group with fewer than two parts, a non-numeric part, a pair seen
		/// twice in either order, or two equal ids (both keys identical) makes Add throw, and the
		/// previous map is kept.
		/// </summary>
		public static void UpdateFamiliarData(CharacterFamiliarityEntity enitity)
		{
			var dict = new Dictionary<Tuple<long, long>, FamiliarData>();
			foreach (var v in enitity.character_familiarities.Values)
			{
				var tmp = v.character_group.Split('-');
				var first = long.Parse(tmp[0]);
				var second = long.Parse(tmp[1]);

				var data = new FamiliarData { familiarity = v.familiarity, rank = v.rank };
				dict.Add(Tuple.Create(first, second), data);
				dict.Add(Tuple.Create(second, first), data);
			}

			Familiarity = dict;
		}

		/// <summary>
		/// Returns null when no map is stored or the pair is unknown; argument order does not
		/// matter because both orders are stored.
		/// </summary>
		public static FamiliarData GetFamiliarData(long firstId, long secondId)
		{
			if (Familiarity == null)
				return null;

			var item = Tuple.Create(firstId, secondId);
			if (Familiarity.ContainsKey(item))
				return Familiarity[item];

			return null;
		}

		/// <summary>
		/// ユーザーカードの更新
		/// </summary>
		/// <param name="entity">Cards.</param>
		public static void UpdateCardData(CardsEntity entity)
		{
            // Replaces the whole card cache, so cards absent from the entity are dropped rather
            // than kept.
            CardData = entity.cards.ToDictionary(i => long.Parse(i.Key), i => i.Value);
        }

		/// <summary>
		/// ユーザーアクセサリーの更新
		/// </summary>
		/// <param name="entity">Accessories.</param>
		public static void UpdateAccessoryData(AccessoryListEntity entity)
		{
            AccessoryData = entity.accessories.ToDictionary(i => long.Parse(i.Key), i => i.Value);
        }

#region その他
		/// <summary>
		/// Static rather than on the singleton instance, so Purge does not reset it;
		/// ClearBattleData does.
		/// </summary>
		private static BattleData battleData = new BattleData();

        private static StoryResultData storyResultData = null;

        /// <summary>
        /// Results pile up newest on top until UpdateWithBattleResult drains them.
        /// </summary>
        private static Stack<QuestTransactionBattleInfo> resultStack = new Stack<QuestTransactionBattleInfo>();

		public static int WeekdayStaminaRecoveryPoint
		{
			get { return Singleton<DataStore>.Instance.weekdayStaminaRecoveryPoint; }
			set { Singleton<DataStore>.Instance.weekdayStaminaRecoveryPoint = value; }
		}

		public static StoryData StoryData { get { return Singleton<DataStore>.Instance.storyData; } }

		public static void FlushStoryData()
		{
			Singleton<DataStore>.Instance.storyData = new StoryData();
		}

		/// <summary>
		/// Inserts or overwrites one card under its ID() in whatever card dictionary the getter
		/// returns; throws if none is stored yet.
		/// </summary>
		public static void AddCardData(CardData data)
		{
			DataStore.AddData<CardData, MasterCardData, long>(data, CardData);
		}

		/// <summary>
		/// Takes the key from data.ID() and casts data to U through object, which throws
		/// InvalidCastException if data is not actually a U.
		/// </summary>
		public static void AddData<U, M, I>(IMasterDataLinkable<U, M, I> data, Dictionary<I, U> dict)
		{
			AddData<U, I>((U)(object)data, dict, data.ID());
		}

		public static void AddData<T, I>(T data, Dictionary<I, T> dict, I key)
		{
			// Indexer assignment, so an existing key is overwritten instead of rejected.
			dict[key] = data;
		}
#endregion
#region フロー共有データ
		public static BattleData TheBattleData{ get { return battleData; } }

		public static void ClearBattleData()
		{
			battleData = new BattleData();
		}

        public static StoryResultData StoryResultData
        {
            get { return storyResultData; }
            set { storyResultData = value; }
        }

        /// <summary>
        /// Copies client event flags from the current battle data onto the stored story result.
        /// storyResultData with its episode and chapter, and the battle chapter and stage, must be
        /// non-null; a null result stage is skipped, and only then is the battle quest not read.
        /// </summary>
        public static void UpdateResetClientFlag()
        {
            storyResultData.episode.clientEventFlag = battleData.chapter.clientEventFlag;
            if (storyResultData.stage != null)
            {
                storyResultData.stage.clientEventFlag = battleData.quest.clientEventFlag;
            }
            storyResultData.chapter.clientEventFlag = battleData.stage.clientEventFlag;
        }

        public static void ResetResultStack()
        {
            resultStack.Clear();
        }
        public static void AddStack(QuestTransactionBattleInfo res)
        {
            resultStack.Push(res);
        }

        /// <summary>
        /// Applies results oldest-first, so when several results touch the same card or user values,
        /// the newest result is written last and wins.
        /// </summary>
        public static void UpdateWithBattleResult()
        {
            if(resultStack.Count <= 0)
                return;

            // Stack<T> enumerates from the top, so reversing restores push order: pushes A, B, C
            // are applied A, then B, then C.
            var ordered = resultStack.Reverse().ToList();
            // Cleared before applying, so each result is applied at most once even if a later step
            // throws.
            resultStack.Clear();
            foreach (var everything in ordered)
            {
                if(everything.deck != null && everything.deck.cards != null && everything.deck.cards.Length > 0 )
                {
                    foreach (var data in everything.deck.cards)
                    {
                        // Cards not in the cache are skipped; a found card takes the server exp
                        // and level, then UpdateParams is called on it.
                        var base_card = GetCardData(data.user_card_id);
                        if(base_card != null)
                        {
                            base_card.exp = data.exp;
                            base_card.level = data.level;

                            base_card.UpdateParams();
                        }
					
                        // The support card of the same slot goes through the same lookup and
                        // update.
                        if(data.support != null)
                        {
                            base_card = GetCardData(data.support.user_card_id);
                            if(base_card != null)
                            {
                                base_card.exp = data.support.exp;
                                base_card.level = data.support.level;

                                base_card.UpdateParams();
                            }
                        }
                    }
                }

                if(everything.familiarities != null && everything.familiarities.Length > 0)
                {
                    // 親密度
                }

                if(everything.user != null)
                {
                    var ud = UserManager.IData;
                    // Overwrites rather than adds: money, exp and friend points take the absolute
                    // values carried in the result.
                    ud.GameCoinPoint.Value = everything.user.money;
                    ud.CurrentExp.Value = everything.user.exp;
                    ud.FriendPoint.Value = everything.user.friend_point;
                }
			
            }
        }

#endregion

		/// <summary>
		/// -1 until a value is assigned through WeekdayStaminaRecoveryPoint.
		/// </summary>
		int weekdayStaminaRecoveryPoint = -1;

		StoryData storyData = new StoryData();

		/// <summary>
		/// Holds one entry per record type; a type never stored reads back as null.
		/// </summary>
		StorageContainer dataStorageContainer = new StorageContainer();

		/// <summary>
		/// T only selects the key, so Put accepts any object and Get returns it uncast for the
		/// caller to convert.
		/// </summary>
		class StorageContainer
		{
			Dictionary<Type, Storage> storage = new Dictionary<Type, Storage>();

			public StorageContainer()
			{
			}

			public object Get<T>() where T : class, new()
			{
				var type = typeof(T);
				if (storage.ContainsKey(type))
					return storage[type].Data;
				return null;
			}

			public void Put<T>(object data, bool isStub = false) where T : class, new()
			{
				var type = typeof(T);
				// Replaces any earlier entry for the type, including its stub flag.
				storage[type] = new Storage(data, isStub);
			}

			public void ClearAllButStub()
			{
				foreach (var pair in storage.ToList())
				{
					if (pair.Value.IsStub)
						continue;
					
					storage.Remove(pair.Key);
				}
			}
		}

		/// <summary>
		/// Wraps one stored object with its creation time and stub flag.
		/// </summary>
		class Storage
		{
			const double expiryTime = double.MaxValue;

			DateTime timeCreated = DateTime.Now;

			public Storage(object data, bool isStub = false)
			{
				Data = data;
				IsStub = isStub;
			}

			public object Data { get; set; }

			public bool IsStub { get; set; }

			public bool IsExpired
			{
				get
				{
					var timeNow = DateTime.Now.TimeOfDay.TotalSeconds;
					var timeCreated = this.timeCreated.TimeOfDay.TotalSeconds;

					return timeNow - timeCreated > expiryTime;
				}
			}
		}
	}
}
