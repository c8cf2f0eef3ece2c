using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// プレイヤーのステータス基礎
    /// </summary>
    public abstract class PlayerPairStatus : BattleObject
    {
        #region プロパティ（バトル中に変化する可能性があるもの）
        // 現在HP
        public virtual int CurrentHp { get; set; }

        // ノックバック値
        public virtual int CurrentKnockbackDamage { get; set; }

        /// <summary>
        /// 暫定レベル
        /// </summary>
        public virtual int BattleLevel { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        public virtual AttributeType AttributeType { get; set; }

        /// <summary>
        /// レベルアップまでの必要コスト
        /// </summary>
        public int LevelUpCost { get; set; }

        /// <summary>
        /// 現在の経験値
        /// </summary>
        public virtual int Exp { get; set; }
        #endregion

        // ベースポジション
        public Vector2 HomePosition { get; set; }

        /// <summary>
        /// 子供別々で持ってると色々弊害があるので、こいつの情報が最新という立ち位置
        /// </summary>
        public PlayerCharaInfo[] charaInfos { get; set; }
    }
}
