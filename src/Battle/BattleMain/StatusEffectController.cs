/*
 * Shows and hides battle effects that mark a character's buffs, debuffs and ailments. Start fills
 * a per-icon flag table. Each frame, Update waits for the StatusManager's effect-update flag,
 * clears it, and re-evaluates every icon through ChangeStatus. ChangeStatus compares the current
 * buff or ailment state with the stored flag and calls ShowEffect or HideEffect only when the
 * state flips. ShowEffect picks a prefab through GetPrefabName, and chooses an anchor and sorting
 * order by whether bobj is a PlayerPair or an Enemy. It then spawns the effect and records it in
 * statusEffects, where HideEffect later finds it to tear it down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle.BattleMain
{
    /// <summary>
    /// ステータス異常のエフェクトを制御するクラス
    /// </summary>
    public class StatusEffectController : MonoBehaviour
    {
        /// <summary>
        /// KeepAttachに紐づくキャラクターデータ
        /// </summary>
        public BattleObject bobj;

        /// <summary>
        /// ステータス系統の管理クラス
        /// </summary>
        public StatusManager statusMgr;

        /// <summary>
        /// ステータスアイコンの列挙子配列
        /// </summary>
        System.Array iconEnums;

        /// <summary>
        /// ステータスを持っているかどうかのフラグ配列
        /// </summary>
        Dictionary<int, bool> statusFlg = new Dictionary<int, bool>();

        /// <summary>
        /// 生成したエフェクト配列
        /// </summary>
        Dictionary<int, GameObject> statusEffects = new Dictionary<int, GameObject>();

        /// <summary>
        /// Seeds a false flag for every Icon value so ChangeStatus can index statusFlg without a
        /// missing-key error; Update relies on this having run, since iconEnums is null until then.
        /// </summary>
        void Start()
        {
            iconEnums = System.Enum.GetValues(typeof(StatusIcon.Icon));

            foreach (StatusIcon.Icon icon in iconEnums)
            {
                // Keys are the integer value of each Icon, matching the casts used by
                // ChangeStatus, ShowEffect and HideEffect.
                statusFlg.Add((int)icon, false);
            }
        }

        void Update()
        {
            // Without the manager's request the frame does no work, so effects are re-evaluated
            // only when asked; statusMgr must be assigned before the first Update.
            if (!statusMgr.NowUpdateEffect)
            {
                return;
            }

            // Clearing before the loop consumes the request once; only the effect flag is cleared,
            // so the separate icon flag read by StatusIconController is left for it.
            statusMgr.ClearNowUpdateEffectFlg();

            // Every icon is re-checked, not just one, because the flag carries no detail about
            // which status changed.
            foreach (StatusIcon.Icon icon in iconEnums)
            {
                ChangeStatus(icon);
            }
        }

        /// <summary>
        /// Maps one Icon to a StatusManager query: stat icons ask IsBuffStatusExist with true for
        /// the raised and false for the lowered variant, the rest ask IsAilStatusExist for one
        /// matching ailment.
        /// </summary>
        void ChangeStatus(StatusIcon.Icon icon)
        {
            // An icon not assigned below keeps false, so its effect is never shown.
            bool isExist = false;
            switch(icon)
            {
                case StatusIcon.Icon.AttackUp:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Attack, true);
                    break;
                
                case StatusIcon.Icon.AttackDown:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Attack, false);
                    break;

                case StatusIcon.Icon.DefenceUp:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Defense, true);
                    break;

                case StatusIcon.Icon.DefenceDown:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Defense, false);
                    break;

                case StatusIcon.Icon.MoveSpeedUp:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.MoveSpeed, true);
                    break;

                case StatusIcon.Icon.MoveSpeedDown:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.MoveSpeed, false);
                    break;

                case StatusIcon.Icon.CriticalUp:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Critical, true);
                    break;

                case StatusIcon.Icon.CriticalDown:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Critical, false);
                    break;

                case StatusIcon.Icon.FootingUp:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Footing, true);
                    break;

                case StatusIcon.Icon.FootingDown:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.Footing, false);
                    break;

                case StatusIcon.Icon.ActiveSkillBan:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.FORBID_ACTIVE_SKILL);
                    break;

                case StatusIcon.Icon.Heal:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.HEAL_AT_CONSTAN_PACE);
                    break;

                case StatusIcon.Icon.AttackBan:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.FORBID_ATTACK);
                    break;

                case StatusIcon.Icon.MoveBan:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.FORBID_MOVE);
                    break;

                case StatusIcon.Icon.AttackPaceUp:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.AttackPace, true);
                    break;

                case StatusIcon.Icon.AttackPaceDown:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.AttackPace, false);
                    break;

                case StatusIcon.Icon.ActiveCoolTimeUp:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.COOL_TIME_UP);
                    break;

                case StatusIcon.Icon.LevelUpExpDown:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.LEVEL_UP_EXP_DOWN);
                    break;

                case StatusIcon.Icon.ActiveSkillExpDown:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.ACTIVE_SKILL_EXP_DOWN);
                    break;

                case StatusIcon.Icon.Poison:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.POISON);
                    break;
                
                case StatusIcon.Icon.Anger:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.ANGER);
                    break;

                case StatusIcon.Icon.Stan:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.STAN);
                    break;

                case StatusIcon.Icon.Dark:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.DARK);
                    break;

                case StatusIcon.Icon.DamageCutUp:
                    isExist = statusMgr.IsAilStatusExist(AilmentType.SPECIFC_DEFENSE_DAMAGE_CUT);
                    break;

                // No query here, so DamageCutDown is always treated as absent and its flag never
                // turns on.
                case StatusIcon.Icon.DamageCutDown:
                    break;

                case StatusIcon.Icon.MaxHpUp:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.MaxHp, true);
                    break;

                case StatusIcon.Icon.MaxHpDown:
                    isExist = statusMgr.IsBuffStatusExist(BuffStatus.MaxHp, false);
                    break;
            }

            // Acting only on a difference makes ShowEffect and HideEffect run once per transition;
            // for example, poison that stays on across many refreshes spawns one effect, not one
            // per refresh.
            if (this.statusFlg[(int)icon] != isExist)
            {
                // The flag flips even when ShowEffect then creates nothing (empty prefab name or
                // failed load), so the same state is not retried until it first turns off.
                this.statusFlg[(int)icon] = !this.statusFlg[(int)icon];

                if (this.statusFlg[(int)icon])
                {
                    ShowEffect(icon);
                }
                else
                {
                    HideEffect(icon);
                }
            }
        }

        /// <summary>
        /// Spawns the effect for one icon: pos is the spawn point, basePos is the transform handed
        /// to the follower component, and order is the sorting order applied to every renderer in
        /// the spawned object.
        /// </summary>
        void ShowEffect(StatusIcon.Icon icon)
        {
            int BaseOrder = 10000;
            string layerName = "Chara";
            int order = 0;
            Vector3 pos = Vector3.zero;
            string prefName = string.Empty;
            Transform basePos = this.transform;

            // Players use the player prefab of each group and anchor to the pair's own transform.
            if (this.bobj is PlayerPair)
            {
                var pair = this.bobj as PlayerPair;
                pos = pair.Position;
                prefName = GetPrefabName(icon, true);
                basePos = pair.transform;
                // Characters lower on screen get a higher order: with y = 2.5, FloorToInt(2500)
                // gives 2500 and order = 10000 + (10000 - 2500) = 17500, while y = 3.0 gives
                // 17000.
                order = BaseOrder + (BaseOrder - Mathf.FloorToInt(pair.transform.position.y * 1000));
            }
            else if (this.bobj is Enemy)
            {
                var enemy = this.bobj as Enemy;
                pos = enemy.Position;
                // For enemies, the stat prefab depends on sizeType; ailment prefabs ignore it.
                prefName = GetPrefabName(icon, false, enemy.sizeType);

                var check = false;
                // Stat up/down icons, DamageCutUp and the MaxHp pair stay on the enemy root; every
                // other icon is sent to a named child anchor.
                switch (icon)
                {
                    case StatusIcon.Icon.AttackUp:
                    case StatusIcon.Icon.AttackDown:
                    case StatusIcon.Icon.DefenceUp:
                    case StatusIcon.Icon.DefenceDown:
                    case StatusIcon.Icon.MoveSpeedUp:
                    case StatusIcon.Icon.MoveSpeedDown:
                    case StatusIcon.Icon.CriticalUp:
                    case StatusIcon.Icon.CriticalDown:
                    case StatusIcon.Icon.FootingUp:
                    case StatusIcon.Icon.FootingDown:
                    case StatusIcon.Icon.AttackPaceUp:
                    case StatusIcon.Icon.AttackPaceDown:
                    case StatusIcon.Icon.DamageCutUp:
                    case StatusIcon.Icon.MaxHpUp:
                    case StatusIcon.Icon.MaxHpDown:
                        break;
                    default:
                        check = true;
                        break;
                }

                if (check)
                {
                    basePos = null;
                    // The search covers EnemySpriteRenderRoot and its active descendants, and
                    // takes the first transform named StatusEffectPos.
                    Transform[] childs = enemy.EnemySpriteRenderRoot.GetComponentsInChildren<Transform>();
                    foreach (var child in childs)
                    {
                        if (child.name == "StatusEffectPos")
                        {
                            basePos = child;
                            break;
                        }
                    }

                    // Without such a child, the effect falls back to the enemy root, and a console
                    // warning points at the enemy object.
                    if (basePos == null)
                    {
                        Debug.LogWarning("StatusEffectPos Not Hit", enemy.gameObject);
                        basePos = enemy.transform;
                    }
                }
                else
                {
                    basePos = enemy.transform;
                }

                // Same depth formula as for players, using the enemy root's height.
                order = BaseOrder + (BaseOrder - Mathf.FloorToInt(enemy.transform.position.y * 1000));
            }

            // The name is empty when bobj is neither type, when the icon has no prefab, or when an
            // enemy size has no entry; in each case nothing is spawned.
            if (prefName == string.Empty)
            {
                return;
            }

            //キャラのすぐ下に出す感じにするために少しオーダー調整する
            order += 300;

            // When the load returns null, an error dialog is shown instead and nothing is
            // recorded, so HideEffect later finds no entry.
            var obj = ResourceController.ResourcesLoad(prefName) as GameObject;
            if (obj != null)
            {
                var generateObj = Instantiate(obj, pos, Quaternion.identity);
                // Parenting to this controller means the effect goes away with it when it is
                // destroyed; tracking basePos is left to the follower component.
                generateObj.transform.SetParent(this.transform);

                //ポジションをついていくようにしたいので、その用コンポーネントをつける
                var bsepu = generateObj.AddComponent<BattleStatusEffectPositionUpdate>();
                bsepu.Init(basePos);

                // Particle and sprite renderers get the same layer and order, so all parts of the
                // effect sort as one relative to the characters.
                var pss = generateObj.GetComponentsInChildren<ParticleSystem>();
                foreach (var ps in pss)
                {
                    var renderer = ps.GetComponent<Renderer>();
                    renderer.sortingLayerName = layerName;
                    renderer.sortingOrder = order;
                }

                var srs = generateObj.GetComponentsInChildren<SpriteRenderer>();
                foreach (var sr in srs)
                {
                    sr.sortingLayerName = layerName;
                    sr.sortingOrder = order;
                }

                // An existing entry for the icon is kept; in that case the new object is tracked
                // only as a child of this controller.
                if (!statusEffects.ContainsKey((int)icon))
                {
                    statusEffects.Add((int)icon, generateObj);
                }
            }
            else
            {
                BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "ShowEffect Prefab Load Error:icon=" + icon + " prefName=" + prefName);
            }
        }

        /// <summary>
        /// Tears down the tracked effect through its EffectDestroyer2 component; the dictionary
        /// entry is removed in every case, even when the object is already gone or lacks that
        /// component.
        /// </summary>
        void HideEffect(StatusIcon.Icon icon)
        {
            if (this.statusEffects.ContainsKey((int)icon))
            {
                // Unity's overloaded null check also treats an already destroyed object as null.
                if (this.statusEffects[(int)icon] != null)
                {
                    var ed2 = this.statusEffects[(int)icon].GetComponent<EffectDestroyer2>();
                    if (ed2 != null)
                    {
                        ed2.Destroy();
                    }
                }

                this.statusEffects.Remove((int)icon);
            }
        }

        /// <summary>
        /// Returns a Resources path for the icon, or an empty string when there is none. Raised
        /// stats share one prefab group and lowered stats another; players get one prefab per
        /// group, while enemies pick by sizeType, e.g. AttackDown on a MEDIUM enemy gives unit 014.
        /// sizeType defaults to SMALL and is read only for enemies.
        /// </summary>
        string GetPrefabName(StatusIcon.Icon icon, bool isPlayer, EnemySizeType sizeType = EnemySizeType.SMALL)
        {
            string val = string.Empty;
            switch (icon)
            {
                case StatusIcon.Icon.AttackUp:
                case StatusIcon.Icon.DefenceUp:
                case StatusIcon.Icon.MoveSpeedUp:
                case StatusIcon.Icon.CriticalUp:
                case StatusIcon.Icon.FootingUp:
                case StatusIcon.Icon.AttackPaceUp:
                case StatusIcon.Icon.DamageCutUp:
                case StatusIcon.Icon.MaxHpUp:
                    if (isPlayer)
                    {
                        val = "Effects/Prefabs/Battle_Common_Unit_008";
                    }
                    else
                    {
                        switch (sizeType)
                        {
                            case EnemySizeType.SMALL:
                                val = "Effects/Prefabs/Battle_Common_Unit_010";
                                break;

                            case EnemySizeType.MEDIUM:
                                val = "Effects/Prefabs/Battle_Common_Unit_011";
                                break;

                            case EnemySizeType.LARGE:
                                val = "Effects/Prefabs/Battle_Common_Unit_012";
                                break;
                        }
                    }
                    break;
                
                case StatusIcon.Icon.AttackDown:
                case StatusIcon.Icon.DefenceDown:
                case StatusIcon.Icon.MoveSpeedDown:
                case StatusIcon.Icon.CriticalDown:
                case StatusIcon.Icon.FootingDown:
                case StatusIcon.Icon.AttackPaceDown:
                case StatusIcon.Icon.DamageCutDown:
                case StatusIcon.Icon.MaxHpDown:
                    if (isPlayer)
                    {
                        val = "Effects/Prefabs/Battle_Common_Unit_009";
                    }
                    else
                    {
                        switch (sizeType)
                        {
                            case EnemySizeType.SMALL:
                                val = "Effects/Prefabs/Battle_Common_Unit_013";
                                break;

                            case EnemySizeType.MEDIUM:
                                val = "Effects/Prefabs/Battle_Common_Unit_014";
                                break;

                            case EnemySizeType.LARGE:
                                val = "Effects/Prefabs/Battle_Common_Unit_015";
                                break;
                        }
                    }
                    break;

                // The ailment icons below use one prefab regardless of side or size; AttackBan,
                // MoveBan, ActiveCoolTimeUp, LevelUpExpDown and ActiveSkillExpDown have no case
                // and return an empty string.
                case StatusIcon.Icon.ActiveSkillBan:
                    val = "Effects/Prefabs/Battle_Common_Unit_021";
                    break;
                
                case StatusIcon.Icon.Heal:
                    val = "Effects/Prefabs/Battle_Common_Unit_020";
                    break;

                case StatusIcon.Icon.Poison:
                    val = "Effects/Prefabs/Battle_Common_Unit_016";
                    break;

                case StatusIcon.Icon.Anger:
                    val = "Effects/Prefabs/Battle_Common_Unit_018";
                    break;

                case StatusIcon.Icon.Stan:
                    val = "Effects/Prefabs/Battle_Common_Unit_019";
                    break;

                case StatusIcon.Icon.Dark:
                    val = "Effects/Prefabs/Battle_Common_Unit_017";
                    break;
            }

            return val;
        }
    }
}
