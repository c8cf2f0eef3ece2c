namespace Battle.BattleMain
{
	public class BattleItemExpInfo
	{
		/// <summary>
		/// Fly-to effect of a battle item's points. Numbered as DropExpType (EXP = 1, SP = 2);
		/// BattleItem.ViewDropExpPoint shows no effect for 0 or less.
		/// </summary>
		public enum ItemExpEffectType
		{
			DANEXP = 1,
			SA = 2,
		}
	}
}
