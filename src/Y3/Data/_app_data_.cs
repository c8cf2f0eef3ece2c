/*
 * Defines the user card model together with the master records and rank tables it draws on.
 * CardData holds one owned card. Its constructors set master_id and level, then Setparams reads
 * the MasterCardData row through MasterDataStore and either copies its minimum stats or derives
 * them with LogicUtil from level, potential and growth kind. ApplyFriendshipBonus adds familiarity
 * multipliers from a support card on top, and GetEvolutionState checks the recipe against item
 * counts in DataStore. MasterBattleCardData turns its string type fields into battle enums, and
 * CardParameterRankData lazily parses three inline CSV tables into labelled numeric ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Y3.Utils;
using DRAVILOR.Data;

namespace Y3.Data
{
    /// <summary>
    /// Setparams derives the stats from the master row. After any change to level or potential,
    /// UpdateParams or PotentialUp must run so that hit_point, attack and the other stats match.
    /// </summary>
    [Serializable]
    public class CardData : IMasterDataLinkable<CardData, MasterCardData, long>
    {
        /// <summary>
        /// When level equals the master min_level and potential equals this value, Setparams copies
        /// the master minimum stats instead of calculating them.
        /// </summary>
        public const int DEFAULT_POTENTIAL = 0;

        /// <summary>
        /// Defaults to -1, and the constructor that takes only masterId leaves it at that value.
        /// </summary>
        public long id = -1;
        public bool is_leader;
        public long master_id;
        public int level;
        public int exp;
        public int potential;
        /// <summary>
        /// The getter is private, so outside code reads this value through weight, which reads and
        /// writes the same value.
        /// </summary>
        public int footing_point
        {
            private get;
            set;
        }

        public int weight
        {
            get { return footing_point; }
            set { footing_point = value; }
        }

        public int hit_point;
        public int attack;
        public int agility;
        public int evasion;
        public int critical;

        public long leader_skill_id;
        public long active_skill_id;
        public int active_skill_level;

        public int evolution_level;

        public int support_point;
        public int cost;
        public long support_skill_id;
        public int support_skill_level;
        /// <summary>
        /// These multipliers and the support point bonus are set only by ApplyFriendshipBonus;
        /// their neutral values are 1.0, 1.0 and 0.
        /// </summary>
        public double additional_hit_point;
        public double additional_attack;

        public int additional_support_point;

        /// <summary>
        /// The fraction of the way through the current familiarity level and that level's number,
        /// both set by ApplyFriendshipBonus. Both are 0 when there is no support card or no
        /// familiarity record.
        /// </summary>
        public double CurrentFamiliarityPercentage;
        public int FamiliarRank;

        /// <summary>
        /// デフォルト指定コンストラクタ
        /// </summary>
        public CardData()
        {
        }

        /// <summary>
        /// IDとMasterIDと初期レベルを指定するコンストラクタ
        /// </summary>
        /// <param name="id">ユーザーカード上の番号</param>
        /// <param name="masterId">マスターデータ上の番号</param>
        /// <param name="lv">初期レベル(指定しないと最低レベル)</param>
        public CardData(long id, long masterId, int lv = -1)
        {
            this.id = id;
            master_id = masterId;
            // An lv below zero, including the default -1, starts the card at the master min_level.
            // master_id must already be set, because MasterData looks the row up by it.
            level = lv < 0 ? this.MasterData().min_level : lv;
            Setparams();
        }

        /// <summary>
        /// MasterIDを指定して、ユーザーカード上の番号を指定しないコンストラクタ
        /// </summary>
        /// <param name="masterId">マスターデータ上の番号</param>
        public CardData(long masterId)
        {
            // id keeps its initial value of -1 here.
            master_id = masterId;
            level = this.MasterData().min_level;
            Setparams();
        }

        public string PotentialDisplayName()
        {
            // For potential 3 this gives " +3"; zero or a negative value gives an empty string.
            return potential > 0 ? " +" + potential : string.Empty;
        }

        public string AgilityDisplayName() //スピードランクの表示
        {
            return LogicUtil.ConvertAgilityRank(agility);
        }

        public string WeightDisplayName() //体力ランクの表示
        {
            return LogicUtil.ConvertWeightRank(weight);
        }

        public string CriticalDisplayName() //ジャストランクの表示
        {
            return LogicUtil.ConvertCriticalRank(critical);
        }

        //サポートのカードの時のボーナス計算
        public CardData ApplyFriendshipBonus(long? supportCardId)
        {
            // Resets to neutral values first, so a card whose support card or familiarity record
            // is missing keeps no bonus from an earlier call.
            CurrentFamiliarityPercentage = 0;
            FamiliarRank = 0;
            additional_hit_point = 1.0;
            additional_attack = 1.0;
            additional_support_point = 0;

            // When the lookup yields null, the card returns with neutral values. Returning this
            // lets callers chain calls on the same instance.
            var supportCard = DataStore.GetCardData(supportCardId);
            if (supportCard == null)
            {
                return this;
            }

            // Familiarity is looked up by the pair of character ids (this card's and the support
            // card's), not by card ids.
            var familiarityData = DataStore.GetFamiliarData(
                this.MasterData().character_id, supportCard.MasterData().character_id);

            if (familiarityData != null)
            {
                // The record's rank selects the level row, and that row's coefficients and bonus
                // replace the neutral values.
                var familiarityLevelsData = MasterDataStore.GetFamiliarityLevelData(familiarityData.rank);
                additional_hit_point = familiarityLevelsData.hit_point_coefficient;
                additional_attack = familiarityLevelsData.attack_coefficient;
                additional_support_point = familiarityLevelsData.support_point_bonus;

                // pull exp data
                var expMax = (double)familiarityLevelsData.max_exp;
                // Progress runs from the previous level's max_exp (or 0 at level 1) up to this
                // level's max_exp.
                var expMin = 0.0;
                // if not rank one grab rank minus one
                if (familiarityLevelsData.level > 1)
                {
                    // grab lower rank, min exp
                    var lowerFamiliarRankInfo = MasterDataStore.GetFamiliarityLevelData(familiarityData.rank - 1);
                    // The lower bound comes from the row for rank - 1.
                    expMin = (double)lowerFamiliarRankInfo.max_exp;
                }

                // calc precentage complete curernt level
                if (expMax <= expMin)
                {
                    // A range that is empty or inverted counts as complete, which also avoids
                    // dividing by zero.
                    CurrentFamiliarityPercentage = 1;
                }
                else
                {
                    // Example: a lower max_exp of 100, this level's max_exp of 300 and familiarity
                    // of 200 give (200 - 100) / (300 - 100) = 0.5.
                    CurrentFamiliarityPercentage = (familiarityData.familiarity - expMin) / (expMax - expMin);
                }

                FamiliarRank = familiarityLevelsData.level;
               }
            return this;
        }

        //ids
        public long ID()
        {
            return id;
        }

        /// <summary>
        /// Recomputes stats, skills, cost and support point from the master row. The familiarity
        /// fields, the additional_* values and exp are left as they are.
        /// </summary>
        void Setparams()
        {
            MasterCardData data = this.MasterData();
            // Either condition sends the card down the LogicUtil branch. For example, level equal
            // to min_level with potential 1 is still calculated, because potential is passed to
            // the hit point and attack formulas.
            if (level != data.min_level || potential != DEFAULT_POTENTIAL)
            {
                // Hit point and attack also use potential and the level-max bonuses, while weight,
                // agility and critical use only the level range and growth kind.
                hit_point = LogicUtil.CalcHitpointByLevel(level,
                    data.min_level, data.max_level, data.min_hit_point, data.max_hit_point,
                    GrowthKind.GetValue(data.growth_kind),
                    potential, data.level_max_hit_point_bonus, data.potential_hit_point_argument);

                attack = LogicUtil.CalcAttackByLevel(level,
                    data.min_level, data.max_level, data.min_attack, data.max_attack,
                    GrowthKind.GetValue(data.growth_kind),
                    potential, data.level_max_attack_bonus, data.potential_attack_argument);

                // Assigning weight goes through its setter into footing_point.
                weight = LogicUtil.CalcParamByLevel(level, data.min_level, data.max_level, data.min_weight, data.max_weight, GrowthKind.GetValue(data.growth_kind));

                agility = LogicUtil.CalcParamByLevel(level, data.min_level, data.max_level, data.min_agility, data.max_agility, GrowthKind.GetValue(data.growth_kind));

                critical = LogicUtil.CalcParamByLevel(level, data.min_level, data.max_level, data.min_critical, data.max_critical, GrowthKind.GetValue(data.growth_kind));
            }
            else
            {
                // At min level with default potential, the master minimums are used as they are.
                hit_point = data.min_hit_point;
                attack = data.min_attack;
                weight = data.min_weight;
                agility = data.min_agility;
                critical = data.min_critical;
                support_point = data.support_point;
            }

            // Skills, evolution level, cost and support point are set the same way on both
            // branches.
            leader_skill_id = data.leader_skill_id;
            active_skill_id = data.active_skill_id;
            active_skill_level = 1; //コアの場合はダミーデータにしておく
            support_skill_id = data.active_skill_id;
            support_skill_level = 1; //コアの場合はダミーデータにしておく
            evolution_level = data.evolution_level;
            cost = data.cost;
            support_point = data.support_point;
        }

        /// <summary>
        /// 潜在開花した時に更新する
        /// </summary>
        public void PotentialUp()
        {
            // From the default of 0, the increment makes potential non-zero, so Setparams takes
            // the calculated branch even at min level.
            potential++;
            Setparams();
        }

        /// <summary>
        /// 友情ポイントが更新された時にサポートのカードだったらパラメータを再設定する必要がある
        /// </summary>
        public void UpdateParams()
        {
            // Only re-derives values from the master row; friendship bonuses come from
            // ApplyFriendshipBonus, not from here.
            Setparams();
        }

        //masters
        public MasterCardData MasterData()
        {
            // Each call asks MasterDataStore again, and several methods here call this more than
            // once instead of keeping the result.
            return MasterDataStore.GetCardData(master_id);
        }

        /// <summary>
        /// カード単体のマスターデータではなくキャラ情報を取得
        /// </summary>
        /// <returns></returns>
        public MasterCharacterData CharacterData()
        {
            // Goes through the card's master row to its character_id, so two cards of the same
            // character return the same row.
            return MasterDataStore.GetCharacterCardData(this.MasterData().character_id);
        }

        public CardData Clone()
        {
            // Every field is a value type, so the shallow MemberwiseClone gives a fully
            // independent copy.
            return (CardData)MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("id:{0},Lv:{1},Hp:{2},Atk:{3},Weight:{4},Spd:{5},Crt:{6},Exp:{7}, Sp:{8}", id, level, hit_point, attack, weight, agility, critical, exp, support_point);
        }

        /// 改行区切りのToString
        public string ToStringN()
        {
            // Every comma becomes a line break, including the one before " Sp", so that line
            // starts with a space.
            return ToString().Replace(",", "\n");
        }

        /// <summary>
        /// カード進化のバグ修正調査のためのデバッグ
        /// </summary>
        public string ToStringEvoDebug()
        {
            return string.Format("id:{0}, master_id:{1}, evolution_level:{2}, character_id:{3}",
                id, master_id, evolution_level, this.MasterData().character_id);
        }

        public string GetParamInfo()
        {
            return "Card Param : "
            + string.Format("\nid   {0}", id)
            + string.Format("\nmaster_id   {0}", master_id)
            + string.Format("\nlevel   {0}", level)
            + string.Format("\nexp   {0}", exp)
            + string.Format("\nevolution_level   {0}", evolution_level)
            + string.Format("\npotential   {0}", potential)
            + string.Format("\nhit_point   {0}", hit_point)
            + string.Format("\nattack   {0}", attack)
            + string.Format("\nweight   {0}", weight)
            + string.Format("\nagility   {0}", agility)
            + string.Format("\ncritical   {0}", critical)
            + string.Format("\nsupport_point   {0}", support_point)
            + string.Format("\ncost   {0}", cost)
            + string.Format("\nleader_skill_id  {0}", leader_skill_id)
            + string.Format("\nactive_skill_id   {0}", active_skill_id)
            + string.Format("\nactive_skill_level  {0}", active_skill_level)
            + string.Format("\nsupport_skill_id  {0}", support_skill_id)
            + string.Format("\nsupport_skill_level  {0}", support_skill_level);
        }

        /// <summary>
        /// Checks run in this order: a missing recipe, or an evolution_level above the rarity's
        /// IndexEvolution, gives Unavailable; a level below max_level gives Available; otherwise
        /// the owned resources are compared.
        /// </summary>
        public EvolutionState GetEvolutionState()
        {
            var master = MasterDataStore.GetEvolutionRecipe(MasterData().evolution_recipe_id);
            if (master == null)
                return EvolutionState.Unavailable;

            // For an SR card IndexEvolution is 3, so evolution_level 4 gives Unavailable while 3
            // moves on to the next checks.
            if (evolution_level > MasterData().IndexEvolution())
                return EvolutionState.Unavailable;

            if (level < MasterData().max_level)
                return EvolutionState.Available;

            var itemIds = new List<long>
                {
                    master.resource_1_id,
                    master.resource_2_id,
                    master.resource_3_id
                };
            var itemQuantities = new List<int>
                {
                    master.resource_1_amount,
                    master.resource_2_amount,
                    master.resource_3_amount
                };
            // Resource ids missing from DataStore.EvolutionItemData are skipped, not counted as
            // short. The first owned item below its required amount returns Available.
            for (int i = 0; i < itemIds.Count; ++i)
            {
                EvolutionItemData itemData = null;
                if (DataStore.EvolutionItemData.TryGetValue(itemIds[i], out itemData))
                {
                    if (itemData.quantity < itemQuantities[i])
                        return EvolutionState.Available;
                }
            }

            // Reached only at max level, when every resource listed in EvolutionItemData meets its
            // required amount.
            return EvolutionState.AvailableAttention;
        }
    }

    /// <summary>
    /// Holds battle parameters in plain fields; the type names are stored as strings and converted
    /// on each property read.
    /// </summary>
    public class MasterBattleCardData
    {
        public int id;
        public int hp;
        public string chara_type;
        public string attribute_type;
        public int level_up_cost;
        public int heal_once;
        public double radius;
        public double forest_walk_rate;
        public int attack;
        public int object_attack;
        public double attack_radius;
        public double attack_pace;
        public double mass;
        public double long_attack_mass;
        public double move_speed;
        public int defense;
        public double avoid_rate;
        public double hit_rate;
        public double critical_rate;
        public double[] pair_default_ai;
        public double[] pair_switch_ai;
        public double[] pair_frontonly_ai;
        public double[] pair_backonly_ai;

        public Battle.BattleMain.PlayerCharaType CharaType
        {
            get
            {
                Battle.BattleMain.PlayerCharaType n;
                try
                {
                    // Enum.Parse matches member names case-sensitively and also accepts a numeric
                    // string as the underlying value. Null, empty or unknown names throw
                    // ArgumentException or its subclass ArgumentNullException, which the catch
                    // below handles.
                    n = (Battle.BattleMain.PlayerCharaType)Enum.Parse(typeof(Battle.BattleMain.PlayerCharaType), chara_type);
                }
                catch (ArgumentException)
                {
                    // Falls back to YUUNA_YUUKI and logs the bad string, so an unknown name gives
                    // a usable value instead of an exception.
                    n = Battle.BattleMain.PlayerCharaType.YUUNA_YUUKI;
                    UnityEngine.Debug.LogError(chara_type + " is not a member of the DummyPlayerCharaType enum!");
                }
                return n;
            }
        }

        public Battle.BattleMain.AttributeType AttributeType
        {
            get
            {
                Battle.BattleMain.AttributeType n;
                try
                {
                    n = (Battle.BattleMain.AttributeType)Enum.Parse(typeof(Battle.BattleMain.AttributeType), attribute_type);
                }
                catch (ArgumentException)
                {
                    // An unknown attribute name falls back to NONE in the same way.
                    n = Battle.BattleMain.AttributeType.NONE;
                    UnityEngine.Debug.LogError(attribute_type + " is not a member of the AttributeType enum!");
                }
                return n;
            }
        }
    }

    /// <summary>
    /// Maps a row of the cards table. Alongside the raw master columns it offers index and name
    /// helpers and the evolution id scheme used by GetFinalEvolutionId.
    /// </summary>
    [SQLite4Unity3d.Table("cards")]
    [SQLRegisteryAttribute("cards.db")]
    public class MasterCardData : BaseMasterData
    {
        public enum Rarity { Great = 2, Super = 3 }

        /// <summary>
        /// The first GetHomeVoice call fills this cache, and later calls reuse it.
        /// </summary>
        private List<string> home_voice;

        public long image_id { get; set; }
        public long base_card_id { get; set; }
        public long character_id { get; set; }
        public string name { get; set; }

        ///<value>ニックネームだよ</value>
        public string nickname { get; set; }

        public string description;
        public long leader_skill_id { get; set; }
        public long active_skill_id { get; set; }
        public long support_skill_id { get; set; }
        public int attack_type { get; set; }
        public int level_category { get; set; }
        public int growth_kind { get; set; }
        public int min_level { get; set; }
        public int max_level { get; set; }
        public int element { get; set; }
        public int cost { get; set; }
        public int support_point { get; set; }
        public int rarity { get; set; }
        public int min_hit_point { get; set; }
        public int max_hit_point { get; set; }
        public int min_attack { get; set; }
        public int max_attack { get; set; }
        public int min_evasion { get; set; }
        public int max_evasion { get; set; }
        public int min_critical { get; set; }
        public int max_critical { get; set; }
        public int min_agility { get; set; }
        public int max_agility { get; set; }
        public int min_dexterity { get; set; }
        public int max_dexterity { get; set; }
        public int min_weight { get; set; }
        public int max_weight { get; set; }
        public long evolution_recipe_id { get; set; }
        public long evolution_card_id { get; set; }
        public int evolution_level { get; set; }
        public long evolution_reward_accessory_1_id { get; set; }
        public long evolution_reward_accessory_2_id { get; set; }
        public long evolution_reward_accessory_3_id { get; set; }
        public long evolution_reward_accessory_4_id { get; set; }
        public int evolution_reward_brave_coin { get; set; }
        public float potential_hit_point_argument { get; set; }
        public float potential_attack_argument { get; set; }
        public int level_max_hit_point_bonus { get; set; }
        public int level_max_attack_bonus { get; set; }

        public string get_voice { get; set; }
        public string home_voice_01 { get; set; }
        public string home_voice_02 { get; set; }
        public string home_voice_03 { get; set; }
        public string active_skill_voice_id { get; set; }

        public int extra_image_potential { get; set; }
        public long potential_gift_id { get; set; }
        public string potential_gift_text { get; set; }
        public int potential_gift_border { get; set; }

        public List<string> GetHomeVoice()
        {
            if (home_voice == null)
            {
                home_voice = new List<string>();
                var voices = new[] { home_voice_01, home_voice_02, home_voice_03 };
                // All is used only to visit each voice. The lambda always returns true, so all
                // three are checked, and non-empty ids are kept in the order 01, 02, 03.
                voices.All(voice_name =>
                {
                    if (!string.IsNullOrEmpty(voice_name))
                    {
                        home_voice.Add(voice_name);
                    }
                    return true;
                });
            }
            return home_voice;
        }

        public int IndexRarity()
        {
            return ConstsSettings.Rarity2Index((CardRarity)rarity);
        }

        public int IndexElement()
        {
            return ConstsSettings.Element2Index((Element)element);
        }

        public string GetAttackName()
        {
            return ConstsSettings.AttackType2String(attack_type);
        }

        public int IndexEvolution()
        {
            // R maps to 2, SR to 3, SSR to 4 and any other rarity to 1. GetFinalEvolutionId and
            // GetEvolutionState use this value as the highest evolution step.
            switch ((CardRarity)rarity)
            {
                case CardRarity.R: return 2;
                case CardRarity.SR: return 3;
                case CardRarity.SSR: return 4;
                default: return 1;
            }
        }

        /// <summary>
        /// Replaces the last decimal digit of id with IndexEvolution. For example, id 10231 on an
        /// SR card gives "1023" + "3" = 10233, and a one-digit id becomes just the index.
        /// </summary>
        public long GetFinalEvolutionId()
        {
            string strId = id.ToString();
            string cutOff = string.Format("{0}{1}",
                strId.Substring(0, strId.Length - 1),
                IndexEvolution());
            return long.Parse(cutOff);
        }

        public long GetEvolutionRewardAccessoryId()
        {
            // The index is evolution_level - 2. Level 2 gives accessory 1 and level 5 gives
            // accessory 4, while level 1 or 6 falls outside 0 to 3 and returns -1.
            return GetEvolutionRewardAccessoryId(evolution_level - 2);
        }

        public long GetEvolutionRewardAccessoryId(int index)
        {
            switch (index)
            {
                case 0: return evolution_reward_accessory_1_id;
                case 1: return evolution_reward_accessory_2_id;
                case 2: return evolution_reward_accessory_3_id;
                case 3: return evolution_reward_accessory_4_id;
            }
            return -1;
        }

        /// <summary>
        /// Without a nickname, only the character's name is returned. With one, nickname and name
        /// are joined by two spaces, or by a newline when isNewLine is true.
        /// </summary>
        public string GetDetailName(bool isNewLine = false)
        {
            var characterData = MasterDataStore.GetCharacterCardData(character_id);
            string name = characterData.name;
            string detail = name;
            if (!string.IsNullOrEmpty(nickname))
            {
                detail = !isNewLine ? string.Format("{0}  {1}", nickname, name) : string.Format("{0}\n{1}", nickname, name);
            }

            return detail;
        }

        public override string ToString()
        {
    			return string.Format("[MasterCardData: id={0}, base_card_id={1}, character_id={2}, name={3}, leader_skill_id={4}, active_skill_id={5}, support_skill_id={6}, attack_type={7}, level_category={8}, growth_kind={9}, min_level={10}, max_level={11}, element={12}, cost={13}, support_point={14}, rarity={15}, min_hit_point={16}, max_hit_point={17}, min_attack={18}, max_attack={19}, min_evasion={20}, max_evasion={21}, min_critical={22}, max_critical={23}, min_agility={24}, max_agility={25}, min_dexterity={26}, max_dexterity={27}, min_weight={28}, max_weight={29}, evolution_recipe_id={30}, evolution_card_id={31}, evolution_level={32}, evolution_reward_accessory_1_id={33}, evolution_reward_accessory_2_id={34}, evolution_reward_accessory_3_id={35}, evolution_reward_accessory_4_id={36}]", 
          id, base_card_id, character_id, name, leader_skill_id, active_skill_id, support_skill_id, attack_type, level_category, growth_kind, min_level, max_level, element, cost, support_point, rarity, min_hit_point, max_hit_point, min_attack, max_attack, min_evasion, max_evasion, min_critical, max_critical, min_agility, max_agility, min_dexterity, max_dexterity, min_weight, max_weight, evolution_recipe_id, evolution_card_id, evolution_level, evolution_reward_accessory_1_id, evolution_reward_accessory_2_id, evolution_reward_accessory_3_id, evolution_reward_accessory_4_id);
        }

    }

    /// <summary>
    /// Maps card_levels rows, each giving a level within a level_category and the max_exp for that
    /// level.
    /// </summary>
    [SQLRegisteryAttribute("cards.db")]
    [SQLite4Unity3d.Table("card_levels")]
    public class MasterCardLevelData : BaseMasterData
    {
        public int level_category { get; set; }
        public int level { get; set; }
        public int max_exp { get; set; }
    }

    /// <summary>
    /// Maps evolution_recipes rows: three resource ids with their required amounts, which
    /// GetEvolutionState reads.
    /// </summary>
    [SQLite4Unity3d.Table("evolution_recipes")]
    [SQLRegisteryAttribute("cards.db")]
    public class MasterEvolutionRecipe : BaseMasterData
    {
        public int cost { get; set; }
        public long resource_1_id { get; set; }
        public int resource_1_amount { get; set; }
        public long resource_2_id { get; set; }
        public int resource_2_amount { get; set; }
        public long resource_3_id { get; set; }
        public int resource_3_amount { get; set; }
    }

    /// <summary>
    /// Holds three rank tables of label, lower bound and upper bound, each parsed from an inline
    /// CSV constant on first access.
    /// </summary>
    public static class CardParameterRankData
    {
        static Tuple<string, int, int>[] agilityRanks;
        static Tuple<string, int, int>[] criticalRanks;
        static Tuple<string, int, int>[] weightRanks;

        /// <summary>
        /// Each row is label,low,high. Rows run from F- to S+, 21 per table, and each low is one
        /// above the previous high, so the ranges leave no gaps.
        /// </summary>
        const string agilityCSV = "F-,40,43\n"
            + "F,44,47\n"
            + "F+,48,51\n"
            + "E-,52,56\n"
            + "E,57,61\n"
            + "E+,62,67\n"
            + "D-,68,73\n"
            + "D,74,80\n"
            + "D+,81,88\n"
            + "C-,89,96\n"
            + "C,97,105\n"
            + "C+,106,115\n"
            + "B-,116,126\n"
            + "B,127,138\n"
            + "B+,139,151\n"
            + "A-,152,166\n"
            + "A,167,182\n"
            + "A+,183,200\n"
            + "S-,201,220\n"
            + "S,221,242\n"
            + "S+,243,99999";

        const string criticalCsv = "F-,25,28\n"
            + "F,29,33\n"
            + "F+,34,39\n"
            + "E-,40,46\n"
            + "E,47,54\n"
            + "E+,55,63\n"
            + "D-,64,74\n"
            + "D,75,87\n"
            + "D+,88,102\n"
            + "C-,103,120\n"
            + "C,121,141\n"
            + "C+,142,166\n"
            + "B-,167,196\n"
            + "B,197,231\n"
            + "B+,232,272\n"
            + "A-,273,321\n"
            + "A,322,378\n"
            + "A+,379,446\n"
            + "S-,447,526\n"
            + "S,527,620\n"
            + "S+,621,99999";

        const string weightCsv = "F-,50,60\n"
            + "F,61,73\n"
            + "F+,74,89\n"
            + "E-,90,109\n"
            + "E,110,133\n"
            + "E+,134,163\n"
            + "D-,164,199\n"
            + "D,200,244\n"
            + "D+,245,299\n"
            + "C-,300,366\n"
            + "C,367,448\n"
            + "C+,449,549\n"
            + "B-,550,672\n"
            + "B,673,823\n"
            + "B+,824,1008\n"
            + "A-,1009,1235\n"
            + "A,1236,1513\n"
            + "A+,1514,1853\n"
            + "S-,1854,2270\n"
            + "S,2271,2780\n"
            + "S+,2781,99999";

        public static Tuple<string, int, int>[] AgilityRanks
        {
            get
            {
                // The ?? keeps the first parsed array, so each table is parsed once and every
                // caller gets the same array instance.
                agilityRanks = agilityRanks ?? Parse(agilityCSV);
                return agilityRanks;
            }
        }

        public static Tuple<string, int, int>[] CriticalRanks
        {
            get
            {
                criticalRanks = criticalRanks ?? Parse(criticalCsv);
                return criticalRanks;
            }
        }

        public static Tuple<string, int, int>[] WeightRanks
        {
            get
            {
                weightRanks = weightRanks ?? Parse(weightCsv);
                return weightRanks;
            }
        }

        /// <summary>
        /// Splits on newline, then on comma. int.Parse would throw on a malformed field, and the
        /// constants have no trailing newline, so no empty row is produced.
        /// </summary>
        static Tuple<string, int, int>[] Parse(string csv)
        {
            var lines = csv.Split('\n');
            return lines.Select(arg =>
            {
                var ss = arg.Split(',');
                return new Tuple<string, int, int>(ss[0], int.Parse(ss[1]), int.Parse(ss[2]));
            }).ToArray();
        }
    }
}
