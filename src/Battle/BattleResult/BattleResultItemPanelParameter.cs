using System.Collections.Generic;

namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面用のパラメーター。
    /// アイテムリスト
    /// </summary>
    public class BattleResultItemPanelParameter
    {
        /// <summary>
        /// シナリオボーナスある
        /// </summary>
        public bool scenarioBonus;
        /// <summary>
        /// スピードボーナスある
        /// </summary>
        public bool speedBonus;
        /// <summary>
        /// 誰1人脱落してない
        /// </summary>
        public bool nodeadBonus;
        /// <summary>
        /// バトル前のユーザーランク
        /// </summary>
        public int prevUserRank;
        /// <summary>
        /// バトル後のユーザーランク
        /// </summary>
        public int nextUserRank;
        /// <summary>
        /// バトルでの獲得経験値
        /// </summary>
        public int addExp;
        /// <summary>
        /// 現在のユーザー経験値
        /// </summary>
        public int currentExp;
        /// <summary>
        /// レベルに必要な経験値
        /// </summary>
        public int totalExp;
        /// <summary>
        /// 獲得マニー
        /// </summary>
        public int addMoney;
        /// <summary>
        /// 所持マニー
        /// </summary>
        public int currentMoney;
        /// <summary>
        /// 獲得アイテム類の情報一覧
        /// </summary>
        public List<ItemInfo> items = new List<ItemInfo>();

        /// <summary>
        /// アイテム情報
        /// </summary>
        public class ItemInfo
        {
            /// <summary>
            /// クリア報酬かどうか
            /// </summary>
            public bool clearItem;
            /// <summary>
            /// アイテムレア(クリア報酬は星)
            /// </summary>
            public int itemRare;
            /// <summary>
            /// 金宝箱フラグ
            /// </summary>
            public bool goldTreatureBox;
            /// <summary>
            /// 筋肉米ID
            /// </summary>
            public long itemId;
            /// <summary>
            /// 筋肉米カテゴリ
            /// </summary>
            public int itemCategory;
            /// <summary>
            /// 筋肉米の数
            /// </summary>
            public int quantity;
            /// <summary>
            /// Shown for debugging; lists every field so a reward row can be identified in logs.
            /// </summary>
            public override string ToString()
            {
                return string.Format("[ItemInfo: itemId={0}, itemCategory={1}, quantity={2}, goldTreatureBox={3}, itemRare={4}, clearItem={5}]", 
                    itemId, itemCategory, quantity, goldTreatureBox, itemRare, clearItem);
            }
        }
    }
}
