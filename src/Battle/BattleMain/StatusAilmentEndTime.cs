/*
 * Pairs an ailment with the battle time at which it expires; both are set once, at construction.
 */
namespace Battle.BattleMain
{
	public class StatusAilmentEndTime
	{
		public StatusAilmentEndTime(float endTime, StatusAilment ailment)
		{
			this.endTime = endTime;
			this.ailment = ailment;
		}

		public float endTime {get; private set;}
		public StatusAilment ailment {get; private set;}
	}
}
