namespace Y3.Data
{
	/// <summary>
	/// Kind of an item as the server and the master rows number it (item_category_id). Gacha results
	/// compare the numbers directly: 1 is a card, 2 an accessory.
	/// </summary>
	public enum ItemCategory
	{
		None = 0,
		Card = 1,
		Accessory = 2,
		EnhancementItem = 3,
		EvolutionItem = 4,
		StaminaItem = 5,
		MiscItem = 6,
		RoomItem = 7,
		GameCoinPoint = 8,
		FriendPoint = 9,
		BillingPoint = 10,
		BraveCoin = 11,
		GachaTicket = 12,
		ClubActivityRequest = 13,
		BraveSystem = 14,
		AdventureBook = 15,
		BundleAdventureBook = 16,
		CharacterScenario = 17,
		CharacterExtraScenario = 18,
		MainScenario = 19,
		MainScenarioQuest = 20,
		SubScenario = 21,
		Familiarity = 22,
		CardBackground = 23,
	}
}
