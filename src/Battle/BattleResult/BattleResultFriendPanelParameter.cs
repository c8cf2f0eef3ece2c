namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面用のパラメーター。
    /// 助っ人情報
    /// </summary>
    public class BattleResultFriendPanelParameter
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public long userId;
        /// <summary>
        /// ユーザー名
        /// </summary>
        public string userName;
        /// <summary>
        /// フォロワーになっているか
        /// True:フォロワー
        /// </summary>
        public bool friend;
        /// <summary>
        /// 支援の申請が可能か
        /// True:可能
        /// </summary>
        public bool requestable;
        /// <summary>
        /// 提供者のユーザーランク
        /// </summary>
        public int userRank;
        /// <summary>
        /// リーダースキル名
        /// </summary>
        public string leaderSkillName = string.Empty;
        /// <summary>
        /// メインカード
        /// </summary>
        public FriendInfo main;
        /// <summary>
        /// サポートカード
        /// </summary>
        public FriendInfo sub;

        /// <summary>
        /// 助っ人情報
        /// </summary>
        public class FriendInfo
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
            /// 覚醒レベル
            /// </summary>
            public int level;
            /// <summary>
            /// ポテンシャル
            /// </summary>
            public int potential;
            /// <summary>
            /// レア度
            /// </summary>
            public int rarity;
            /// <summary>
            /// 進化レベル
            /// </summary>
            public int evolution;
            /// <summary>
            /// キャラクター種別
            /// </summary>
            public long charaType;
        }
    }
}
