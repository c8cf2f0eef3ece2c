namespace Battle.BattleResult
{
	/// <summary>
	/// drop_box_type of a drop reward: the box it came in (EnemyView shows 1 as silver, 2 as gold).
	/// </summary>
	public enum DropBoxType
	{
		Gold = 2,
	}
}
