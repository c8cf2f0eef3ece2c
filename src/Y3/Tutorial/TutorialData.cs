/*
 * Serves fixed stub data for the tutorial. A lazily created singleton loads battle, header, gacha,
 * card-result and dialog JSON from Resources under Json/Tutorial/, and it builds three hand-made
 * card sets. Static properties expose this data. Several of them pick a card set, or a coin or
 * friend-point amount, by comparing the controller's current tutorial state with TutorialState
 * ordinals; for coins they also check the start state. Because of this, the declared order of the
 * enum matters. Coin costs are computed from master data on first read and cached in static
 * fields, where -1 means not yet computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using LitJson;
using Y3;
using Y3.Card;
using Y3.Data;
using Y3.Utils;
using Y3.Gacha;
using Y3.Entities;
using DRAVILOR.Gacha;

namespace Y3.Tutorial
{
	public class TutorialData : biscuit.Utils.Singleton<TutorialData>
	{
		private QuestTransactionUpdateEntity battle;
		private HeaderEntity header;
		private Dictionary<long,EvolutionItemData> evolutionItem = new Dictionary<long, EvolutionItemData>();
		private Dictionary<long,EnhancementItemData> enhancementItem = new Dictionary<long, EnhancementItemData>();

		/// <summary>
		/// Card sets keyed by card id, one per tutorial phase: enhancement, evolution and deck.
		/// InitializeCard replaces them each time it runs, and cardEvolutionAfter is never assigned
		/// there.
		/// </summary>
		private Dictionary<long, CardData>  cardEnhancement;
		private Dictionary<long, CardData>  cardEvolution;
		private Dictionary<long, CardData>  cardEvolutionAfter;
		private Dictionary<long, CardData>  cardDeck;

		private GachaEntity gacha;
		private GachaTransactionUpdateEntity gachaResult;

		private Y3.Card.EnhancementResultEntitiy enhancementResult;
		private Y3.Card.EvolutionCardResultEntitiy evolutionResult;

		/// <summary>
		/// A negative value marks the cost as not yet computed, so the matching property computes
		/// it on its next read.
		/// </summary>
		private static int enhancementGameCoinPoint = -1;
		private static int evolutionGameCoinPoint = -1;

		private Dictionary<int,DialogData> dialogUpdate;

		private bool inited = false;

		public TutorialData()
		{
			if (inited)
			{
				return;
			}
			inited = true;
			InitializeCard();

			battle = JsonMapper.ToObject<QuestTransactionUpdateEntity>(LoadJson(StubPath.Battle));
			header = JsonMapper.ToObject<HeaderEntity>(LoadJson(StubPath.Header));

			enhancementResult = JsonMapper.ToObject<EnhancementResultEntitiy>(LoadJson(StubPath.CardEnhancementUpdate));
			// The stub results' cards are overwritten to match tutorial card 1 at level 15: master
			// 100010 after enhancement and master 100011 after evolution, as in the evolution and
			// deck sets.
			enhancementResult.card_enhancement.card = new CardData(1, 100010, 15);
			evolutionResult = JsonMapper.ToObject<EvolutionCardResultEntitiy>(LoadJson(StubPath.CardEvolutionUpdate));
			evolutionResult.card = new CardData(1, 100011, 15);

			gacha = JsonMapper.ToObject<GachaEntity>(LoadJson(StubPath.Gacha));
			gachaResult = JsonMapper.ToObject<GachaTransactionUpdateEntity>(LoadJson(StubPath.GachaTransactionUpdate));

			// Dialog keys arrive as JSON strings and are parsed to int. A non-numeric key makes
			// int.Parse throw, and the constructor fails.
			dialogUpdate = JsonMapper.ToObject<TutorialDialogEntity>(LoadJson (StubPath.DialogUpdate)).dialogs.ToDictionary(
				arg => (int.Parse(arg.Key)), 
				arg => (arg.Value)
			);
		}

		public static QuestTransactionUpdateEntity Battle
		{
			get { return Instance.battle; }
		}

		public static HeaderEntity Header
		{
			get { return Instance.header; }
		}

		public static int EnhancementGameCoinPoint
		{
			get { 
				// Computed from master data for enhancement item 1, then cached. If the helper
				// returns a negative result, it is recomputed on every read.
				if (enhancementGameCoinPoint < 0) {
					enhancementGameCoinPoint =  Y3.Utils.LogicUtil.CalcRequiredEnhacementMoney (10,1,Y3.Data.MasterDataStore.GetEnhancementItemData (1).cost_coefficient);
				}
				return enhancementGameCoinPoint; 
			}
		}

		public static int EvolutionGameCoinPoint
		{
			get { 
				if (evolutionGameCoinPoint < 0) {
					// Uses the cost of the evolution recipe of master card 100010, the card that
					// the evolution phase starts from.
					evolutionGameCoinPoint =  Y3.Data.MasterDataStore.GetEvolutionRecipe(Y3.Data.MasterDataStore.GetCardData(100010).evolution_recipe_id).cost;
				}
				return evolutionGameCoinPoint; 
			}
		}

		/// <summary>
		/// States up to EnhancementResult get the enhancement set, states up to EvolutionResult the
		/// evolution set, and states up to SupportSetting the deck. Any later state gets null, so
		/// callers must handle a missing set.
		/// </summary>
		public static Dictionary<long,CardData> CardData
		{
			get { 
				var state = (int)TutorialRootController.CurrentState;
				if (state <= (int)TutorialState.EnhancementResult) {
					return Instance.cardEnhancement;
				} else if (state <= (int)TutorialState.EvolutionResult) {
					return Instance.cardEvolution;
				} else if (state <= (int)TutorialState.SupportSetting) {
					return Instance.cardDeck;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// A start state of EnhancementResult forces the first branch for every later state. For
		/// example, a tutorial resumed there keeps reporting the enhancement cost plus 4000. A
		/// start state of EvolutionResult likewise keeps 4000.
		/// </summary>
		public static int GameCoinPoint
		{
			get { 
				var startState = TutorialRootController.StartState;
				var state = (int)TutorialRootController.CurrentState;
				if (state <= (int)TutorialState.EnhancementResult || startState == TutorialState.EnhancementResult) {
					return EnhancementGameCoinPoint + 4000;
				} else if (state <= (int)TutorialState.Evolution || startState == TutorialState.EvolutionResult) {
					return 4000;
				} else {
					return 0;
				}
			}
		}

		public static int FriendPoint
		{
			get { 
				var state = (int)TutorialRootController.CurrentState;
				// 200 until the GachaResult state is reached, and 0 from then on.
				if (state < (int)TutorialState.GachaResult) {
					return 200;
				} else {
					return 0;
				}
			}
		}

		public static Dictionary<long, EvolutionItemData> EvolutionItem
		{
			get { 
				// Loaded on first read. An empty table counts as unloaded, so an empty JSON list
				// causes a reload on every read. Keys are string keys parsed to long.
				if (Instance.evolutionItem == null || Instance.evolutionItem.Count <= 0) {
					Instance.evolutionItem = JsonMapper.ToObject<EvolutionItemsEntity>(Instance.LoadJson("evolution_item")).evolution_items.ToDictionary(arg => { return long.Parse(arg.Key); }, arg => { return arg.Value; });
				}
				return Instance.evolutionItem;
			}
		}

		public static Dictionary<long, EnhancementItemData> EnhancementItem
		{
			get { 
				if (Instance.enhancementItem == null || Instance.enhancementItem.Count <= 0) {
					// Keyed by each item's own id field, and duplicate ids make ToDictionary
					// throw.
					Instance.enhancementItem = JsonMapper.ToObject<EnhancementItemsEntity>(Instance.LoadJson("enhancement_item")).enhancement_items.ToDictionary(arg => { return arg.id; }, arg => { return arg; });
				}
				return Instance.enhancementItem;
			}
		}
		public static GachaEntity Gacha
		{
			get { return Instance.gacha; }
		}

		public static GachaTransactionUpdateEntity GachaResult
		{
			get { return Instance.gachaResult; }
		}

		public static EnhancementResultEntitiy EnhancementResult
		{
			get { return Instance.enhancementResult; }
		}

		public static EvolutionCardResultEntitiy EvolutionResult
		{
			get { return Instance.evolutionResult; }
		}

		public static Dictionary<int,DialogData> DialogUpdate
		{
			get { return Instance.dialogUpdate; }
		}

		/// <summary>
		/// Rebuilds all three card sets from scratch. MoveTo calls this again for states past Home,
		/// so any changes made to the previous sets are discarded.
		/// </summary>
		public void InitializeCard ()
		{
			// Card 1 goes from master 100010 at level 1, to level 15, to master 100011 across the
			// three sets. Card 2 appears only in the deck set.
			List<CreateCardData> createCardData = new List<CreateCardData> {
				new CreateCardData(1, 100010, 1),
				new CreateCardData(4, 100040, 1),
				new CreateCardData(5, 100050, 1)
			};
			cardEnhancement = CreateCard (createCardData).ToDictionary (
				arg => (arg.id),
				arg => (arg)
			);

			createCardData = new List<CreateCardData> {
				new CreateCardData (1, 100010, 15), 
				new CreateCardData (4, 100040, 1),
				new CreateCardData (5, 100050, 1)
			};
			cardEvolution = CreateCard (createCardData).ToDictionary (
				arg => (arg.id), 
				arg => (arg)
			);

			createCardData = new List<CreateCardData> {
				new CreateCardData (1, 100011, 15),
				new CreateCardData (2, 100020, 1),
				new CreateCardData (4, 100040, 1),
				new CreateCardData (5, 100050, 1)
			};
			cardDeck = CreateCard (createCardData).ToDictionary (
				arg => (arg.id), 
				arg => (arg)
			);
		}

		private string LoadJson (string fileName)
		{
			// Resources paths omit the file extension. A missing asset makes Load return null, and
			// reading .text then throws.
			return Resources.Load<TextAsset> (StubPath.Holder + fileName).text;
		}

		private List<CardData> CreateCard (List<CreateCardData> data)
		{
			var list = new List<CardData> ();
			foreach (var d in data) {
				CardData card = new CardData (d.id, d.master_id, d.level);
				list.Add (card);
			}
			return list;
		}

		/// <summary>
		/// Argument bundle for CreateCard. Its fields go to the CardData constructor in the order
		/// id, master id, level.
		/// </summary>
		public class CreateCardData
		{
			public long id;
			public long master_id;
			public int level;
			public CreateCardData (long id, long master_id, int level)
			{
				this.id = id;
				this.master_id = master_id;
				this.level = level;
			}
		}
	}

	/// <summary>
	/// Resource names relative to Holder, which LoadJson prepends.
	/// </summary>
	public class StubPath
	{
		public const string Holder = "Json/Tutorial/";
		public const string Battle = "battle";
		public const string Header = "header";
		public const string EnhancementItem = "enhancement_item";
		public const string EvolutionItem = "evolution_item";
		public const string Gacha = "gacha";
		public const string GachaTransactionUpdate = "gacha_transaction_update";
		public const string CardEnhancementUpdate = "card_enhancement_update";
		public const string CardEvolutionUpdate = "card_evolution_update";
		public const string DialogUpdate = "dialog_update";
	}

	/// <summary>
	/// Shape of the dialog JSON. TutorialData reads only the dialogs map and converts its string
	/// keys to int.
	/// </summary>
	public class TutorialDialogEntity : Y3.Entities.BaseEntity<TutorialDialogEntity>
	{
		public Dictionary<string,DialogData> dialogs;
		public DialogData dialog_update;
	}

	public class DialogData
	{
		public List<PageData> pages;
	}

	/// <summary>
	/// One dialog page. TutorialImageDialog parses image_path as a number and hides the image when
	/// it is null.
	/// </summary>
	public class PageData
	{
		public string title;
		public string image_path;
		public string description;

		public override string ToString ()
		{
			return string.Format ("[PageData "
			+ "title={0} image_path={1} description={2}]", 
			title, image_path, description);
		}
	}
}
