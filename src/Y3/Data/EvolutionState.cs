namespace Y3.Data
{
	/// <summary>
	/// Whether a card can evolve now, as its thumbnail shows it.
	/// </summary>
	public enum EvolutionState
	{
		Unavailable,
		Available,
		AvailableAttention,
	}
}
