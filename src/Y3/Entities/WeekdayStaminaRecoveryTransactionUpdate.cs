/*
 * Updates a weekday stamina recovery transaction. The request path is filled with its id, and the
 * response returns the resulting weekday stamina data.
 */
using System;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
    [Serializable]
    public class WeekdayStaminaRecoveryTransactionUpdate : BaseEntity<WeekdayStaminaRecoveryTransactionUpdate>
    {
		[Serializable]
		public class Request : EntityRequest
		{
			public override string ToString()
			{
				return string.Format("id:{0}", id);
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(WeekdayStaminaRecoveryTransactionUpdate)].apiPath, id);
			}

			public long id;
		}

		public WeekdayStaminaRecoveryTransactionData weekday_stamina;
    }
}
