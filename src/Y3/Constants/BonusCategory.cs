namespace Y3.Constants
{
	/// <summary>
	/// Kind of a login bonus calendar (bonus_category_id). A Continue calendar shows no view of its
	/// own and leaves the one before it on screen.
	/// </summary>
	public enum BonusCategory
	{
		None = 0,
		Daily = 1,
		StartDash = 2,
		Continue = 3,
		Custom = 4,
	}
}
