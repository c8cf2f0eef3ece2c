/*
 * Tracks buffs, debuffs and ailments on one battle object and answers queries that combine them.
 * Parts live in four lists: timed entries that carry an end time and are pruned each frame in
 * Update, plus area, zone and passive lists that change only through explicit add and remove
 * calls. Every add or remove raises two change flags, which separate consumers clear on their own.
 * Status queries read the add, mul or coef status of each part and combine one stat across all
 * four lists by summing or multiplying; ailment queries match on each part's ailment type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Battle;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// バフ/デバフを管理する
    /// </summary>
    public class StatusManager : MonoBehaviour
    {
        /// <summary>
        /// Pairs a part with its absolute expiry time, computed once at construction as the current
        /// battle time plus the part's effectTime; for example, a part added at 10 with effectTime
        /// 5 gets EndTime 15.
        /// </summary>
        [Serializable]
        public class BuffSet
        {
            public float EndTime;
            public SkillPartInfo part;
            public BuffSet(SkillPartInfo i)
            {
                EndTime = GameTime.BattleTime + i.effectTime;
                part = i;
            }
        };
        /// <summary>
        /// Timed parts; only this list expires on its own.
        /// </summary>
        private List<StatusManager.BuffSet> buffSet = new List<StatusManager.BuffSet>();
        /// <summary>
        /// The passive, area and zone lists hold parts with no expiry; each part stays until its
        /// matching Remove call.
        /// </summary>
        private List<SkillPartInfo> passiveBuff = new List<SkillPartInfo>();
        private List<SkillPartInfo> areaBuffPart = new List<SkillPartInfo>();
        private List<SkillPartInfo> zoonBuffPart = new List<SkillPartInfo>();
        private BattleObject ownerObj;

        private bool isPlayer;

        /// <summary>
        /// ステータスが更新された時ののフラグ
        /// </summary>
        public bool NowUpdateIcon { get; private set; }

        /// <summary>
        /// ステータスが更新された時ののフラグ
        /// </summary>
        public bool NowUpdateEffect { get; private set; }

        void Awake()
        {
            // Needs a BattleObject on the same GameObject; isPlayer is true for PlayerChara or
            // PlayerPair.
            ownerObj = this.GetComponent<BattleObject>();
            isPlayer = (ownerObj is PlayerChara || ownerObj is PlayerPair);
            SetNowUpdateStatusFlg(false);
        }

        void Update()
        {
            if (buffSet.Count <= 0)
                return;
            // An entry is removed on the first frame whose battle time is strictly past EndTime,
            // so with EndTime 15 it is still active at exactly 15. The matches are copied to a
            // list first because buffSet changes while they are removed.
            var removeList = buffSet.Where(e => e.EndTime < GameTime.BattleTime).ToList();
            for (int i = 0; i < removeList.Count; ++i)
            {
                var item = removeList[i];
                buffSet.Remove(item);           
            }
            // Flags are raised only when something actually expired, so idle frames leave them
            // untouched.
            if (removeList.Count > 0)
            {
                SetNowUpdateStatusFlg(true);
            }
        }

        /// <summary>
        /// Builds a text listing of timed entries with id, name and remaining seconds, and logs
        /// each line too; area, zone and passive parts are not included.
        /// </summary>
        public string GetBuffList()
        {
            string list = string.Empty;
            foreach (var i in buffSet)
            {
                if (i != null)
                {
                    string s = string.Format("  [{0}:{1}] remine: {2}\n", i.part.id, i.part.name, i.EndTime - GameTime.BattleTime);
                    Debug.Log(s);
                    list += s;
                }
            }
            return list;
        }

        /// <summary>
        /// フラグ切替
        /// </summary>
        /// <param name="flg"></param>
        void SetNowUpdateStatusFlg(bool flg)
        {
            // Both flags always move together here. The separate Clear methods let the icon
            // consumer and the effect consumer each reset only its own flag, so each one sees a
            // change once.
            NowUpdateIcon = flg;
            NowUpdateEffect = flg;
        }

        public void ClearNowUpdateIconFlg()
        {
            NowUpdateIcon = false;
        }
        public void ClearNowUpdateEffectFlg()
        {
            NowUpdateEffect = false;
        }

        /// <summary>
        /// バフを直接足す
        /// </summary>
        /// <param name="part"></param>
        public void AddBuffPart(SkillPartInfo part)
        {
            // The same part may be added several times; each call makes its own entry with its own
            // expiry.
            Debug.Log("AddBuffPart:" + part.id);
            buffSet.Add(new BuffSet(part));
            SetNowUpdateStatusFlg(true);
        }

        public void RemoveBuffPart(SkillPartInfo part)
        {
            // Removes every timed entry whose part compares equal, whatever its remaining time,
            // and raises the flags even if nothing matched.
            buffSet.RemoveAll(e => e.part == part);
            SetNowUpdateStatusFlg(true);
        }

        public void AddZoneBuffPart(SkillPartInfo part)
        {
            zoonBuffPart.Add(part);
            SetNowUpdateStatusFlg(true);
        }

        public void RemoveZoonBuffPart(SkillPartInfo part)
        {
            // List.Remove drops only the first match, so a part added twice to the zone, area or
            // passive list needs two removes.
            zoonBuffPart.Remove(part);
            SetNowUpdateStatusFlg(true);
        }

        public void AddAreaBuffPart(SkillPartInfo part)
        {
            areaBuffPart.Add(part);
            SetNowUpdateStatusFlg(true);
        }

        public void RemoveAreaBuffPart(SkillPartInfo part)
        {
            areaBuffPart.Remove(part);
            SetNowUpdateStatusFlg(true);
        }

        public void AddPassiveBuffPart(SkillPartInfo part)
        {
            passiveBuff.Add(part);
            SetNowUpdateStatusFlg(true);
        }

        public void RemovePassiveBuff(SkillPartInfo part)
        {
            passiveBuff.Remove(part);
            SetNowUpdateStatusFlg(true);
        }

        /// <summary>
        /// ステータスを取る（加算）
        /// </summary>
        /// <param name="buffStatus"></param>
        /// <returns></returns>
        public float GetAddStatus(BuffStatus buffStatus)
        {
            // Sums the addStatus value of the chosen stat over all four lists; with no buffs the
            // result is 0.
            var after = 0f;
            // The timed list is projected to its parts so all four lists can use the same helper;
            // this copy is made on every call.
            var buffSetList = buffSet.Select(e => e.part).ToList();
            after += GetStatus(buffStatus, buffSetList, CheckType.Add);
            after += GetStatus(buffStatus, areaBuffPart, CheckType.Add);
            after += GetStatus(buffStatus, zoonBuffPart, CheckType.Add);
            after += GetStatus(buffStatus, passiveBuff, CheckType.Add);
            return after;
        }

        /// <summary>
        /// ステータスを取る（乗算）
        /// </summary>
        /// <param name="buffStatus"></param>
        /// <returns></returns>
        public float GetMulStatus(BuffStatus buffStatus)
        {
            // Starts from 1 and multiplies in each list's product; a list with no matching value
            // yields 1 and leaves the result unchanged.
            var after = 1.0f;
            var buffSetList = buffSet.Select(e => e.part).ToList();
            var temp = 0f;
            temp = GetStatusMul(buffStatus, buffSetList, CheckType.Mul);
            after = temp == 0f ? after : after * temp;
            temp = GetStatusMul(buffStatus, areaBuffPart, CheckType.Mul);
            after = temp == 0f ? after : after * temp;
            temp = GetStatusMul(buffStatus, zoonBuffPart, CheckType.Mul);
            after = temp == 0f ? after : after * temp;
            temp = GetStatusMul(buffStatus, passiveBuff, CheckType.Mul);
            after = temp == 0f ? after : after * temp;
            // The sign is dropped at the end. Example: timed mul attack 1.2 and passive mul attack
            // 0.5 give 1.2 × 0.5 = 0.6, and a single value of -2 gives 2.
            after = Mathf.Abs(after);
            return after;
        }

        public float GetCoefAddStatus(BuffStatus buffStatus)
        {
            // Same sum as GetAddStatus, but over each part's coefStatus.
            var after = 0f;
            var buffSetList = buffSet.Select(e => e.part).ToList();
            after += GetStatus(buffStatus, buffSetList, CheckType.Coef);
            after += GetStatus(buffStatus, areaBuffPart, CheckType.Coef);
            after += GetStatus(buffStatus, zoonBuffPart, CheckType.Coef);
            after += GetStatus(buffStatus, passiveBuff, CheckType.Coef);
            return after;
        }

        /// <summary>
        /// Chooses which of a part's three status objects a helper reads.
        /// </summary>
        private enum CheckType
        {
            Add,
            Mul,
            Coef,
        }

        /// <summary>
        /// Sums one stat from the chosen status of each part. Parts whose chosen status is null add
        /// nothing, and a BuffStatus not in the switch adds 0.
        /// </summary>
        private float GetStatus(BuffStatus buffStatus, List<SkillPartInfo> buffs, CheckType checkType)
        {
            var after = 0f;

            for (int i = 0; i < buffs.Count; ++i)
            {
                var part = buffs[i];

                BattleObjectStatus checkStatus = null;
                switch (checkType)
                {
                    case CheckType.Add:
                        {
                            checkStatus = part.addStatus;
                        }
                        break;
                    case CheckType.Mul:
                        {
                            checkStatus = part.mulStatus;
                        }
                        break;
                    case CheckType.Coef:
                        {
                            checkStatus = part.coefStatus;
                        }
                        break;
                }
                if (checkStatus == null)
                {
                    continue;
                }

                switch (buffStatus)
                {
                    case BuffStatus.Attack:
                        {
                            after += checkStatus.attack;
                        }
                        break;
                    case BuffStatus.Defense:
                        {
                            after += checkStatus.defense;
                        }
                        break;
                    case BuffStatus.MaxHp:
                        {
                            after += checkStatus.maxHp;
                        }
                        break;
                    case BuffStatus.MoveSpeed:
                        {
                            after += checkStatus.moveSpeed;
                        }
                        break;
                    case BuffStatus.Critical:
                        {
                            after += checkStatus.criticalRate;
                        }
                        break;
                    case BuffStatus.Footing:
                        {
                            after += checkStatus.footing;
                        }
                        break;
                    case BuffStatus.AttackPace:
                        {
                            after += checkStatus.attackPace;
                        }
                        break;
                }
            }
            return after;
        }

        /// <summary>
        /// Multiplies one stat across the parts, starting at 1. A zero value counts as unset and is
        /// skipped instead of zeroing the product, so values 2, 0 and 1.5 give 3.
        /// </summary>
        private float GetStatusMul(BuffStatus buffStatus, List<SkillPartInfo> buffs, CheckType checkType)
        {
            var after = 1.0f;

            for (int i = 0; i < buffs.Count; ++i)
            {
                var part = buffs[i];

                BattleObjectStatus checkStatus = null;
                switch (checkType)
                {
                    case CheckType.Add:
                        {
                            checkStatus = part.addStatus;
                        }
                        break;
                    case CheckType.Mul:
                        {
                            checkStatus = part.mulStatus;
                        }
                        break;
                    case CheckType.Coef:
                        {
                            checkStatus = part.coefStatus;
                        }
                        break;
                }
                if (checkStatus == null)
                {
                    continue;
                }

                switch (buffStatus)
                {
                    case BuffStatus.Attack:
                        {
                            after = (checkStatus.attack == 0) ? after : (after * checkStatus.attack);
                        }
                        break;
                    case BuffStatus.Defense:
                        {
                            after = (checkStatus.defense == 0) ? after : (after* checkStatus.defense);
                        }
                        break;
                    case BuffStatus.MaxHp:
                        {
                            after = (checkStatus.maxHp == 0) ? after : (after * checkStatus.maxHp);
                        }
                        break;
                    case BuffStatus.MoveSpeed:
                        {
                            after = (checkStatus.moveSpeed == 0) ? after : (after * checkStatus.moveSpeed);
                        }
                        break;
                    case BuffStatus.Critical:
                        {
                            after = (checkStatus.criticalRate == 0) ? after : (after * checkStatus.criticalRate);
                        }
                        break;
                    case BuffStatus.Footing:
                        {
                            after = (checkStatus.footing == 0) ? after : (after * checkStatus.footing);
                        }
                        break;
                    case BuffStatus.AttackPace:
                        {
                            after = (checkStatus.attackPace == 0) ? after : (after * checkStatus.attackPace);
                        }
                        break;
                }
            }
            return after;
        }
        /// <summary>
        /// 対象属性が含めがあるかどうかチェック
        /// </summary>
        /// <param name="buffStatus">対象属性</param>
        /// <param name="isCheckUp">プラス補正化どうか</param>
        /// <returns></returns>
        public bool IsBuffStatusExist(BuffStatus buffStatus, bool isCheckUp)
        {
            // Checks all twelve combinations of list and status kind; || stops at the first one
            // that finds a match.
            var buffSetList = buffSet.Select(e => e.part).ToList();
            return (IsBuffStatusExist(buffStatus, isCheckUp, buffSetList, CheckType.Add)
                 || IsBuffStatusExist(buffStatus, isCheckUp, buffSetList, CheckType.Mul)
                 || IsBuffStatusExist(buffStatus, isCheckUp, buffSetList, CheckType.Coef)
                 || IsBuffStatusExist(buffStatus, isCheckUp, areaBuffPart, CheckType.Add)
                 || IsBuffStatusExist(buffStatus, isCheckUp, areaBuffPart, CheckType.Mul)
                 || IsBuffStatusExist(buffStatus, isCheckUp, areaBuffPart, CheckType.Coef)
                 || IsBuffStatusExist(buffStatus, isCheckUp, zoonBuffPart, CheckType.Add)
                 || IsBuffStatusExist(buffStatus, isCheckUp, zoonBuffPart, CheckType.Mul)
                 || IsBuffStatusExist(buffStatus, isCheckUp, zoonBuffPart, CheckType.Coef)
                 || IsBuffStatusExist(buffStatus, isCheckUp, passiveBuff, CheckType.Add)
                 || IsBuffStatusExist(buffStatus, isCheckUp, passiveBuff, CheckType.Mul)
                 || IsBuffStatusExist(buffStatus, isCheckUp, passiveBuff, CheckType.Coef));
        }

        /// <summary>
        /// Returns true at the first part whose chosen stat is above 0 when isCheckUp is set, or
        /// below 0 when it is not; zero never matches. The sign test applies to mul and coef values
        /// too, so a mul value of 0.5 counts as up.
        /// </summary>
        private bool IsBuffStatusExist(BuffStatus buffStatus, bool isCheckUp, List<SkillPartInfo> buffs, CheckType checkType)
        {
            var ret = false;

            for (int i = 0; i < buffs.Count; ++i)
            {
                var part = buffs[i];

                BattleObjectStatus checkStatus = null;
                switch (checkType)
                {
                    case CheckType.Add:
                        {
                            checkStatus = part.addStatus;
                        }
                        break;
                    case CheckType.Mul:
                        {
                            checkStatus = part.mulStatus;
                        }
                        break;
                    case CheckType.Coef:
                        {
                            checkStatus = part.coefStatus;
                        }
                        break;
                }
                if (checkStatus == null)
                {
                    continue;
                }

                var b = 0f;
                switch (buffStatus)
                {
                    case BuffStatus.Attack:
                        {
                            b = checkStatus.attack;
                        }
                        break;
                    case BuffStatus.Defense:
                        {
                            b = checkStatus.defense;
                        }
                        break;
                    case BuffStatus.MaxHp:
                        {
                            b = checkStatus.maxHp;
                        }
                        break;
                    case BuffStatus.MoveSpeed:
                        {
                            b = checkStatus.moveSpeed;
                        }
                        break;
                    case BuffStatus.Critical:
                        {
                            b = checkStatus.criticalRate;
                        }
                        break;
                    case BuffStatus.Footing:
                        {
                            b = checkStatus.footing;
                        }
                        break;
                    case BuffStatus.AttackPace:
                        {
                            b = checkStatus.attackPace;
                        }
                        break;
                }

                if (isCheckUp && b > 0f)
                {
                   ret = true;
                }
                if (!isCheckUp && b < 0)
                {
                    ret = true;
                }
                if (ret)
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 対象異常状態が含めがあるかどうかチェック
        /// </summary>
        /// <param name="ailmentType"></param>
        /// <returns></returns>
        public bool IsAilStatusExist(AilmentType ailmentType)
        {
            // True when any part in the four lists has an ailment of this type.
            var buffSetList = buffSet.Select(e => e.part).ToList();
            return (IsAilStatusExist(ailmentType, buffSetList)
                 || IsAilStatusExist(ailmentType, areaBuffPart)
                 || IsAilStatusExist(ailmentType, zoonBuffPart)
                 || IsAilStatusExist(ailmentType, passiveBuff));
        }

        /// <summary>
        /// Parts with a null ailment never match. If such a part's buffAilmentType equals the
        /// requested type, a warning is logged and the search goes on.
        /// </summary>
        private bool IsAilStatusExist(AilmentType ailmentType, List<SkillPartInfo> buffs)
        {
            var ret = false;

            for (int i = 0; i < buffs.Count; ++i)
            {
                var part = buffs[i];
                var ail = part.ailment;
                if (ail == null)
                {
                    if (part.buffAilmentType == ailmentType) //ailmentTypeが正しく入っていなかった
                    {
                        Debug.LogWarning("Select Buff Type Error:" + part.buffType + " ailmentType=" + ailmentType);
                    }
                }
                else
                {
                    if (ail.type != ailmentType)
                    {
                        continue;
                    }
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 異常状態を取る
        /// </summary>
        /// <param name="ailmentType"></param>
        /// <returns></returns>
        public float GetAilmentStatus(AilmentType ailmentType)
        {
            // Adds up GetAilment over the four lists, so the same part held in two lists counts
            // twice.
            var after = 0f;
            var buffSetList = buffSet.Select(e => e.part).ToList();
            after += GetAilment(ailmentType, buffSetList);
            after += GetAilment(ailmentType, areaBuffPart);
            after += GetAilment(ailmentType, zoonBuffPart);
            after += GetAilment(ailmentType, passiveBuff);
            return after;
        }

        public List<SkillPartInfo> GetAilmentStatusSkillPartInfo(AilmentType ailmentType)
        {
            // Returns every part from all four lists in the order timed, area, zone, passive;
            // ailmentType is not used to filter them.
            var res = new List<SkillPartInfo>();
            var buffSetList = buffSet.Select(e => e.part).ToList();
            buffSetList.ForEach(e => { res.Add(e); });
            areaBuffPart.ForEach(e => { res.Add(e); });
            zoonBuffPart.ForEach(e => { res.Add(e); });
            passiveBuff.ForEach(e => { res.Add(e); });
            return res;
        }

        /// <summary>
        /// Sums part.attack over parts whose ailment type matches. Every branch of the switch adds
        /// the same value, so the result is computed the same way for any type. Two POISON parts
        /// with attack 3 and 4 give 7.
        /// </summary>
        private float GetAilment(AilmentType ailmentType, List<SkillPartInfo> buffs)
        {
            var after = 0f;
            for (int i = 0; i < buffs.Count; ++i)
            {
                var part = buffs[i];
                var ail = part.ailment;
                if (ail == null)
                {
                    continue;
                }

                if (ail.type != ailmentType)
                {
                    continue;
                }
                switch (ailmentType)
                {
                    case AilmentType.LEVEL_UP_EXP_DOWN:
                    case AilmentType.ACTIVE_SKILL_EXP_DOWN:
                    case AilmentType.POISON:
                    case AilmentType.STAN:
                    case AilmentType.ANGER:
                    case AilmentType.DARK:
                    case AilmentType.DOWN_TIME_UP:
                    case AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK:
                    case AilmentType.ACTIVE_SKILL_PLUS_STAN:
                    case AilmentType.CRITICAL_PLUS_KNOCKBACK:
                    case AilmentType.CRITICAL_PLUS_STAN:
                        {
                            after += part.attack;
                        }
                        break;
                    case AilmentType.EXP_BOOST:
                        {
                            after += part.attack;
                        }
                        break;
                    default:
                        {
                            after += part.attack;
                        }
                        break;
                }
            }
            return after;
        }

        /// <summary>
        /// 異常状態の数を取る
        /// </summary>
        /// <param name="ailmentType"></param>
        /// <returns></returns>
        public int GetAilmentStatusCount(AilmentType ailmentType)
        {
            // Counts matching parts across the four lists, so a part added twice counts twice.
            var after = 0;
            var buffSetList = buffSet.Select(e => e.part).ToList();
            after += GetAilmentCount(ailmentType, buffSetList);
            after += GetAilmentCount(ailmentType, areaBuffPart);
            after += GetAilmentCount(ailmentType, zoonBuffPart);
            after += GetAilmentCount(ailmentType, passiveBuff);
            return after;
        }

        /// <summary>
        /// Parts without ailment data are never counted.
        /// </summary>
        private int GetAilmentCount(AilmentType ailmentType, List<SkillPartInfo> buffs)
        {
            var after = 0;
            for (int i = 0; i < buffs.Count; ++i)
            {
                var part = buffs[i];
                var ail = part.ailment;
                if (ail == null)
                {
                    continue;
                }

                if (ail.type != ailmentType )
                {
                    continue;
                }
                after++;
            }
            return after;
        }

        /// <summary>
        /// デバフ状態を取る
        /// </summary>
        /// <returns></returns>
        public List<SkillPartInfo> GetDeBuffStatusist()
        {
            // Only timed entries are checked; area, zone and passive parts never appear in the
            // result.
            var targets = new List<SkillPartInfo>();
            var buffSetList = buffSet.Select(e => e.part).ToList();
            buffSetList.ForEach(e =>
            {
                // First test: the part's ailment type is one of the seven listed ailment types.
                if (e.ailment != null)
                {
                    if (e.ailment.type == AilmentType.FORBID_ACTIVE_SKILL
                        || e.ailment.type == AilmentType.FORBID_ATTACK
                        || e.ailment.type == AilmentType.FORBID_MOVE
                        || e.ailment.type == AilmentType.POISON
                        || e.ailment.type == AilmentType.STAN
                        || e.ailment.type == AilmentType.ANGER
                        || e.ailment.type == AilmentType.DARK)
                    {
                        targets.Add(e);
                    }
                }

                //状態異常でないし、攻撃力は減っているし、永続効果でない
                if (e.buffType != BuffType.AilmentBuff && e.buffType != BuffType.None && e.attack < 0 && e.effectTime != 999999f)
                {
                    // This test runs independently of the ailment test, so a part that passes both
                    // is added twice. The effectTime comparison is exact float equality.
                    targets.Add(e);
                }
            });
            return targets;
        }
    }
}
