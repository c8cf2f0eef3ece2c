/*
 * Event chapter data keyed by string, shaped like the regular chapter response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class EventChapterEntity : BaseEntity<EventChapterEntity>
	{
		public Dictionary<string, ChapterData> chapters;

	}
}
