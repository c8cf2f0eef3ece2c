/*
 * Event stage list keyed by string, fetched with a stage id and a chapter id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class EventStageEntity : BaseEntity<EventStageEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public Request(long stageId, long chapterId)
			{
				chapter_stage_id = stageId;
				quest_chapter_id = chapterId;
			}

			public override string ApiFullURL()
			{
				// The template comes from StageEntity.configs under the EventStageEntity key and
				// is filled with the stage id, then the chapter id.
				return string.Format(StageEntity.configs[typeof(EventStageEntity)].apiPath, chapter_stage_id, quest_chapter_id);
			}

			public long chapter_stage_id;

			public long quest_chapter_id;

		}

		public Dictionary<string, StageData> stages;

	}
}
