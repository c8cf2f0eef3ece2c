using System;

namespace Y3.Entities
{
	/// <summary>
	/// Second step of the storage purchase: completes the transaction and answers the new capacity.
	/// </summary>
	[Serializable]
	public class BoxCapacityTransactionUpdateEntity : BaseEntity<BoxCapacityTransactionUpdateEntity>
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
				return string.Format(configs[typeof(BoxCapacityTransactionUpdateEntity)].apiPath, transaction_id);
			}
		}

		public int enhancement_item_capacity;
	}
}
