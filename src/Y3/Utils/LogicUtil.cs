/*
 * Game formulas for cards, accessories and items. Stats follow a shared curve in CalcParamByLevel:
 * the level position is normalised to 0–1, raised to a growth exponent and scaled between the min
 * and max values. HP and attack then add a max-level bonus and a potential multiplier. Level,
 * skill, familiarity and brave-system lookups read tables from MasterDataStore.
 */
using UnityEngine;

namespace Y3.Utils
{
    using Y3.Data;
    using System;
    using System.Linq;
    using static Y3.Deck.DeckConstants;

    public static class LogicUtil
    {
        public static int CalcRequiredEnhacementMoney(int useUdonNum, CardData card, EnhancementItemData item)
        {
            return CalcRequiredEnhacementMoney(useUdonNum, card.level, item.MasterData().cost_coefficient);
        }

        public static int CalcRequiredEnhacementMoney(int useUdonNum, int level, double costCoefficient)
        {
            // The floor is applied per item, before multiplying by the count. Level 10,
            // coefficient 1.5 and 3 items give floor(280×1.5)=420, times 3 = 1260.
            return (int)(Math.Floor((80 + level * 20) * costCoefficient)) * useUdonNum;
        }

        /// <summary>
        /// レベルによるパラメータ算出
        /// </summary>
        public static CardData CalcParamByLevel(int targetLevel, CardData cardData)
        {
            // Works on the clone and returns it even when the level is unchanged. Only hit_point
            // and attack are recomputed.
            CardData card = cardData.Clone();

            if (targetLevel == cardData.level)
            {
                return card;
            }

            var master = card.MasterData();
            var growth = GrowthKind.GetValue(master.growth_kind);

            card.hit_point = CalcHitpointByLevel(targetLevel, master.min_level, master.max_level, master.min_hit_point, master.max_hit_point, growth, cardData.potential, master.level_max_hit_point_bonus, master.potential_hit_point_argument);
            card.attack = CalcAttackByLevel(targetLevel, master.min_level, master.max_level, master.min_attack, master.max_attack, growth, cardData.potential, master.level_max_attack_bonus, master.potential_attack_argument);

            return card;
        }

        /// <summary>
        /// レベルによるHP算出
        /// </summary>
        public static int CalcHitpointByLevel(int targetLevel, int minLevel, int maxLevel, int minValue, int maxValue, float growth, int potential, int levelMaxBonus, float potentialArgument)
        {
            int param = CalcParamByLevel(targetLevel, minLevel, maxLevel, minValue, maxValue, growth);

            // The bonus is added only at or above max level, and before the potential multiplier,
            // so it is scaled too.
            if (targetLevel >= maxLevel)
            {
                param += levelMaxBonus;
            }

            var parameter = param * LogicUtil.CalcPotentialCoefficient(potential, potentialArgument);
            // CeilToInt rounds up: 101 × 1.05 = 106.05 becomes 107.
            return Mathf.CeilToInt((float)parameter);
        }

        /// <summary>
        /// レベルによる攻撃力算出
        /// </summary>
        public static int CalcAttackByLevel(int targetLevel, int minLevel, int maxLevel, int minValue, int maxValue, float growth, int potential, int levelMaxBonus, float potentialArgument)
        {
            int param = CalcParamByLevel(targetLevel, minLevel, maxLevel, minValue, maxValue, growth);

            if (targetLevel >= maxLevel)
            {
                param += levelMaxBonus;
            }

            var parameter = param * LogicUtil.CalcPotentialCoefficient(potential, potentialArgument);
            return Mathf.CeilToInt((float)parameter);
        }

        public static int CalcParamByLevel(int targetLevel, int minLevel, int maxLevel, int minValue, int maxValue, float growth) {
            // Levels outside min–max are clamped to the end values. With min 1, max 51, target 26,
            // values 100–500 and growth 2: rate 0.5, 0.5²=0.25, 0.25×400=100, result 200. The int
            // cast truncates.
            var rate = (float)(targetLevel - minLevel) / (float)(maxLevel - minLevel);
            rate = Mathf.Clamp(rate, 0f, 1f);

            var value = minValue + (int)((maxValue - minValue) * Math.Pow(rate, growth));

            return value;
        }

