namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面用のパラメーター。
    /// チーム情報
    /// </summary>
    public class BattleResultTeamPanelParameter
    {
        /// <summary>
        /// メインカードのパラメータ
        /// </summary>
        public BattleResultCharaParameter main;
        /// <summary>
        /// サポートカードのパラメータ
        /// </summary>
        public BattleResultCharaParameter sub;
        /// <summary>
        /// MVP獲得フラグ
        /// </summary>
        public bool isMVP;
        /// <summary>
        /// バトル終了時のランク
        /// </summary>
        public int battleRank;
        /// <summary>
        /// バトル前の絆レベル
        /// </summary>
        public int relationPrevLevel;
        /// <summary>
        /// 絆レベル
        /// </summary>
        public int relationLevel;
        /// <summary>
        /// 絆レベル総数
        /// </summary>
        public long relationExpTotal;
        /// <summary>
        /// 絆レベル現在の経験値
        /// </summary>
        public long relationCurrentExp;
        /// <summary>
        /// 絆レベル経験値獲得
        /// </summary>
        public int relationAddExp;
        /// <summary>
        /// 絆レベル表示フラグ
        /// true:絆表示せず
        /// </summary>
        public bool relationDisable;
        /// <summary>
        /// バトル中の編成の順位
        /// </summary>
        public int order;
    }
}
