/*
 * Stage list keyed by string, fetched with a request whose path is filled with two ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class StageEntity : BaseEntity<StageEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			/// <summary>
			/// stageId goes into episode_chapter_id and chapterId into stage_episode_id, and the
			/// path uses them in that order.
			/// </summary>
			public Request(long stageId, long chapterId)
			{
				episode_chapter_id = stageId;
				stage_episode_id = chapterId;
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(StageEntity)].apiPath, episode_chapter_id, stage_episode_id);
			}
			
			public long episode_chapter_id;
			public long stage_episode_id;

		}

		public Dictionary<string, StageData> stages;

	}
}
