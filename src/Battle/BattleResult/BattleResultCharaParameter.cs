namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面用のパラメーター。
    /// キャラクター情報
    /// </summary>
    public class BattleResultCharaParameter
    {
        /// <summary>
        /// システムID
        /// </summary>
        public long id;
        /// <summary>
        /// キャラクターID
        /// </summary>
        public long charaId;
        /// <summary>
        /// バトル前レベル
        /// </summary>
        public int prevLevel;
        /// <summary>
        /// 現在レベル
        /// </summary>
        public int currentLevel;
        /// <summary>
        /// 限界突破レベル
        /// </summary>
        public int maxLevel;
        /// <summary>
        /// 戦闘で入手した経験値
        /// </summary>
        public int addExp;
        /// <summary>
        /// 戦闘後の経験値
        /// </summary>
        public int currentExp;
        /// <summary>
        /// キャラクターのレベル種別
        /// </summary>
        public long levelCategory;
    }
}
