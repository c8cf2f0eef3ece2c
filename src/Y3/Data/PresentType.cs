namespace Y3.Data
{
	/// <summary>
	/// Which list a present came from: the gift box (the default) or the history of received gifts.
	/// </summary>
	public enum PresentType
	{
		Present,
		History,
	}
}
