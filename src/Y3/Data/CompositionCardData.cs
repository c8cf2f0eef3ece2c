namespace Y3.Data
{
	/// <summary>
	/// A card before and after it was merged with a copy of itself (potential raised), for the
	/// automatic combine animation.
	/// </summary>
	public class CompositionCardData
	{
		public CardData before;
		public CardData after;
	}
}
