/*
 * Maps each skill category, including None, to the text id for its label; reading an unlisted
 * category through the indexer throws.
 */
using System.Collections.Generic;
using Y3.Utils;

namespace Y3.Data
{
	public static class SkillSettings
	{
		public static Dictionary<SkillCategory, TextData.IDs> displayNames = new Dictionary<SkillCategory, TextData.IDs>
		{
			{ SkillCategory.None, TextData.IDs.None},
			{ SkillCategory.Leader, TextData.IDs.Leader_Skill},
			{ SkillCategory.Active, TextData.IDs.Active_Skill},
			{ SkillCategory.Support, TextData.IDs.Support_Skill}
		};


	}
}
