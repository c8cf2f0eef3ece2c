/*
 * Describes the defeat call of an event quest transaction; it carries the quest and transaction
 * ids and builds only the endpoint URL.
 */
using Y3.Entities;
using System;
using Y3.Constants;
using Y3.Data;
using Y3.Utils;

/// <summary>
/// イベントのクエストトランザクションの敗北.
/// </summary>
[Serializable]
public class EventTransactionDefeatEntity : BaseEntity<EventTransactionDefeatEntity>
{
    /// <summary>
    /// リクエスト.
    /// </summary>
    [Serializable]
    public class Request : EntityRequest
    {
        /// <summary>
        /// quest_idのパラメータ名.
        /// </summary>
        public long quest_id;

        /// <summary>
        /// transaction_idのパラメータ名.
        /// </summary>
        public long transaction_id;

        public override string ToString()
        {
            return string.Format("id:{0}", this.quest_id);
        }

        /// <summary>
        /// The apiPath template configured for this entity type gets quest_id as {0} and
        /// transaction_id as {1}.
        /// </summary>
        public override string ApiFullURL()
        {
            string resultApiPath = string.Format(configs[typeof(EventTransactionDefeatEntity)].apiPath, this.quest_id, this.transaction_id);
            return resultApiPath;
        }
    }
}
