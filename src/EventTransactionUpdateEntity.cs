/*
 * Models the update call of an event quest transaction. The nested request formats this type's
 * configured apiPath with quest_id as {0} and transaction_id as {1}. The outer entity holds the
 * reply as auto-properties (chapter, episode and stage data, battle info, brave systems, deck,
 * boss, enemies, wave timelines and tree HP) and exposes it through ITransactionUpdate.
 */
using System;
using Y3.Entities;
using Y3.Data;
using Y3.Utils;

/// <summary>
/// イベントのクエストトランザクションの更新.
/// </summary>
[Serializable]
public class EventTransactionUpdateEntity : BaseEntity<EventTransactionUpdateEntity>, ITransactionUpdate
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

        public override string ApiFullURL()
        {
            string resultApiPath = string.Format(configs[typeof(EventTransactionUpdateEntity)].apiPath, this.quest_id, this.transaction_id);
            return resultApiPath;
        }
    }

    public ChapterData chapter
    {
        get; set;
    }

    public EpisodeData episode
    {
        get; set;
    }

    public StageData stage
    {
        get; set;
    }

    public BattleInfo battle_info
    {
        get;
        set;
    }

    /// <summary>
    ///  ブレイブシステム情報.
    /// </summary>
    public BraveSystemInfo[] brave_systems
    {
        get; set;
    }

    public BattleDeck deck
    {
        get; set;
    }

    public EnemyBossData boss
    {
        get; set;
    }

    public EnemyData[] enemies
    {
        get; set;
    }

    public WaveTimelinesData[] wave_timelines
    {
        get; set;
    }

    public int tree_hp
    {
        get; set;
    }

    /// <summary>
    /// Dumps every member through ConvertUtil.DumpObject, unlike the request's ToString, which
    /// gives only the quest id.
    /// </summary>
    public override string ToString()
    {
        return ConvertUtil.DumpObject(this);
    }
}
