/*
 * Episode list keyed by string, fetched for one chapter id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class EpisodeEntity : BaseEntity<EpisodeEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public Request(long stageId)
			{
				episode_chapter_id = stageId;
			}

			public override string ApiFullURL()
			{
				// Fills the configured path template for this entity with the chapter id.
				return string.Format(configs[typeof(EpisodeEntity)].apiPath, episode_chapter_id);
			}

			public long episode_chapter_id;
		}

		public Dictionary<string, EpisodeData> episodes;

	}
}
