using System;

namespace Y3.Entities
{
	/// <summary>
	/// First step of refilling stamina with billing points: opens a transaction.
	/// </summary>
	[Serializable]
	public class StaminaRecoveryTransactionCreateEntity : BaseEntity<StaminaRecoveryTransactionCreateEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
		}

		public struct Result
		{
			public long id;
		}

		public Result transaction;
	}
}
