/*
 * Holds a fixed lookup from short scene names to the integers 0 through 37 in one static
 * dictionary. Any code can read it by name, for example "HomeScene" gives 6 and "Footer" gives 4.
 */
using System.Collections.Generic;
public static class SceneBuildIndex
{
				/// <summary>
				/// Keys are bare names such as "HomeScene", not the "App/Scenes/..." paths used
				/// elsewhere. Values are distinct and run 0 to 37 with no gaps. The indexer throws
				/// KeyNotFoundException on an unknown name, so use TryGetValue when a miss is
				/// possible. readonly only fixes the field, so entries can still be changed.
				/// </summary>
				public static readonly Dictionary<string, int> SceneIndex = new Dictionary<string, int> {
								{ "StartScene", 0 },
								{ "SplashScene", 1 },
								{ "DownloadScene", 2 },
								{ "LoginBonusScene", 3 },
								{ "Footer", 4 },
								{ "Header", 5 },
								{ "HomeScene", 6 },
								{ "Mission", 7 },
								{ "StoryScene", 8 },
								{ "CardScene", 9 },
								{ "EvolutionAnimationScene", 10 },
								{ "CardEnhancementScene", 11 },
								{ "CardEvolutionScene", 12 },
								{ "CardScene_Deck", 13 },
								{ "CardListScene", 14 },
								{ "ItemListScene", 15 },
								{ "RoomScene", 16 },
								{ "ClubActivityScene", 17 },
								{ "StoryAlbumScene", 18 },
								{ "AccessoryScene", 19 },
								{ "GachaScene", 20 },
								{ "GachaAnimation", 21 },
								{ "GachaResult", 22 },
								{ "ShopScene", 23 },
								{ "ShopAccountingItemScene", 24 },
								{ "ShopIABItemScene", 25 },
								{ "MenuScene", 26 },
								{ "BattleDeckSelectDummyScene", 27 },
								{ "BattleResultWinDummyScene", 28 },
								{ "BattleMainScene", 29 },
								{ "BattleResultLoseDummyScene", 30 },
								{ "BattleNetworkStartScene", 31 },
								{ "BattlePrepareScene", 32 },
								{ "BattleResult", 33 },
								{ "FriendScene", 34 },
								{ "DevtoolsScene", 35 },
								{ "BraveSystemScene", 36 },
								{ "DebugBattleStoryScene", 37 }
				};
}
