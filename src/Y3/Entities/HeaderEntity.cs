/*
 * Serializable response entity carrying the header status: currencies, level and experience, and
 * two stamina pools (normal and weekday), each with a current value, maximum, recovery times and
 * exceeded amount. It also holds mission, present, coin and item-capacity values.
 */
using System;
using UnityEngine;
using Y3.Entities;
using Y3.LocalData;

namespace Y3.Entities 
{
	[Serializable]
	public class HeaderEntity : BaseEntity<HeaderEntity>
	{
		public HeaderEntity.HeaderData header;

		public class HeaderData
		{
			public int billing_point;
			public int exceeded_stamina;
			public int exceeded_weekday_stamina;
			public int exp;
			public int friend_point;
			public bool has_complete_mission;
			public bool has_present;
			public int level;
			public int max_stamina;
			public int max_weekday_stamina;
			public int money;
			public int next_level_exp;
			public int stamina;
			public int stamina_full_recover_at;
			public int stamina_recovery_second;
			public int weekday_stamina;
			public int weekday_stamina_full_recover_at;
			public int weekday_stamina_recovery_second;
			public int brave_coin;
            public int enhancement_item_capacity;
		}
	}
}
