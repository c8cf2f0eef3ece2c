/*
 * Converts navigation shortcuts into scene paths and display names, and server-sent screen keys
 * into scene info. sortCutNames and displayNames are parallel arrays indexed by the ShortCuts
 * number, so a shortcut's enum value is its position in both. Back is caught before any indexing.
 * GetSceneInfo looks up a key in apiSceneMap, first as a whole and then by its text before the
 * first slash, and fills in the name and path through those arrays. The parameterless
 * GetDisplayName finds the latest history path in sortCutNames to pick a name.
 */
using UnityEngine;
using System.Collections.Generic;
using Y3.Utils;

namespace Y3.Scene {
	public class ScenePathList
	{	
		public const string Footer = "App/Scenes/Common/Footer"; 
		public const string Header = "App/Scenes/Common/Header";
				
		public const string Splash = "App/Scenes/SplashScene";
		public const string Start = "App/Scenes/StartScene";
		public const string Regulation = "App/Scenes/RegulationScene";
		public const string FirstDownload = "App/Scenes/Download/FirstResourceDownloadScene";
		public const string Home = "App/Scenes/HomeScene"; 
		public const string LoginBonus = "App/Scenes/LoginBonus/LoginBonusScene";
		public const string Gacha = "App/Scenes/Gacha/GachaScene"; //ガチャ画面
		public const string GachaAnimation = "App/Scenes/Gacha/GachaAnimation";
		public const string GachaResult = "App/Scenes/Gacha/GachaResult";
		/// <summary>
		/// Room and ClubActivity share the Home path. A reverse lookup by path therefore finds Home
		/// first, at index 1.
		/// </summary>
		public const string Room = "App/Scenes/HomeScene"; //ルーム画面（ホーム画面で代用）
		public const string ClubActivity = "App/Scenes/HomeScene"; //部活画面（ホーム画面で代用）
		public const string Card = "App/Scenes/Card/CardScene"; //カード画面
		public const string CardList = "App/Scenes/Card/CardListScene"; //カード一覧
		public const string CardDeck = "App/Scenes/Card/CardScene_Deck"; //デッキ編成画面
		public const string CardEnhancement = "App/Scenes/Card/CardEnhancementScene"; // 強化
		public const string CardEvolution = "App/Scenes/Card/CardEvolutionScene"; 
		public const string CardEvolutionAnimation = "App/Scenes/Card/EvolutionAnimationScene"; 
		public const string Item = "App/Scenes/Item/ItemListScene"; // アイテム画面
		public const string BraveSystem = "App/Scenes/BraveSystem/BraveSystemScene";
		public const string StrategyAnimation = "App/Scenes/Strategy/StrategyAnimation";

		public const string Menu = "App/Scenes/Menu/MenuScene"; //メニュー
		public const string Accessory = "App/Scenes/Accessory/AccessoryScene"; //勲章アレンジ
		public const string AccessoryEffect = "App/Scenes/Accessory/AccessoryEffectScene"; // 勲章効果
		public const string AccessoryEnhancementResult = "App/Scenes/Accessory/AccessoryEnhancementResult";
		public const string Shop = "App/Scenes/Shop/ShopScene"; //ショップ（課金＋ポイント＋BOX容量拡張）
		public const string Payment = "App/Scenes/Shop/ShopIABItemScene"; //課金アイテム購入確認
		public const string AccountingItem = "App/Scenes/Shop/ShopAccountingItemScene"; //ポイント交換アイテム購入確認
		/// <summary>
		/// Same scene path as AccountingItem, with ":BuyBoxCapacity" appended after a colon.
		/// </summary>
		public const string BuyBoxCapacity = "App/Scenes/Shop/ShopAccountingItemScene:BuyBoxCapacity"; //BOX容量拡張購入確認 
		public const string Story = "App/Scenes/Story/StoryScene"; //ストーリー画面
		public const string Story_Sub = "App/Scenes/Story/StoryScene_Sub"; //ストーリー画面
		public const string Story_Friend = "App/Scenes/Story/StoryScene_Friend"; //ストーリーサポーター選択画面
		public const string Story_Deck = "App/Scenes/Story/StoryScene_Deck"; //ストーリーデッキ編成画面
		public const string Prepare = "App/Scenes/Story/PrepareScene"; //準備画面
		public const string StoryAlbum = "App/Scenes/StoryAlbum/StoryAlbumScene"; //ストーリー解禁状況
		public const string ScenarioDownload = "App/Scenes/Scenario/ScenarioViewScene";
		public const string BattlePrepare = "App/Scenes/Battle/BattlePrepareScene"; //戦闘開始前
		public const string BattleResultWin = "App/Scenes/Battle/BattleResultWinScene"; // 戦闘終了
		public const string BattleResultLose = "App/Scenes/Battle/BattleResultLoseScene"; // 戦闘終了敗北
		public const string BattleTerminator = "App/Scenes/Battle/BattleTerminatorScene"; // 強制終了
		public const string Mission = "App/Scenes/Mission/Mission";
		public const string Friend = "App/Scenes/Friend/FriendScene";
		public const string BattleDebug = "App/Scenes/Story/DebugBattleStoryScene";
		public const string Devtools = "App/Scenes/StartScene";
		public const string Tutorial = "App/Scenes/StartScene";

