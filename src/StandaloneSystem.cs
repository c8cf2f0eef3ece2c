/*
 * Serves game API responses locally, without a server, by building entity objects from DataStore,
 * from JSON text assets under Resources, or from fixed values, and handing them to a success
 * callback. Invole picks a handler by reflection from the callback's type, so each public static
 * handler's last parameter is the Action that receives its response. Several handlers load a JSON
 * asset on their first call, keep it in a static field and reuse it on later calls. Presents can
 * also be appended at runtime through AddPresentData. The two gacha transaction handlers share
 * lot_count, so the create call has to come before the update call.
 */
using Ankoku.ST.Model;
using Y3;
using Y3.ClubActivity;
using Y3.Data;
using Y3.Friend;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

using LitJson;
using DG.Tweening;
using biscuit.Utils;

using Y3.Card;
using Y3.Deck;
using Y3.Scenario;


using Y3.Gacha;
using Y3.Shop;
using Y3.Gacha;
using Y3.Shop;
using Y3.Entities;
using Y3.Friend;
using Y3.Entities;

using Y3.Data;
using Y3.Entities;
using Y3.Friend;
using Y3.Tutorial;
using Y3.Entities;
using Y3.Card;
using DRAVILOR.ClubActivity;
using DRAVILOR.Gacha;

public class StandaloneSystem
{
	/// <summary>
	/// Cached gacha top data, parsed from Resources on the first GachaEntity call and passed as the
	/// same instance on every later call.
	/// </summary>
	private static DRAVILOR.Gacha.GachaEntity gachaEntity;
	/// <summary>
	/// Lot count from the last GachaTransactionCreateEntity request. GachaTransactionUpdateEntity
	/// reads it through GetPlayCount to decide how many draws to simulate. It is zero before any
	/// create call, which means no draws.
	/// </summary>
	private static int lot_count;
	/// <summary>
	/// Lazily loaded response caches, each filled from a JSON text asset the first time its handler
	/// runs and then kept for later calls.
	/// </summary>
	private static ShopEntity shopData;
	private static GuestEntity guestData;
	private static Y3.Present.PresentsEntity presentData;
	private static DRAVILOR.Friend.FriendEntity friendData;
	private static DRAVILOR.ClubActivity.ReceivableRequestEntity activityRequestData;
	private static DRAVILOR.ClubActivity.SlotEntity activitySlotData;

	static StandaloneSystem()
	{
		// A static constructor runs once, before any static member of this class is used, so
		// master data is initialized before any handler executes.
		MasterDataStore.Init(false);
	}

