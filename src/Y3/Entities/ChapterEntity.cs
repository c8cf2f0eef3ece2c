/*
 * Chapter data keyed by string, with no request type of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class ChapterEntity : BaseEntity<ChapterEntity>
	{
		public Dictionary<string, ChapterData> chapters;

	}
}
