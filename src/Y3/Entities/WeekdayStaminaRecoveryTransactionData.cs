/*
 * Weekday stamina transaction with current and maximum stamina and a full_recover_at value.
 */
using System;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class WeekdayStaminaRecoveryTransactionData
	{
		public long id;
		public int current;
		public int max;
		public int full_recover_at;
	}
}
