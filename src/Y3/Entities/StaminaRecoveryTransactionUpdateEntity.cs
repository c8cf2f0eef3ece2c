using System;

namespace Y3.Entities
{
	/// <summary>
	/// Second step of the stamina refill: completes the transaction and answers the new stamina.
	/// </summary>
	[Serializable]
	public class StaminaRecoveryTransactionUpdateEntity : BaseEntity<StaminaRecoveryTransactionUpdateEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public long transaction_id;

			public Request(long transactionId)
			{
				transaction_id = transactionId;
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(StaminaRecoveryTransactionUpdateEntity)].apiPath, transaction_id);
			}
		}

		public struct Result
		{
			public int current;
			public int max;
			public int full_recover_at;
		}

		public Result stamina;
	}
}
