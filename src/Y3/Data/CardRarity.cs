namespace Y3.Data
{
	/// <summary>
	/// Card rarity as the master rows number it; the value is also the card's number of evolution
	/// stages (MasterCardData.IndexEvolution).
	/// </summary>
	public enum CardRarity
	{
		N = 1,
		R = 2,
		SR = 3,
		SSR = 4,
	}
}
