/*
 * Serializable entity holding a string-keyed dictionary of familiarity records, each giving a
 * character group with its rank and familiarity value.
 */
using UnityEngine;
using Y3.Entities;
using System.Collections.Generic;

namespace DRAVILOR.Deck
{
	[System.Serializable]
	public class CharacterFamiliarityEntity : BaseEntity<CharacterFamiliarityEntity>
	{
		public class Familiarity
        {
            public string character_group;
			public int rank;
			public int familiarity;
        }

        public Dictionary<string, Familiarity> character_familiarities;
	}
}
