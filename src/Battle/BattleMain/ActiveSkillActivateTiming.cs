using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// アクティブスキルの発動タイミング
    /// </summary>
    public enum ActiveSkillActivateTiming
    {
        IMMEDIATELY = 0, //コマンド使用時
        /// <summary>
        /// DELAY and END_EFFECT take the implicit values 1 and 2, so reordering changes them.
        /// </summary>
        DELAY,    //コマンド使用時よりタメとして記載されたフレーム数分後に発動
        END_EFFECT,  //スキルのエフェクトが終了時
    }
}
