/*
 * Server entity that marks a mission adventure and returns its id and watched flag. The request
 * puts the id into the configured API path.
 */
using Y3.Entities;

[System.Serializable]
public class MissionADVUpdateEntity : BaseEntity<MissionADVUpdateEntity>
{
	public Body mission_adventure;

	public struct Body
	{
		public long id;
		public bool watched;
	}

	public class Request : EntityRequest
	{
		public long mission_adventure_id;

		public Request(long id){
			this.mission_adventure_id = id;
		}

		public override string ApiFullURL ()
		{
			// The path configured for this entity type is a format string. Its {0} slot receives
			// the id, so id 42 becomes "42" in the URL.
			return string.Format(configs[typeof(MissionADVUpdateEntity)].apiPath, mission_adventure_id);
		}
	}
}
