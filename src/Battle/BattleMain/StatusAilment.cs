/*
 * Tag naming one ailment type; it carries no duration or strength.
 */
namespace Battle.BattleMain
{
	public class StatusAilment
	{
		public StatusAilment(AilmentType type)
		{
			this.type = type;
		}

		public AilmentType type {get; private set;}
	}
}
