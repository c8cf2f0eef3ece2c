/*
 * Request entity for the result-mode API call; its URL is the apiPath configured for
 * BattleResultEntity, with quest_id substituted into the format placeholder.
 */
using Y3.Entities;

/// <summary>
/// リザルトモードにするAPI呼び出し。
/// </summary>
public class BattleResultEntity : BaseEntity<BattleResultEntity>
{
    public class Request : EntityRequest
    {
        // 困難ならば、0
        // 固定なら、先勝ちIDがURLのパラメタで扱われる
        public long quest_id;

        /// <summary>
        /// URL組み立て
        /// </summary>
        public override string ApiFullURL()
        {
            return string.Format(
                configs[typeof(BattleResultEntity)].apiPath,
                quest_id);
        }
    }
}
