using Y3.Entities;
using System;
using Y3.Constants;
using Y3.Data;
using Y3.Utils;

/// <summary>
/// イベントのクエストトランザクション結果.
/// </summary>
[Serializable]
public class EventTransactionResultEntity : BaseEntity<EventTransactionResultEntity>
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

        /// <summary>
        /// The battle result.
        /// </summary> 
        public BattleResultData battle_result;

        public override string ToString()
        {
            return string.Format("id:{0}", this.quest_id);
        }

        public override string ApiFullURL()
        {
            // The configured path takes quest_id as {0} and transaction_id as {1}.
            string resultApiPath = string.Format(configs[typeof(EventTransactionResultEntity)].apiPath, this.quest_id, this.transaction_id);
            return resultApiPath;
        }
    }

    /// <summary>
    /// チャプター.
    /// </summary>
    public ChapterData chapter;

    /// <summary>
    /// エピソード.
    /// </summary>
    public EpisodeData episode;

    /// <summary>
    /// ステージ.
    /// </summary>
    public StageData stage;

    /// <summary>
    /// Server battle info for the response, a different type from the request's battle_result.
    /// </summary>
    public QuestTransactionBattleInfo battle_result;
}
