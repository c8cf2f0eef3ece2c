using Y3.Entities;
using System;
using Y3.Constants;
using Y3.Data;
using Y3.Utils;

/// <summary>
/// イベントのクエストトランザクション生成.
/// </summary>
[Serializable]
public class EventTransactionCreateEntity : BaseEntity<EventTransactionCreateEntity>
{
    /// <summary>
    ///  リクエスト.
    /// </summary> 
    [Serializable]
    public class Request : EntityRequest
    {
        /// <summary>
        /// quest_idのパラメータ名.
        /// </summary>
        public long quest_id;

        public QuestTransactionData transaction;

        public override string ToString()
        {
            return string.Format("id:{0}", this.quest_id);
        }

        /// <summary>
        /// JSONのそのままを渡さないときのJSON作成.
        /// </summary>
        /// <returns></returns>
        public override string RequestJson () 
        {
            // With no support card or no deck, a body with only these two fields is sent (a missing
            // one as null) and the rest of the request is skipped.
            if(transaction.supporting_deck_card_id == 0 || transaction.using_deck_id == 0)
            {
                // transaction must be set before this is called, or the field access throws.
                return string.Format("{{\"supporting_deck_card_id\":{0}, \"using_deck_id\":{1}}}",
                    transaction.supporting_deck_card_id == 0 ? "null" : transaction.supporting_deck_card_id.ToString(),
                    transaction.using_deck_id == 0 ? "null" : transaction.using_deck_id.ToString());
            }

            return base.RequestJson();
        }

        public override string ApiFullURL()
        {
            // The configured apiPath takes quest_id as its {0} placeholder.
            string resultApiPath = string.Format(configs[typeof(EventTransactionCreateEntity)].apiPath, this.quest_id);
            return resultApiPath;
        }
    }

    public QuestTransactionData transaction;
}
