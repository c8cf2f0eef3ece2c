namespace DRAVILOR.Gacha
{
	/// <summary>
	/// Kind of gacha as the server numbers it (gachas.kind): paid with billing points, paid with
	/// friend points, or the first draw of the tutorial.
	/// </summary>
	public enum Kind
	{
		Billing = 1,
		Friend = 2,
		First = 3,
	}
}
