/*
 * Request for reporting a quest defeat. Its path is filled with the quest id, then the transaction
 * id, and ToString shows only the quest id.
 */
using System;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class QuestTransactionDefeatEntity : BaseEntity<QuestTransactionDefeatEntity>
	{

		[Serializable]
		public class Request : EntityRequest
		{
			public override string ToString()
			{
				return string.Format("id:{0}", quest_id);
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(QuestTransactionDefeatEntity)].apiPath, quest_id, transaction_id);
			}

			public long quest_id;

			public long transaction_id;

		}
	}
}
