namespace Battle.BattleMain
{
	public class PassiveSkillListInfo
	{
		/// <summary>
		/// Values of PassiveSkillInfo.cutinType (the master's cutin_type): whether the passive
		/// skill plays its cut-in. Constants, since cutinType is an int.
		/// </summary>
		public static class CutIn
		{
			public const int OFF = 0;
			public const int ON = 1;
		}
	}
}
