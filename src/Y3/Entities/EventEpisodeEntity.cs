/*
 * Event episode list keyed by string, fetched for one stage id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class EventEpisodeEntity : BaseEntity<EventEpisodeEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public Request(long stageId)
			{
				chapter_stage_id = stageId;
			}

			public override string ApiFullURL()
			{
				// The template is read through EpisodeEntity.configs, but under the
				// EventEpisodeEntity key.
				return string.Format(EpisodeEntity.configs[typeof(EventEpisodeEntity)].apiPath, chapter_stage_id);
			}

			public long chapter_stage_id;
		}

		public Dictionary<string, EpisodeData> episodes;

	}
}
