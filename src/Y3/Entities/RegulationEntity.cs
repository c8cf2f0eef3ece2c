using System;

namespace Y3.Entities
{
	/// <summary>
	/// Terms of use version: the current one and the one the player last agreed to
	/// (GET /my/regulation_version); agreeing PUTs the current version.
	/// </summary>
	[Serializable]
	public class RegulationEntity : BaseEntity<RegulationEntity>
	{
		public class Version
		{
			public int current_version;
			public int checked_version;
		}

		public Version regulation_version;

		[Serializable]
		public class ReglationAgreeRequest : EntityRequest
		{
			public int current_version;
		}
	}
}
