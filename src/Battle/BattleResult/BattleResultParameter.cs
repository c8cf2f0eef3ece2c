/*
 * Builds the data the battle result screen shows from the quest transaction response and the deck
 * used in battle. mvpMasterCardId, the bonus_score_* flags and battleRankInfo are read while
 * building, so they count only if set before ParseResaltParam. The build produces the team panel
 * list, the reward item list, the user rank-up steps keyed by the rank before each step, and the
 * first supporter's info. Master data lookups supply card, level, skill and familiarity values
 * that the response lacks.
 */
using System.Collections.Generic;
using System.Linq;
using Y3.Data;

namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面用のパラメーター。
    /// </summary>
    public class BattleResultParameter
    {
        // 情報
        public long mvpMasterCardId;

        public int mvpCharaId;
        public int secondCharaId;
        public int thirdCharaId;
        public int fourthCharaId;
        public int mvpPairCharaId;

        public long mvpCharaImageId;
        public long mvpPairCharaImageId;


        /// <summary>
        /// スコア係数の乗算ONフラグ
        /// 全員無事
        /// </summary>
        public bool bonus_score_no_injury;

        /// <summary>
        /// スコア係数の乗算ONフラグ
        /// ミッション
        /// </summary>
        public bool bonus_score_scenario;

        /// <summary>
        /// スコア係数の乗算ONフラグ
        /// DOPING割合
        /// </summary>
        public bool bonus_score_speed;

        /// <summary>
        /// チームリザルト一覧
        /// </summary>
        public List<BattleResultTeamPanelParameter> teamInfo;
        /// <summary>
        /// アイテム情報
        /// </summary>
        public BattleResultItemPanelParameter itemInfo;
        /// <summary>
        /// ユーザーランクアップ一覧
        /// </summary>
        public Dictionary<int, BattleResultRankupPanelParameter> rankupInfo;
        /// <summary>
        /// 助っ人情報
        /// </summary>
        public BattleResultFriendPanelParameter friendInfo;

        /// <summary>
        /// バトル終了ランク一覧
        /// </summary>
        public Dictionary<long, int> battleRankInfo = new Dictionary<long, int>();

        /// <summary>
        /// 結果を返すクエスト
        /// </summary>
        public StageData quest;

        /// <summary>
        /// バトルリザルトのパラメータを生成する。
        /// </summary>
        /// <param name="stageId">ステージID</param>
        /// <param name="isEvent">イベントステージフラグ、true:イベントクエスト,false:通常クエスト</param>
        /// <param name="battleResult">バトルリザルトのAPIコール結果</param>
        /// <param name="battleDeck">編成パーティー</param>
        public void ParseResaltParam(long stageId, bool isEvent, QuestTransactionBattleInfo battleResult, BattleDeck battleDeck)
        {
            // Public entry point; all the work happens in BuildResaltParam.
            BuildResaltParam(stageId, isEvent, battleResult, battleDeck);
        }

        /// <summary>
        /// バトルリザルト画面用のパラメーターを構築する。
        /// </summary>
        /// <param name="stageId">ステージID</param>
        /// <param name="isEvent">イベントステージフラグ、true:イベントクエスト,false:通常クエスト</param>
        /// <param name="res">バトルリザルトのAPIコールのレスポンス</param>
        /// <param name="battleDeck">バトル時に利用したパーティ情報</param>
        private void BuildResaltParam(long stageId, bool isEvent, QuestTransactionBattleInfo res, BattleDeck battleDeck)
        {
            // The team list reads mvpMasterCardId and battleRankInfo, and MakeItemInfo copies the
            // bonus flags, so those fields are captured at this point.
            this.teamInfo = this.MakeTeamInfo(res, battleDeck);
            this.itemInfo = this.MakeItemInfo(stageId, isEvent, res);
            var rankupInfo = this.MakeRankupInfo(res);
            // Keyed by the rank before each step: a rise from rank 3 to 5 gives keys 3 and 4. Each
            // step uses a different rank, so ToDictionary meets no duplicate key.
            this.rankupInfo = rankupInfo.ToDictionary(k => k.prevLevel, v => v);
            this.friendInfo = this.MakeFriendPanelParam(res);
        }

        /// <summary>
        /// 助っ人情報を生成する。
        /// </summary>
        /// <returns>助っ人情報</returns>
        /// <param name="res">バトルリザルトのAPIコールのレスポンス</param>
        private BattleResultFriendPanelParameter MakeFriendPanelParam(QuestTransactionBattleInfo res)
        {
            // A null or empty supporter array gives a null friendInfo; otherwise only the first
            // supporter is used.
            if (res.supporters == null || res.supporters.Length <= 0)
            {
                return null;
            }
            var sup = res.supporters.First();
            var ret = new BattleResultFriendPanelParameter();
            // user_id arrives as a string and is parsed to a number; long.Parse throws if it is
            // not numeric.
            ret.userId = long.Parse(sup.user_id);
            ret.userName = sup.nickname;
            ret.friend = sup.fellow;
            ret.requestable = sup.requestable;

            // The leader skill name stays empty when the skill id has no master entry.
            var passive = MasterDataStore.GetPassiveSkillData(sup.leader_card.leader_skill_id);
            if (passive != null)
            {
                ret.leaderSkillName = passive.name;
            }
            ret.userRank = sup.level;

            // Master card data supplies the character id and rarity that the response's leader
            // card does not carry.
            var charaInfo = MasterDataStore.GetCardData(sup.leader_card.master_id);
            ret.main = new BattleResultFriendPanelParameter.FriendInfo();
            ret.main.id = sup.leader_card.id;
            ret.main.charaId = sup.leader_card.master_id;
            ret.main.charaType = charaInfo.character_id;
            ret.main.potential = sup.leader_card.potential;
            ret.main.level = sup.leader_card.level;
            ret.main.rarity = charaInfo.rarity;
            ret.main.evolution = sup.leader_card.evolution_level;

            var sub = sup.leader_card.support;
            // The support card is filled only when it exists, has a positive master id and is
            // found in master data; otherwise sub stays null.
            if (sub != null && sub.master_id > 0)
            {
                var subCharaInfo = MasterDataStore.GetCardData(sub.master_id);
                if (subCharaInfo != null)
                {
                    ret.sub = new BattleResultFriendPanelParameter.FriendInfo();
                    ret.sub.id = sub.id;
                    ret.sub.charaId = sub.master_id;
                    ret.sub.charaType = subCharaInfo.character_id;
                    ret.sub.potential = sub.potential;
                    ret.sub.level = sub.level;
                    ret.sub.rarity = subCharaInfo.rarity;
                    ret.sub.evolution = sub.evolution_level;
                }
            }
            return ret;
        }

        /// <summary>
        /// アイテムリスト情報を生成する。
        /// </summary>
        /// <returns>アイテムリスト情報</returns>
        /// <param name="res">バトルリザルトのAPIコールのレスポンス</param>
        private BattleResultItemPanelParameter MakeItemInfo(long stageId, bool isEvent, QuestTransactionBattleInfo res)
        {

            var ret = new BattleResultItemPanelParameter();
            ret.scenarioBonus = this.bonus_score_scenario;
            ret.speedBonus = this.bonus_score_speed;
            ret.nodeadBonus = this.bonus_score_no_injury;
            ret.prevUserRank = res.user.before_level;
            ret.nextUserRank = res.user.level;
            // The exp bar spans the current rank: from the previous rank's max_exp up to this
            // rank's max_exp. For example, if rank 4 ends at 1000 and rank 5 at 1600, totalExp at
            // rank 5 is 600; rank 1 starts from 0.
            var prevExp = res.user.level == 1 ? 0 : MasterDataStore.GetUserLevel(res.user.level - 1).max_exp;
            var nextExp = MasterDataStore.GetUserLevel(res.user.level).max_exp;
            // Gained exp and money are the response's after values minus its before values.
            ret.addExp = res.user.exp - res.user.before_exp;
            ret.currentExp = res.user.exp;
            ret.totalExp = (int)(nextExp - prevExp);
            ret.addMoney = res.user.money - res.user.before_money;
            ret.currentMoney = res.user.money;

            var stage = MasterDataStore.GetStageData(stageId, isEvent);

            // Score (clear) rewards are listed first, in ascending score_number order, and are
            // marked as clear items with the score number stored as star rarity; discarded entries
            // are skipped.
            var scoreRewardsList = res.score_rewards.OrderBy(e => e.score_number);
            foreach (var scoreReward in scoreRewardsList)
            {
                if (scoreReward.discarded)
                {
                    continue;
                }

                BattleResultItemPanelParameter.ItemInfo item = MakeItemInfo(
                    scoreReward.item_master_id,
                    scoreReward.item_category,
                    scoreReward.quantity,
                    scoreReward.drop_box_type,
                    true,
                    scoreReward.score_number
                );

                ret.items.Add(item);
            }

            // Drop rewards follow, ordered by drop_box_type from high to low; they are not clear
            // items and keep rarity 0, and discarded ones are skipped.
            var dropRewardsList = res.drop_rewards.OrderByDescending(e => e.drop_box_type);
            foreach (var dropRaward in dropRewardsList)
            {
                if (dropRaward.discarded)
                {
                    continue;
                }

                var item = MakeItemInfo(
                    dropRaward.item_master_id,
                    dropRaward.item_category,
                    dropRaward.quantity,
                    dropRaward.drop_box_type
                );

                ret.items.Add(item);
            }
            return ret;
        }

        private BattleResultItemPanelParameter.ItemInfo MakeItemInfo(
            long itemId,
            int categoryId,
            int quantity,
            int dropBoxType,
            bool isScoreReward = false,
            int star = 0)
        {
            var item = new BattleResultItemPanelParameter.ItemInfo();
            item.itemId = itemId;
            item.itemCategory = categoryId;
            item.quantity = quantity;
            // Only the Gold drop box type sets the gold flag.
            item.goldTreatureBox = dropBoxType == (int)DropBoxType.Gold;
            item.clearItem = isScoreReward;
            item.itemRare = star;
            return item;
        }

        /// <summary>
        /// ユーザーランクアップリスト情報を生成する。
        /// </summary>
        /// <returns>ユーザーランクアップリスト情報</returns>
        /// <param name="res">バトルリザルトのAPIコールのレスポンス</param>
        private List<BattleResultRankupPanelParameter> MakeRankupInfo(QuestTransactionBattleInfo res)
        {
            var ret = new List<BattleResultRankupPanelParameter>();
            // One entry per rank gained: before 3 and after 5 gives 3→4 and 4→5. When the rank is
            // unchanged the loop does not run and the list is empty.
            for (int i = res.user.before_level; i < res.user.level; i++)
            {
                var r = new BattleResultRankupPanelParameter();
                r.prevLevel = i;
                r.nextLevel = i + 1;

                // Caps for stamina, followers and item capacity at both ends of the step come from
                // user level master data.
                var prev = MasterDataStore.GetUserLevel(r.prevLevel);
                var next = MasterDataStore.GetUserLevel(r.nextLevel);

                r.prevStamina = prev.max_stamina;
                r.nextStamina = next.max_stamina;

                r.prevFriend = prev.max_fellow;
                r.nextFriend = next.max_fellow;

                r.prevUdon = prev.enhancement_item_capacity;
                r.nextUdon = next.enhancement_item_capacity;

                ret.Add(r);
            }
            return ret;
        }

        /// <summary>
        /// チームリザルトリスト情報を生成する。
        /// </summary>
        /// <returns>チームリザルトリスト情報</returns>
        /// <param name="res">バトルリザルトのAPIコールのレスポンス</param>
        /// <param name="battleDeck">バトルに利用したパーティ情報</param>
        private List<BattleResultTeamPanelParameter> MakeTeamInfo(QuestTransactionBattleInfo res, BattleDeck battleDeck)
        {
            var ret = new List<BattleResultTeamPanelParameter>();
            // One panel per card in the response deck, in response order; the card's position in
            // the party comes separately from battleDeck.
            foreach (var r in res.deck.cards)
            {
                // 一体分にかかるデータを生成
                var param = new BattleResultTeamPanelParameter();
                var charaInfo = MasterDataStore.GetCardData(r.master_id);
                // MVP is decided by master card id, so any card whose master id equals
                // mvpMasterCardId is flagged.
                param.isMVP = (this.mvpMasterCardId == r.master_id);
                // Cards with no entry in battleRankInfo default to rank 1.
                param.battleRank = battleRankInfo.ContainsKey(r.id) ? battleRankInfo[r.id] : 1;
                // The familiarity display starts disabled and is enabled only when an unused
                // familiarity entry is found below.
                param.relationDisable = true;
                param.order = this.GetOrderInTeam(battleDeck, r.id);
                param.main = new BattleResultCharaParameter();
                // main.id holds the card's master id, not the response card id r.id.
                param.main.id = r.master_id;
                param.main.charaId = charaInfo.character_id;
                param.main.prevLevel = r.before_level;
                param.main.currentLevel = r.level;
                param.main.maxLevel = charaInfo.max_level;
                param.main.addExp = r.exp - r.before_exp;
                param.main.currentExp = r.exp;
                param.main.levelCategory = charaInfo.level_category;
                
                // サポートカードが存在するなら関連情報を更新
                if (r.support != null && r.support.master_id > 0)
                {
                    var suportCharaInfo = MasterDataStore.GetCardData(r.support.master_id);
                    // キャラ間の関連情報を取得(摸擬戦かつ対象レスポンスに入っていれば、IDチェックははじく)
                    var relation = res.FindFamiliar(charaInfo.character_id, suportCharaInfo.character_id);
                    // Setting isUsed marks the entry as consumed, so a pair's familiarity is shown
                    // on at most one card even if several cards share the same character pair.
                    if (relation != null && !relation.isUsed)
                    {
                        // Level data for the new rank is preferred; when that rank has no entry,
                        // the rank before the battle supplies the exp total.
                        var famiLv = MasterDataStore.GetFamiliarityLevelData(relation.rank);
                        if (famiLv == null)
                        {
                            famiLv = MasterDataStore.GetFamiliarityLevelData(relation.before_rank);
                        }

                        param.relationDisable = false;
                        param.relationPrevLevel = relation.before_rank;
                        param.relationLevel = relation.rank;
                        param.relationExpTotal = famiLv.max_exp;
                        param.relationCurrentExp = relation.familiarity;
                        // Gained familiarity is after minus before; relationExpTotal comes from
                        // the max_exp of the level data chosen above.
                        param.relationAddExp = relation.familiarity - relation.before_familiarity;
                        relation.isUsed = true;
                    }
                    param.sub = new BattleResultCharaParameter();
                    param.sub.id = r.support.master_id;
                    param.sub.charaId = suportCharaInfo.character_id;
                    param.sub.currentLevel = r.support.level;
                    param.sub.prevLevel = r.support.before_level;
                    param.sub.maxLevel = suportCharaInfo.max_level;
                    param.sub.addExp = r.support.exp - r.support.before_exp;
                    param.sub.currentExp = r.support.exp;
                    param.sub.levelCategory = suportCharaInfo.level_category;
                }
                ret.Add(param);
            }
            return ret;
        }

        /// <summary>
        /// バトルに利用したパーティ情報から指定IDのオーダーを返却する。
        /// </summary>
        /// <returns>バトルに利用した情報</returns>
        /// <param name="battleDeck">バトルに利用したパーティ情報</param>
        /// <param name="id">戦士のId</param>
        private int GetOrderInTeam(BattleDeck battleDeck, long id)
        {
            // Matches on the response card id; a card not found in the deck gets order 0.
            var team = battleDeck.cards.Where(d => d.id == id).FirstOrDefault();
            if (team != null)
            {
                return team.order;
            }
            return 0;
        }

        /// <summary>
        /// キャラクターランク、レベルからの獲得経験値を返却する。
        /// </summary>
        /// <returns>獲得経験値</returns>
        /// <param name="category">キャラクターカテゴリ</param>
        /// <param name="beforeLevel">レベル前のランク</param>
        /// <param name="nextLevel">レベル後のランク</param>
        private int NextLevelExp(int category, int beforeLevel, int nextLevel)
        {
            // Exp between two card levels of one level category is the difference of their
            // max_exp, e.g. 500 at level 10 and 800 at level 11 gives 300. First throws when
            // either level has no entry.
            var before = MasterDataStore.GetCardLevelData().Where(
                c => c.level_category == category
                && c.level == beforeLevel).First();
            var next = MasterDataStore.GetCardLevelData().Where(
                c => c.level_category == category
                && c.level == nextLevel).First();
            return next.max_exp - before.max_exp;
        }
    }
}
