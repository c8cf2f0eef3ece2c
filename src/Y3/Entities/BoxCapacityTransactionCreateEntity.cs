using System;

namespace Y3.Entities
{
	/// <summary>
	/// First step of buying enhancement item storage with billing points: opens a transaction.
	/// </summary>
	[Serializable]
	public class BoxCapacityTransactionCreateEntity : BaseEntity<BoxCapacityTransactionCreateEntity>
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