        // NOTE: 最初の値は、1個目(quantity=1)の価格
        public static int CalcPriceByQuantity(int quantity, int limitQuantity, int firstPrice, int lastPrice, float growth)
        {
            int firstIndex = 1;
            // Quantity 1 gives firstPrice, and any quantity at or past the limit gives lastPrice.
            // With first 100, last 300, limit 5, quantity 3 and growth 1: rate 0.5, so 200. Unlike
            // the stat curve, this rounds.
            var rate = (float)(quantity - firstIndex) / (float)(limitQuantity - firstIndex);
            rate = Mathf.Clamp(rate, 0f, 1f);

            var price = firstPrice + (int)Mathf.Round((float)((lastPrice - firstPrice) * Math.Pow(rate, growth)));

            return price;
        }

        /// <summary>
        /// ポテンシャルによる係数算出
        /// </summary>
        public static double CalcPotentialCoefficient(int potential, float potentialArgument)
        {
            if (potential == 0)
            {
                return 1d;
            }

            // Potential 1 with argument 0.5 gives 2^0.5 ≈ 1.414. Potential 0 always gives exactly
            // 1.
            return Math.Pow(potential + 1, potentialArgument);
        }

        /// <summary>
        /// 絶醒度毎の能力上昇個数
        /// </summary>
        public static int CheckOpenSlotByEvolution(CardData d)
        {
            if (d == null)
            {
                return 0;
            }

            // Returns bit flags. First is always set for a non-null card, and each evolution level
            // from 2 to 4 adds the next slot. Level 3 gives First|Second|Third. A null card gives
            // 0.
            int flag = (int)SlotType.First;

            if (d.evolution_level >= 2)
            {
                flag |= (int)SlotType.Second;
            }

            if (d.evolution_level >= 3)
            {
                flag |= (int)SlotType.Third;
            }

            if (d.evolution_level >= 4)
            {
                flag |= (int)SlotType.Fourth;
            }

            return flag;
        }

        public static bool CheckIsSlotOpen(SlotType slot, int flag)
        {
            // True if any bit of the slot is present in the flag.
            return (((int)slot & flag) > 0);
        }

        public static MasterCardLevelData GetLevelFromExp(int levelCategory, int exp)
        {
            var master = MasterDataStore.GetCardLevelData();
            var list = master.Where(i => i.level_category == levelCategory);
            // Takes the first row in the category's table order whose max_exp reaches exp. If exp
            // is beyond every row, the last row is used. An empty category makes Last throw.
            var hit = list.FirstOrDefault(i => i.max_exp >= exp);

            return hit ?? list.Last();
        }

        public static MasterCardLevelData GetExpFromLevel(int levelCategory, int level)
        {
            var master = MasterDataStore.GetCardLevelData();
            var list = master.Where(i => i.level_category == levelCategory);
            var hit = list.FirstOrDefault(i => i.level == level);

            // Null when the category has no row for that level.
            return hit;
        }

        public static float GetLevelUpProgress(MasterCardLevelData currentLevel, int exp)
        {
            // 1レベルは常に割合分を取得
            if (currentLevel.level == 1)
            {
                return (float)exp / (float)currentLevel.max_exp;
            }

            // A max_exp of -1 marks a level with no next threshold, so its progress shows as full.
            if (currentLevel.max_exp == -1)
            {
                return 1.0f;
            }

            var master = MasterDataStore.GetCardLevelData();
            var list = master.Where(i => i.level_category == currentLevel.level_category);
            var level = list.FirstOrDefault(i => i.level == (currentLevel.level - 1));

            // Progress runs from the previous level's max_exp to this one's. With 100 and 250 and
            // exp 175: 75/150 = 0.5.
            return GetLevelUpProgress(exp, level.max_exp, currentLevel.max_exp);
        }

        public static float GetLevelUpProgress(int exp, int minEXP, int maxEXP)
        {
            // The result is not clamped and can fall outside 0–1.
            return (float)(exp - minEXP) / (float)(maxEXP - minEXP);
        }

