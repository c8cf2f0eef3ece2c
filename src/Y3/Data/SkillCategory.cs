namespace Y3.Data
{
	/// <summary>
	/// Kind of a card skill; the category art arrays are indexed from Leader (value - 1).
	/// </summary>
	public enum SkillCategory
	{
		None = 0,
		Leader = 1,
		Active = 2,
		Support = 3,
	}
}
