namespace Y3.Data
{
    /// <summary>
    /// ブレイブシステム
    /// 強化に必要なデータ
    /// </summary>
    public class BraveSystemEnhamcementRequireData
    {
        /// <summary>
        /// 消費コスト
        /// </summary>
        public int cost;

        /// <summary>
        /// 消費アイテム
        /// </summary>
        public EvolutionItemData.IDType itemIdType;

        /// <summary>
        /// 消費アイテムの数
        /// </summary>
        public int itemQuantity;

        /// <summary>
        /// 恒常強化するのに必要な要件を満たしているか
        /// </summary>
        public bool canEnhance;
    }
}
