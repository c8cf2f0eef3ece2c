/*
 * Holds a player's accessory and links it to its master row through master_id. Both id-taking
 * constructors call Setparams, which reads the master row to set level 1 and the minimum stats,
 * and reads the level table to set the quantity needed for level 2. MasterData and MasterSkillData
 * query the store on every call rather than caching. IsLevelMax and CanEnhancement compare the
 * held quantity against next_quantity.
 */
using System.Linq;
using Y3.Utils;

namespace Y3.Data
{
    public class AccessoryData : IMasterDataLinkable<AccessoryData, MasterAccessoryData, long>
    {
        public int quantity { get; set; }

        public int next_quantity { get; set; }

        /// <summary>
        /// Starts at 0 with the parameterless constructor and is set to -1 by the constructor that
        /// takes only a master id.
        /// </summary>
        public long id = 0L;
        public long master_id;
        public int level;
        public int hit_point;
        public int attack;
        public int cost;
        public int money;
        public int support_skill_id;
        public int support_skill_level;

        // パッシブスキルの初期取得値
        public const int DEFAULT_POTENTIAL = 1;

        public AccessoryData()
        {

        }

        public AccessoryData(long id, long masterId)
        {
            this.id = id;
            Setparams(masterId);
        }

        public AccessoryData(long masterId)
        {
            this.id = -1L;
            Setparams(masterId);
        }

        /// <summary>
        /// アクセサリーがレベル最大かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsLevelMax()
        {
            // Reports max when the master cap is reached or when no further quantity is required.
            // For example, level 3 of max 5 with next_quantity 0 still returns true.
            var isMax = level >= MasterData().max_level;
            var isNextQuantityZero = this.next_quantity == 0;

            return isMax || isNextQuantityZero;
        }

        /// <summary>
        /// ID取得
        /// </summary>
        /// <returns></returns>
        public long ID()
        {
            return this.id;
        }

        /// <summary>
        /// パラメーターセット
        /// </summary>
        /// <param name="masterId"></param>
        private void Setparams(long masterId)
        {
            // This must be assigned first because MasterData looks up the row by master_id.
            master_id = masterId;
            var m = MasterData();
            level = 1;

            hit_point = m.min_hit_point;
            attack = m.min_attack;
            cost = m.min_cost;

            support_skill_level = 1;

            // The level table must hold a row for this rarity at level 2. Without one,
            // FirstOrDefault returns null and reading need_amount throws.
            next_quantity = MasterDataStore.GetAccessoryLevelData()
                .Where(i => i.rarity == (int)m.rarity && i.level == 2).FirstOrDefault().need_amount;

        }

        /// <summary>
        /// レベル上限更新可能かどうか
        /// </summary>
        /// <returns></returns>
        public bool CanEnhancement()
        {
            // With quantity 5 and next_quantity 5 this is true. A next_quantity of 0 always gives
            // false.
            return quantity >= next_quantity && next_quantity != 0;
        }

        /// <summary>
        /// アクセサリーのスキルマスター取得
        /// </summary>
        /// <returns></returns>
        public MasterPassiveSkillData MasterSkillData()
        {
            return Y3.Data.MasterDataStore.GetPassiveSkillData(MasterData().skill_id);
        }

        /// <summary>
        /// アクセサリーのマスター取得
        /// </summary>
        /// <returns></returns>
        public MasterAccessoryData MasterData()
        {
            return Y3.Data.MasterDataStore.GetAccessoryData(master_id);
        }

        public AccessoryData Clone()
        {
            // Every field is a value type, so the shallow copy shares no mutable state with the
            // source.
            return (AccessoryData)this.MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("[AccessoryData: quantity={0}, next_quantity={1}]", quantity, next_quantity);
        }
    }
}
