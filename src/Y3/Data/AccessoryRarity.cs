namespace Y3.Data
{
	/// <summary>
	/// Accessory rarity as the master rows number it, the same scale as CardRarity.
	/// </summary>
	public enum AccessoryRarity
	{
		N = 1,
		R = 2,
		SR = 3,
		SSR = 4,
	}
}