	/// <summary>
	/// Finds the handler whose last parameter is Action&lt;T&gt;. For example, T = GachaEntity runs the
	/// method taking Action&lt;GachaEntity&gt; with (request, callback), or with (callback) alone if it
	/// takes no request. Each response type must have one handler, and a missing handler leaves
	/// method null.
	/// </summary>
	public static void Invole<T>(object request, Action<T> callback)
	{
		Type type = typeof(StandaloneSystem);
		// Matches on the exact parameter type, so a handler taking Action of a base type won't
		// match a callback of a derived type. Methods with no parameters are skipped.
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.GetParameters().Length > 0 && m.GetParameters().Last().ParameterType == typeof(Action<T>));
		// A one-parameter handler, such as FriendEntity, RequestEntity or SlotEntity, gets only
		// the callback and the request is dropped. The rest get (request, callback), so request
		// must fit the handler's first parameter or Invoke throws.
		method.Invoke(null, method.GetParameters().Length == 1 ? new object[] { callback } : new object[] { request, callback });
	}

	#region Accessory

	public static void AccessoryListEntity(string req, Action<AccessoryListEntity> onSuccess)
	{
		AccessoryListEntity accessory = new AccessoryListEntity();
		// Round-trips through JSON. The entries are re-keyed by their keys' string form and
		// serialized, then parsed back, so the response holds AccessoryData objects newly built by
		// LitJson.
		string json = JsonMapper.ToJson(DataStore.AccessoryData.ToDictionary(i => i.Key.ToString(), i => i.Value));
		accessory.accessories = JsonMapper.ToObject<Dictionary<string, AccessoryData>>(json);
		Success(onSuccess, accessory);
	}

	#endregion

	#region AugmentResult

	public static void AccessoryEnhancementResultEntity(AccessoryEnhancementResultEntity.Request req, Action<AccessoryEnhancementResultEntity> onSuccess)
	{
		Debug.Log(req);
		AccessoryEnhancementResultEntity accessory = new AccessoryEnhancementResultEntity();
		accessory.accessory = DataStore.AccessoryData[req.id].Clone();
		// Simulated enhancement: the level goes up by one, quantity is reset to zero, and money
		// becomes ten per level. For example, level 4 becomes 5 with money 50.
		accessory.accessory.level++;
		accessory.accessory.quantity = 0;
		accessory.accessory.money = accessory.accessory.level * 10;
		Success(onSuccess, accessory);
	}

	#endregion

	#region EnhancementItemDisposal

	public static void EnhancementItemDisposalEntity(EnhancementItemDisposalEntity.Request req, Action<EnhancementItemDisposalEntity> onSuccess)
	{
		EnhancementItemDisposalEntity accessory = new EnhancementItemDisposalEntity();
		accessory.enhancement_item = DataStore.EnhancementItemData[req.id].Clone();
		// Subtracts the disposed amount from the held quantity, so 12 held minus 5 disposed leaves
		// 7. No lower bound is applied to the result.
		accessory.enhancement_item.quantity -= req.enhancement_item.quantity;
		Success(onSuccess, accessory);
	}

	#endregion

	#region CardEnhance

	public static void EnhancementResultEntitiy(EnhancementResultEntitiy.Request req, Action<EnhancementResultEntitiy> onSuccess)
	{
		EnhancementResultEntitiy card = new EnhancementResultEntitiy();
		Debug.LogError("id is must long");
		Success(onSuccess, card);
	}

	#endregion

	#region CardEvolution

	public static void EvolutionCardResultEntitiy(EvolutionCardResultEntitiy.Request req, Action<EvolutionCardResultEntitiy> onSuccess)
	{
		EvolutionCardResultEntitiy card = new EvolutionCardResultEntitiy();
		CardData data = DataStore.CardData[req.id].Clone();
		// Evolution moves the clone to master 201 and adds that master's minimum stats on top of
		// the current values. For example, attack 120 with min_attack 30 becomes 150.
		data.master_id = 201;
		var md = data.MasterData();
		data.hit_point += md.min_hit_point;
		data.attack += md.min_attack;
		data.critical += md.min_critical;
		data.agility += md.min_agility;
		data.evasion += md.min_evasion;
		data.level += md.min_level;
		data.evolution_level = req.card.evolution_level++;
		card.card = new CardData();
		card.card = data;
		Success(onSuccess, card);
	}

	#endregion

	#region Gacha

	public static void GachaEntity(GachaEntity.Request req, Action<GachaEntity> onSuccess)
	{
		if (gachaEntity == null)
		{
			var at = Resources.Load<TextAsset>("Json/Gacha/top");
			gachaEntity = JsonMapper.ToObject<GachaEntity>(at.text);
		}

		// Every caller receives the same cached object, so any change a caller makes to it is seen
		// by later calls.
		onSuccess(gachaEntity);
	}

	#endregion

	#region GachaTransactionCreateEntity

	public static void GachaTransactionCreateEntity(GachaTransactionCreateEntity.Request req, Action<GachaTransactionCreateEntity> onSuccess)
	{
		// Saves the requested lot count for the following update call. The returned transaction
		// always carries id 1 and gacha_id 1, whatever was requested.
		lot_count = req.transaction.lot_count;
		GachaTransactionCreateEntity request = new GachaTransactionCreateEntity()
		{
			transaction = new GachaTransactionCreateEntity.Result()
			{
				id = 1,
				gacha_id = 1
			}
		};

		onSuccess(request);
	}

	#endregion

	#region GachaTransactionUpdateEntity

	public static void GachaTransactionUpdateEntity(GachaTransactionUpdateEntity.Request req, Action<GachaTransactionUpdateEntity> onSuccess)
	{
		Dictionary<int, CompositionCardData> print_upds = new Dictionary<int, CompositionCardData>();
		CardData before = new CardData();
		List<int> ids = new List<int>();


		// 実行回数分の枠を確保


		int cnt = GetPlayCount(req.gacha_id);

		// IDリストを作ってく

		for (int i = 0; i < cnt; i++)
		{
			// Draws a card id from 0 to 9, because the int overload of Random.Range excludes its
			// upper bound. A repeated id hits its print_upds entry and is composed again.
			int n = UnityEngine.Random.Range(0, 10);
			CompositionCardData md;
			// On the first draw of an id, an owned card found in DataStore becomes the base and is
			// composed once. Otherwise a placeholder card is built with master_id n % 5, and
			// level, hit points and exp all equal to the draw index. For example, n = 7 on draw 3
			// gives master 2 and level 3.
			if (!print_upds.TryGetValue(n, out md))
			{
				CardData card;
				if (DataStore.CardData.TryGetValue(n, out card))
				{
					md.before = card;
					md = AutoComposition(md);
				}
				else
				{
					card = before.Clone();
					card.id = n;
					card.master_id = n % 5;
					card.level = i;
					card.hit_point = i;
					card.exp = i;
					md.before = md.after = card;
				}

				print_upds.Add(n, md);
			}
			else
			{
				// On a repeat draw, composition builds on the previous after, so potential rises
				// by one for each repeat.
				md = AutoComposition(md);
				print_upds[n] = md;
			}

			ids.Add(n);
		}

		GachaTransactionUpdateEntity update = new GachaTransactionUpdateEntity();
		onSuccess(update);
	}

	/// <summary>
	/// Ignores product_id and returns the lot count saved by the last GachaTransactionCreateEntity
	/// call.
	/// </summary>
	private static int GetPlayCount(long product_id)
	{
		return lot_count;
	}

	/// <summary>
	/// Clones after if an earlier composition produced one, else before, then raises potential by
	/// one. Chained calls therefore add up: a before with potential 2, composed twice, ends at 4.
	/// </summary>
	private static CompositionCardData AutoComposition(CompositionCardData md)
	{
		CardData after;
		if (md.after == null)
		{
			after = md.before.Clone();
		}
		else
		{
			after = md.after.Clone();
		}

		after.potential++;
		md.after = after;
		return md;
	}

	#endregion

	#region Shop

	/// <summary>
	/// Besides passing the cached ShopEntity to the callback, this handler also returns it. Invole
	/// discards that return value.
	/// </summary>
	public static ShopEntity ShopEntity(string req, Action<ShopEntity> onSuccess)
	{
		if (shopData == null)
		{
			var at = Resources.Load<TextAsset>("Json/Shop/shop");
			shopData = JsonMapper.ToObject<ShopEntity>(at.text);
		}

		onSuccess(shopData);
		return shopData;
	}

	#endregion

	#region Point

	public static void IABItemStatsEntity(string r, Action<IABItemStatsEntity> onSuccess)
	{
		IABItemStatsEntity session = new IABItemStatsEntity();
		// Splits the billing point evenly between free and paid. If Value is an integer type, an
		// odd total loses one point, so 101 gives 50 and 50.
		session.free_point = UserManager.IData.BillingPoint.Value / 2;
		session.paid_point = UserManager.IData.BillingPoint.Value / 2;
		Success(onSuccess, session);
	}

	#endregion

	#region Ankoku Situs

	/// <summary>
	/// Both of these reply with empty entities. ChapterEntity answers with an EpisodeEntity and
	/// StageEntity with a ChapterEntity, so Invole finds them by those response types, not by
	/// method name.
	/// </summary>
	public static void ChapterEntity(string req, Action<EpisodeEntity> onSuccess)
	{
		var session = new EpisodeEntity();
		onSuccess(session);
	}

	public static void StageEntity(string req, Action<ChapterEntity> onSuccess)
	{
		var session = new ChapterEntity();
		onSuccess(session);
	}

	#endregion

	#region Present

	public static void GuestEntity(string req, Action<GuestEntity> onSuccess)
	{
		if (guestData == null)
		{
			var at = Resources.Load<TextAsset>("Json/Story/guest");
			guestData = JsonMapper.ToObject<GuestEntity>(at.text);
		}

		// copyData is the cached instance itself, not a copy, so every caller shares one
		// GuestEntity.
		var copyData = guestData;
		Success(onSuccess, copyData);
	}

	public static void PresentsEntity(Y3.Present.PresentsEntity.Request req, Action<Y3.Present.PresentsEntity> onSuccess)
	{
		if (presentData == null)
		{
			var at = Resources.Load<TextAsset>("Json/Present/presents");
			presentData = JsonMapper.ToObject<Y3.Present.PresentsEntity>(at.text);
		}

		// The wrapper is new, but gifts is the cached list. Gifts added through AddPresentData
		// therefore appear in later responses.
		Y3.Present.PresentsEntity session = new Y3.Present.PresentsEntity();
		session.gifts = presentData.gifts;
		Success(onSuccess, session);
	}

	/// <summary>
	/// Loads the present cache if needed, then appends data with an id one above the highest
	/// existing id. For example, gifts 3, 8 and 5 give the new gift id 9, and an empty list gives
	/// 1.
	/// </summary>
	public static void AddPresentData(Y3.Present.PresentData data)
	{
		// load if need
		if (presentData == null)
		{
			var at = Resources.Load<TextAsset>("Json/Present/presents");
			presentData = JsonMapper.ToObject<Y3.Present.PresentsEntity>(at.text);
		}

		// get last id
		long lastId = 0;

		presentData.gifts.ToList().ForEach(obj =>
				{
					if (obj.id > lastId)
					{
						lastId = obj.id;
					}
				}
			);

		data.id = lastId + 1;
		presentData.gifts.Add(data);
	}

	public static void UpdatePresentEntity(Y3.Present.UpdatePresentEntity.Request req, Action<Y3.Present.UpdatePresentEntity> onSuccess)
	{
		Y3.Present.UpdatePresentEntity update = new Y3.Present.UpdatePresentEntity();
		// presentData must already be loaded by PresentsEntity or AddPresentData.
		var present = presentData.gifts.Find(o => o.id == req.gift_id).Clone();
		present.received_at = present.receivable_at - 10000;
		update.gift = present;
		Success(onSuccess, update);
	}

	#endregion

	#region Friend

	/// <summary>
	/// This handler takes only a callback, so Invole calls it without the request. The callback
	/// receives the shared cached instance.
	/// </summary>
	public static void FriendEntity(Action<DRAVILOR.Friend.FriendEntity> onSuccess)
	{
		if (friendData == null)
		{
			var at = Resources.Load<TextAsset>("Json/Friend/friend");
			friendData = JsonMapper.ToObject<DRAVILOR.Friend.FriendEntity>(at.text);
		}

		var copyData = friendData;
		Success(onSuccess, copyData);
	}

	/// <summary>
	/// The send, update and delete friend handlers ignore the request and reply with empty
	/// entities.
	/// </summary>
	public static void SendFellowRequestEntity(DRAVILOR.Friend.SendFellowRequestEntity.Request req, Action<DRAVILOR.Friend.SendFellowRequestEntity> onSuccess)
	{
		DRAVILOR.Friend.SendFellowRequestEntity session = new DRAVILOR.Friend.SendFellowRequestEntity();
		Success(onSuccess, session);
	}

	public static void UpdateFellowRequestEntity(DRAVILOR.Friend.UpdateFellowRequestEntity.Request req, Action<DRAVILOR.Friend.UpdateFellowRequestEntity> onSuccess)
	{
		DRAVILOR.Friend.UpdateFellowRequestEntity session = new DRAVILOR.Friend.UpdateFellowRequestEntity();
		Success(onSuccess, session);
	}

	public static void DeleteFriendEntity(DRAVILOR.Friend.DeleteFriendEntity.Request req, Action<DRAVILOR.Friend.DeleteFriendEntity> onSuccess)
	{
		DRAVILOR.Friend.DeleteFriendEntity session = new DRAVILOR.Friend.DeleteFriendEntity();
		Success(onSuccess, session);
	}

	#endregion

	#region ClubActivity

	public static void RequestEntity(Action<ReceivableRequestEntity> onSuccess)
	{
		// Loads the cache once, then replies with a fresh entity whose list is the cached one.
		// SlotEntity works the same way.
		if (activityRequestData == null)
		{
			var at = Resources.Load<TextAsset>("Json/ClubActivity/request");
			activityRequestData = JsonMapper.ToObject<ReceivableRequestEntity>(at.text);
		}

		var copyData = new ReceivableRequestEntity();
		copyData.activity_requests = activityRequestData.activity_requests;
		Success(onSuccess, copyData);
	}

	public static void SlotEntity(Action<SlotEntity> onSuccess)
	{
		if (activitySlotData == null)
		{
			var at = Resources.Load<TextAsset>("Json/ClubActivity/slot");
			activitySlotData = JsonMapper.ToObject<SlotEntity>(at.text);
		}

		var copyData = new SlotEntity();
		copyData.activity_slots = activitySlotData.activity_slots;
		Success(onSuccess, copyData);
	}

	public static void RequestLockEntity(ReceivableRequestLockEntity.Request req, Action<ReceivableRequestLockEntity> onSuccess)
	{
		ReceivableRequestLockEntity session = new ReceivableRequestLockEntity();
		// Every lock request is reported as locked.
		session.locked = true;
		Success(onSuccess, session);
	}

	public static void ChallengeEntity(ChallengeEntity.Request req, Action<ChallengeEntity> onSuccess)
	{
		ChallengeEntity session = new ChallengeEntity();
		session.challenge = new ResponceData();
		// Gives a random termination time from 4000 to 199999, because the int overload of
		// Random.Range excludes its upper bound.
		session.challenge.termination_time = UnityEngine.Random.Range(4000, 200000);
		Success(onSuccess, session);
	}

	public static void ChallengeResultEntity(ChallengeResultEntity.Request req, Action<ChallengeResultEntity> onSuccess)
	{
		ChallengeResultEntity session = new ChallengeResultEntity();
		session.result = new ResultData();
		// Echoes the challenge id from the request back in the result.
		session.result.challenge_id = req.activity_challenge_id;
		Success(onSuccess, session);
	}

	#endregion

	public static void DeckUpdateEntity(DRAVILOR.Deck.DeckUpdateEntity.Request req, Action<DRAVILOR.Deck.DeckUpdateEntity> onSuccess)
	{
	}

	/// <summary>
	/// Forwards data to the callback. Many handlers go through here, while the gacha, shop, chapter
	/// and stage handlers call onSuccess directly.
	/// </summary>
	private static void Success<T>(System.Action<T> onSuccess, T data)
	{
		onSuccess(data);
	}
}