        public static string ConvertAgilityRank(int param)
        {
            return Find(CardParameterRankData.AgilityRanks, param);
        }

        public static string ConvertCriticalRank(int param)
        {
            return Find(CardParameterRankData.CriticalRanks, param);
        }

        public static string ConvertWeightRank(int param)
        {
            return Find(CardParameterRankData.WeightRanks, param);
        }

        /// <summary>
        /// Ranges are inclusive and the first match wins. Values below the first range or above the
        /// last take that end's label. A value in a gap between ranges gives an empty string. An
        /// empty array makes data[0] throw.
        /// </summary>
        private static string Find(Tuple<string, int, int>[] data, int param)
        {
            foreach (var i in data)
            {
                if (i.Item2 <= param && param <= i.Item3)
                {
                    return i.Item1;
                }
            }

            // 無理やり1件以上なことで
            if (param < data[0].Item2)
            {
                return data[0].Item1;
            }

            // 無理やり1件以上なことで
            if (param > data.Last().Item3)
            {
                return data.Last().Item1;
            }

            return string.Empty;
        }

        public static CardData GetStatusAfterEvolution(CardData c, MasterCardData m)
        {
            CardData clone = c.Clone();

            var growth = GrowthKind.GetValue(m.growth_kind);
            clone.hit_point = CalcHitpointByLevel(c.level, m.min_level, m.max_level, m.min_hit_point, m.max_hit_point, growth, c.potential, m.level_max_hit_point_bonus, m.potential_hit_point_argument);
            clone.attack = CalcAttackByLevel(c.level, m.min_level, m.max_level, m.min_attack, m.max_attack, growth, c.potential, m.level_max_attack_bonus, m.potential_attack_argument);
            // Weight, critical and agility use the plain curve, without the max-level bonus or the
            // potential multiplier.
            clone.weight = CalcParamByLevel(c.level, m.min_level, m.max_level, m.min_weight, m.max_weight, growth);
            clone.critical = CalcParamByLevel(c.level, m.min_level, m.max_level, m.min_critical, m.max_critical, growth);
            clone.agility = CalcParamByLevel(c.level, m.min_level, m.max_level, m.min_agility, m.max_agility, growth);

            clone.evolution_level = m.evolution_level;

            // A card at 105 whose master value is 100 keeps the +5. A new master value of 150 then
            // gives 155.
            var addSupportPoint = c.support_point - c.MasterData().support_point; // 固有ブレ分を求める
            clone.support_point = m.support_point + addSupportPoint;

            return clone;
        }

        public static int GetBraveCoinAfterEvolution(MasterCardData cardMaster)
        {
            return cardMaster.evolution_reward_brave_coin;
        }

        public static int GetAccessoryCountByEvolution(CardData card)
        {
            // Potential 0 gives 1.
            return card.potential + 1;
        }

        public static int GetBraveCoinByAccessoryEnhacement(AccessoryData d)
        {
            // The accessory argument is not read.
            return 1;  // 現状1固定
        }

        public static float CalcValuePassiveSkill(int level, int max_level, float from, float to)
        {
            var rate = (float)(level - 1) / (float)(max_level - 1);
            // Level 1 gives from and max_level gives to. Mathf.Lerp clamps the rate to 0–1.
            var param = Mathf.Lerp(from, to, rate);
            // From 1.0 to 2.0 at level 5 of 10: 4/9 ≈ 0.444, giving 1.444, cut to 1.4.
            return ToRoundDown(param, 1); // 必要必要に応じて小数点以下2桁などの場合は2を指定する
        }

        public static float ToRoundDown(float val, int digit)
        {
            var n = Mathf.Pow(10.0f, digit);
            // Floor goes toward negative infinity, so -1.25 at one digit becomes -1.3.
            return Mathf.Floor(val * n) / n;
        }

