namespace Y3.Data
{
	/// <summary>
	/// Attack range of a card (cards.attack_type), the battle's AttackType numbers; All is no filter.
	/// </summary>
	public enum Range
	{
		All = 0,
		Near = 1,
		Middle = 2,
		Far = 3,
	}
}
