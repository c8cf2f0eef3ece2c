namespace Battle.BattleMain
{
	/// <summary>
	/// The stage master's kind, as the boss sounds pick by it (GameControllerOnWaveState plays
	/// battle_se_081 for kind 1 and 082 for kind 2, EnemyDeadState 079 for HUNT and 080 for
	/// EVENT).
	/// </summary>
	public enum QuestKind
	{
		QUESTKIND_HUNT = 1,
		QUESTKIND_EVENT = 2,
	}
}