        /// <summary>
        /// レベルによるACCパラメータ算出
        /// </summary>
        public static AccessoryData CalcAccessoryParamByLevel(int targetLevel, AccessoryData data)
        {
            AccessoryData clone = data.Clone();

            if (targetLevel == data.level)
            {
                return clone;
            }

            var master = clone.MasterData();
            // Accessories always use growth kind 3. The curve always starts at level 1 and is read
            // from the current master's max_level.
            var growth = GrowthKind.GetValue(3);

            // アクセサリは強化の時にレベル上限が上がることがある為1/master.max_levelで計算する。
            clone.hit_point = CalcParamByLevel(targetLevel, 1, master.max_level, master.min_hit_point, master.max_hit_point, growth);
            clone.attack = CalcParamByLevel(targetLevel, 1, master.max_level, master.min_attack, master.max_attack, growth);
            clone.cost = CalcParamByLevel(targetLevel, 1, master.max_level, master.min_cost, master.max_cost, growth);

            return clone;
        }

        public static BraveSystemEnhamcementRequireData GetBraveSystemEnhacementRequire(BraveSystemComponentData comp)
        {
            MasterBraveSystemComponentData master = comp.MasterData();
            // Each lookup in the chain returns null as soon as a step finds nothing, so callers
            // must handle null.
            if (master == null) return null;

            var skillList = MasterDataStore.GetBraveSystemSkillByCategory(master.skill_category);
            if (skillList == null) return null;

            var sklMaster = skillList.FirstOrDefault(i => i.level == comp.level);
            if (sklMaster == null) return null;

            var recipeDict = MasterDataStore.GetBraveSystemRecipe(sklMaster.brave_system_component_recipe_id);
            if (recipeDict == null) return null;

            var result = new BraveSystemEnhamcementRequireData();

            // Only the first resource slot of the recipe is copied.
            result.itemIdType = (EvolutionItemData.IDType)recipeDict.resource_1_id;
            result.itemQuantity = recipeDict.resource_1_amount;
            result.cost = recipeDict.cost;

            return result;
        }

        /// <summary>
        /// フレンドの最大数を取る
        /// </summary>
        public static int GetFriendCapacity(int playerLevel) {
            return MasterDataStore.GetUserLevel(playerLevel).max_fellow;
        }

        /// <summary>
        /// プレイヤーのレベルから初期スロット数を参照して結果を取る。
        /// </summary>
        public static int GetDefaultEnhancementItemCapacity(int playerLevel)
        {
            return MasterDataStore.GetUserLevel(playerLevel).enhancement_item_capacity;
        }

        public static float CalcEnchancementChance(EnhancementItemData data,long skillId,int level,int count) {
            var levelCategory = MasterDataStore.GetActiveSkillData(skillId).level_category;
            // Matches both the skill's level category and the requested level.
            var skillLevelParam = MasterDataStore.GetActiveSkillLevelData().Where(arg => arg.level_categoy == levelCategory && arg.level == level).FirstOrDefault();

            // A missing row or a non-positive divisor logs an error and gives 0 instead of
            // dividing.
            if (skillLevelParam == null || skillLevelParam.level_up_param <= 0) {
                Debug.LogError("param not found!");
                return 0;
            }
            double up = (double)data.active_skill_level_potential * count;
            double up_prop = up / skillLevelParam.level_up_param;
            double up_rate = up_prop;

            // Potential 20, count 3 and divisor 120 give 60/120 = 0.5. The value is not capped at
            // 1.
            return (float)up_rate;
        }




        /// <summary>
        /// 好感度のパーセンテージの取る。
        /// </summary>
        public static float GetFamiliarityPercentage(int rank,int familiarity) {
            var max_fami = MasterDataStore.GetFamiliarityLevelData(rank);

            long mMax = max_fami.max_exp;
            long mMin = 0L;

            // The lower bound is the max_exp of rank - 1. At level 1 it is 0.
            if (max_fami.level > 1) {
                var min_fami = MasterDataStore.GetFamiliarityLevelData(rank - 1);

                mMin = min_fami.max_exp;
            }

            // Gives 1 when the range is empty or inverted. Otherwise the fraction of the way
            // through the rank, unclamped.
            if (mMax > mMin) {
                return (float)(familiarity - mMin) / (float)(mMax - mMin);
            }
            return 1f;
        }
    }
}
