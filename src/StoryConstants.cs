/*
 * Shared constants for the story screens: Resources paths for the stage, quest and backdrop
 * prefabs and the background pictures, a 200×200 quest size and the StoryType codes.
 */
using UnityEngine;

public static class StoryConstants
{
	public static readonly Vector2 QuestComponentSize = new Vector2(200f, 200f);

    public const string PrefabName = "Layouts/Prefabs/Story/StagePrefab";

    public const string QuestPrefabName = "Layouts/Prefabs/Story/BaseQuest";

    public const string BackdropPrefabName = "Layouts/Prefabs/Story/QuestBackdrop";

	public static readonly string[] backgroundImage = new string[]
	{
		"Textures/Story/Picture",
		"Textures/Story/Picture2",
	};
	/// <summary>
	/// Values are explicit and not contiguous (0 to 4, 100 to 107, then 200 to 201), so each name
	/// keeps its numeric code regardless of declaration order.
	/// </summary>
	public enum StoryType
	{
		Daily = 0, // 平日の探索
		Battle = 1, //イベントの特別
		Boss = 2, //ボスイベントのみ
		Scene = 3,
		TreeBattle = 4,
		EventDifficutlyType1 = 100,
		EventDifficutlyType2 = 101,
		EventDifficutlyType3 = 102,
		EventDifficutlyType4 = 103,
		EventDifficutlyType5 = 104,
		EventDifficutlyType6 = 105,
		EventDifficutlyType7 = 106,
		EventDifficutlyType8 = 107,
		SupportEventQuestEasy = 200,
		ArenaLeagueBattle001 = 201,
	}
}
