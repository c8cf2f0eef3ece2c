/*
 * Bonus fraction per card rarity: R gets 0.2, SR 0.3, SSR 0.4; N and any other value get 0.
 */
namespace Y3.Data
{
	public static class RarityBonus
	{
		public static float GetValue(CardRarity rarity)
		{
			switch (rarity)
			{
				case CardRarity.R:
					return 0.2f;
				case CardRarity.SR:
					return 0.3f;
				case CardRarity.SSR:
					return 0.4f;
				default:
					return 0f;
			}
		}
	}
}
