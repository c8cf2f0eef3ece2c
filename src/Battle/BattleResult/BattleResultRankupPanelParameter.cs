namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面用のパラメーター。
    /// ユーザーランクアップ
    /// </summary>
    public class BattleResultRankupPanelParameter
    {
        /// <summary>
        /// ユーザーバトル前レベル
        /// </summary>
        public int prevLevel;
        /// <summary>
        /// ユーザー現在レベル
        /// </summary>
        public int nextLevel;
        /// <summary>
        /// スタミナ最大バトル前
        /// </summary>
        public int prevStamina;
        /// <summary>
        /// スタミナ最大現在
        /// </summary>
        public int nextStamina;
        /// <summary>
        /// 最大フォロワーバトル前
        /// </summary>
        public int prevFriend;
        /// <summary>
        /// 最大フォロワー現在
        /// </summary>
        public int nextFriend;
        /// <summary>
        /// 最大所持筋肉米バトル前
        /// </summary>
        public int prevUdon;
        /// <summary>
        /// 最大所持筋肉米現在
        /// </summary>
        public int nextUdon;
    }
}