		/// <summary>
		/// None through Story_Addon are 0 to 17 and double as indexes into sortCutNames and
		/// displayNames. Back is 999, outside both arrays, so every lookup checks for it first.
		/// </summary>
		public enum ShortCuts{
			None,
			Home,
			Story,
			Card,
			Room,
			Accessory,
			Gacha,
			Shop,
			Menu,
			Item,
			StoryAlbum,
			CardEnhancement,
			CardEvolution,
			CardList,
			Mission,
			ClubActivity,
			Deck,
			Story_Addon,
			Back = 999
		}

		/// <summary>
		/// Order must follow ShortCuts: Deck (16) maps to CardDeck and Story_Addon (17) to
		/// Story_Sub. A new shortcut needs an entry at the same position here and in displayNames.
		/// </summary>
		static string[] sortCutNames = new string[]{
		string.Empty, //None
		Home,
		Story,
		Card,
		Room,
		Accessory,
		Gacha,
		Shop,
		Menu,
		Item,
		StoryAlbum,
		CardEnhancement,
		CardEvolution,
		CardList,
		Mission,
		ClubActivity,
		CardDeck,
		Story_Sub
		};

		/// <summary>
		/// Built once during this class's static initialization, so later text changes in TextData
		/// are not picked up. Story_Addon reuses the Story text.
		/// </summary>
		static string[] displayNames = {
			string.Empty,
			TextData.Get(TextData.IDs.Home).text,
			TextData.Get(TextData.IDs.Story).text,
			TextData.Get(TextData.IDs.Hero).text,
			TextData.Get(TextData.IDs.Room).text,
			TextData.Get(TextData.IDs.Accessory).text,
			TextData.Get(TextData.IDs.Gacha).text,
			TextData.Get(TextData.IDs.Shop).text,
			TextData.Get(TextData.IDs.Menu).text,
			TextData.Get(TextData.IDs.Item).text,
			TextData.Get(TextData.IDs.Rm_PhotoAlbum).text,
			TextData.Get(TextData.IDs.Enhancement).text,
			TextData.Get(TextData.IDs.Evolution).text,
			TextData.Get(TextData.IDs.Card).text,
			TextData.Get(TextData.IDs.Mission).text,
			TextData.Get(TextData.IDs.Cl_Title).text,
			TextData.Get(TextData.IDs.Deck).text,
			TextData.Get(TextData.IDs.Story).text
		};

		//サーバからの画面遷移指定用
		static Dictionary<string, ShortCuts> apiSceneMap = new Dictionary<string, ShortCuts>{
			{ string.Empty, ShortCuts.Home },
			{ "story", ShortCuts.Story },
			{ "gacha", ShortCuts.Gacha },
			{ "card", ShortCuts.Card },
			{ "card/enhancement", ShortCuts.CardEnhancement },
			{ "card/evolution", ShortCuts.CardEvolution },
			{ "accessory", ShortCuts.Accessory },
			{ "club", ShortCuts.ClubActivity },
			{ "friend", ShortCuts.Menu },
		};
		
		/// <summary>
		/// Result of GetSceneInfo. All three fields stay null when the key is empty or unknown.
		/// </summary>
		public struct APISceneInfo{
			public string sceneName;
			public string scenePath;
			public string sceneParam;
		}
		
		/// <summary>
		/// Back gives an empty string. Any value outside 0–17 throws IndexOutOfRangeException.
		/// </summary>
		public static string GetScenePath(ShortCuts target){
			if(target == ShortCuts.Back)
				return string.Empty;
			return		sortCutNames[(int)target];
		}
		
		public static string GetDisplayName(ShortCuts target){
			if(target == ShortCuts.Back)
				return string.Empty;
			
			return		displayNames[(int)target];
		}
		
		/// <summary>
		/// Returns the empty displayNames[0] when history is missing, empty, or topped by a path
		/// that no shortcut uses. A path shared by several shortcuts resolves to the first one, so
		/// the Home path gives Home's name rather than Room's.
		/// </summary>
		public static string GetDisplayName(){
			if(SceneTransfer.History == null || SceneTransfer.History.Count < 1)
				return string.Empty;
			
			int findIndex  = System.Array.IndexOf(sortCutNames, SceneTransfer.History.Peek().scenePath); 
			
			if(findIndex != -1){
				return		displayNames[findIndex];
			}
			return displayNames[0];
		}
		
		/// <summary>
		/// Examples: "card/enhancement" matches whole, giving CardEnhancement with sceneParam null.
		/// "story/5" matches only "story", giving Story's path with sceneParam "5". "gacha/a/b"
		/// keeps just "a" as the parameter. "friend" leads to the Menu shortcut.
		/// </summary>
		static public APISceneInfo GetSceneInfo(string transition_screen_kind){
			
			APISceneInfo apiInfo = new APISceneInfo();
			
			if(string.IsNullOrEmpty(transition_screen_kind)){
				return apiInfo;
			}
			
			string[] temp = transition_screen_kind.Split('/');
			ShortCuts shortcut;
			
			if(apiSceneMap.ContainsKey(transition_screen_kind)) {
				shortcut = apiSceneMap[transition_screen_kind];
			}else if(apiSceneMap.ContainsKey(temp[0])){
				shortcut = apiSceneMap[temp[0]];
				if(temp.Length > 1){
					apiInfo.sceneParam = temp[1];	
				}else{
					apiInfo.sceneParam = null;
				}
				
			}else{
				return apiInfo;
			}
			
			apiInfo.sceneName = GetDisplayName(shortcut);
			apiInfo.scenePath = GetScenePath(shortcut);
			
			return apiInfo;
		}
	}
}
