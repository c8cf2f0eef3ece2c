/*
 * Keeps active ailments with their end times. Remove matches by reference, and Contains matches by
 * type, with duplicates allowed. EndCheck drops entries whose end time is strictly before the
 * current battle time, so expiry happens only when EndCheck is called.
 */
using System.Collections.Generic;

namespace Battle.BattleMain
{
	public class StatusAilments
	{
		public StatusAilments()
		{
			list = new List<StatusAilmentEndTime>();
		}

		private List<StatusAilmentEndTime> list {get; set;}

		public void Add(float endTime, StatusAilment ailment)
		{
			list.Add(new StatusAilmentEndTime(endTime, ailment));
		}
		public void Remove(StatusAilment ailment)
		{
			list.RemoveAll(se => se.ailment == ailment);
		}
		public void EndCheck()
		{
			list.RemoveAll(se => se.endTime < GameTime.BattleTime);
		}
		public bool Contains(AilmentType type)
		{
			return list.Exists(se => se.ailment.type == type);
		}
	}
}
