namespace Y3.Data
{
	/// <summary>
	/// Element of a card or stage as the master rows number it. The colours start at 1 (icon arrays
	/// index element - 1); 0 is no element, which the filters read as all elements.
	/// </summary>
	public enum Element
	{
		NONE = 0,
		All = 0,
		Red = 1,
		Blue = 2,
		Green = 3,
		Yellow = 4,
		Violet = 5,
	}
}
