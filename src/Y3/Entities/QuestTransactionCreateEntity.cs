/*
 * Request and response for creating a quest transaction for a stage. The request formats the stage
 * id into the endpoint path, and the response carries the created transaction.
 */
using System;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class QuestTransactionCreateEntity : BaseEntity<QuestTransactionCreateEntity>
	{


		[Serializable]
		public class Request : EntityRequest
		{
			public override string ToString()
			{
				return string.Format("id:{0}", stage_id);
			}

			public override string RequestJson()
			{
				// If either id is 0, only these two fields are sent (a missing one as an explicit
				// JSON null) instead of the serialised transaction.
				if (transaction.supporting_deck_card_id == 0 || transaction.using_deck_id == 0)
					return string.Format("{{\"supporting_deck_card_id\":{0}, \"using_deck_id\":{1}}}",
						transaction.supporting_deck_card_id == 0 ? "null" : transaction.supporting_deck_card_id.ToString(),
						transaction.using_deck_id == 0 ? "null" : transaction.using_deck_id.ToString());
				
				return base.RequestJson();
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(QuestTransactionCreateEntity)].apiPath, stage_id);
			}

			public long stage_id;
			public QuestTransactionData transaction;
		}

		public QuestTransactionData transaction;

	/// <summary>
	/// Gives the response a new transaction that holds only the request's stage id. req must be
	/// this Request type, or the cast yields null and the access throws.
	/// </summary>
	public QuestTransactionCreateEntity AquireStubResult(QuestTransactionCreateEntity baseItem, EntityRequest req)
	{
		var r = req as Request;
		baseItem.transaction = new QuestTransactionData();
		baseItem.transaction.stage_id = r.stage_id;

		return baseItem;
	}
	}
}
