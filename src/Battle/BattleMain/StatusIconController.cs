/*
 * Keeps a row of status icons under this object in step with a StatusManager. Start seeds a false
 * flag per Icon value. Update waits for the manager's icon-update flag, clears it, and re-checks
 * every icon with ChangeStatus, which calls AddIcon or RemoveIcon only when an icon's state flips.
 * AddIcon clones iconPref under this transform and records the StatusIcon in icons; RemoveIcon
 * destroys the clone and drops the entry. The flag and query logic matches StatusEffectController,
 * but this controller reads its own update flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle.BattleMain
{
    /// <summary>
    /// ステータスアイコンを制御するクラス
    /// </summary>
    public class StatusIconController : MonoBehaviour
    {
        /// <summary>
        /// ステータス系統の管理クラス
        /// </summary>
        public StatusManager statusMgr;

        /// <summary>
        /// 派生元のプレファブ
        /// </summary>
        public GameObject iconPref;

        /// <summary>
        /// ステータスアイコンの列挙子配列
        /// </summary>
        System.Array iconEnums;

        /// <summary>
        /// 生成したアイコン群
        /// </summary>
        Dictionary<int, StatusIcon> icons = new Dictionary<int, StatusIcon>();

        /// <summary>
        /// ステータスを持っているかどうかのフラグ配列
        /// </summary>
        Dictionary<int, bool> statusFlg = new Dictionary<int, bool>();


        /// <summary>
        /// iconEnums stays null and statusFlg empty until this runs, and ChangeStatus indexes
        /// statusFlg directly, so Update depends on Start.
        /// </summary>
        void Start()
        {
            iconEnums = System.Enum.GetValues(typeof(StatusIcon.Icon));

            foreach (StatusIcon.Icon icon in iconEnums)
            {
                statusFlg.Add((int)icon, false);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // An unassigned manager makes Update return early instead of throwing; otherwise
            // nothing happens until the manager requests an icon refresh.
            if (this.statusMgr == null || !this.statusMgr.NowUpdateIcon)
            {
                return;
            }

            // Only the icon flag is cleared, leaving the effect flag for StatusEffectController.
            this.statusMgr.ClearNowUpdateIconFlg();

            foreach (StatusIcon.Icon icon in iconEnums)
            {
                ChangeStatus(icon);
            }
        }

        /// <summary>
        /// ステータス異常状態かのチェック
        /// </summary>
        void ChangeStatus(StatusIcon.Icon icon)
        {
            // DamageCutDown leaves this false, so it never gets an icon.
            bool isExist = false;
            // Stat icons query IsBuffStatusExist with true for the raised and false for the
            // lowered variant; the rest query IsAilStatusExist for one ailment each. The table
            // matches StatusEffectController, so effects and icons agree only while both are
            // changed together.
            switch(icon)
            {
                case StatusIcon.Icon.AttackUp:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Attack, true);
                    break;

                case StatusIcon.Icon.AttackDown:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Attack, false);
                    break;

                case StatusIcon.Icon.DefenceUp:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Defense, true);
                    break;

                case StatusIcon.Icon.DefenceDown:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Defense, false);
                    break;

                case StatusIcon.Icon.MoveSpeedUp:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.MoveSpeed, true);
                    break;

                case StatusIcon.Icon.MoveSpeedDown:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.MoveSpeed, false);
                    break;

                case StatusIcon.Icon.CriticalUp:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Critical, true);
                    break;

                case StatusIcon.Icon.CriticalDown:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Critical, false);
                    break;

                case StatusIcon.Icon.FootingUp:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Footing, true);
                    break;

                case StatusIcon.Icon.FootingDown:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.Footing, false);
                    break;

                case StatusIcon.Icon.ActiveSkillBan:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.FORBID_ACTIVE_SKILL);
                    break;

                case StatusIcon.Icon.Heal:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.HEAL_AT_CONSTAN_PACE);
                    break;

                case StatusIcon.Icon.AttackBan:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.FORBID_ATTACK);
                    break;

                case StatusIcon.Icon.MoveBan:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.FORBID_MOVE);
                    break;

                case StatusIcon.Icon.AttackPaceUp:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.AttackPace, true);
                    break;

                case StatusIcon.Icon.AttackPaceDown:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.AttackPace, false);
                    break;

                case StatusIcon.Icon.ActiveCoolTimeUp:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.COOL_TIME_UP);
                    break;

                case StatusIcon.Icon.LevelUpExpDown:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.LEVEL_UP_EXP_DOWN);
                    break;

                case StatusIcon.Icon.ActiveSkillExpDown:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.ACTIVE_SKILL_EXP_DOWN);
                    break;

                case StatusIcon.Icon.Poison:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.POISON);
                    break;

                case StatusIcon.Icon.Anger:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.ANGER);
                    break;

                case StatusIcon.Icon.Stan:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.STAN);
                    break;

                case StatusIcon.Icon.Dark:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.DARK);
                    break;

                case StatusIcon.Icon.DamageCutUp:
                    isExist = this.statusMgr.IsAilStatusExist(AilmentType.SPECIFC_DEFENSE_DAMAGE_CUT);
                    break;

                case StatusIcon.Icon.DamageCutDown:
                    break;

                case StatusIcon.Icon.MaxHpUp:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.MaxHp, true);
                    break;

                case StatusIcon.Icon.MaxHpDown:
                    isExist = this.statusMgr.IsBuffStatusExist(BuffStatus.MaxHp, false);
                    break;
            }

            // Acting only on a change keeps icons from being recreated on every refresh; e.g. STAN
            // on for several refreshes adds one icon, which is removed on the first refresh where
            // it is off.
            if (this.statusFlg[(int)icon] != isExist)
            {
                this.statusFlg[(int)icon] = !this.statusFlg[(int)icon];

                if (this.statusFlg[(int)icon])
                {
                    AddIcon(icon);
                }
                else
                {
                    RemoveIcon(icon);
                }
            }
        }

        /// <summary>
        /// The ContainsKey guard keeps at most one icon per status; each new clone becomes the last
        /// child, so child order follows the order in which statuses appeared.
        /// </summary>
        void AddIcon(StatusIcon.Icon icon)
        {
            if (!this.icons.ContainsKey((int)icon))
            {
                GameObject obj = Instantiate(this.iconPref, this.transform);
                StatusIcon generate = obj.GetComponent<StatusIcon>();
                // The clone is activated explicitly, so it shows even if iconPref itself is
                // inactive.
                generate.gameObject.SetActive(true);
                // ChangeIcon runs after SetActive, by which point the clone's Awake has cached its
                // Image.
                generate.ChangeIcon(icon);

                this.icons.Add((int)icon, generate);
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, but the entry is removed at once, so an
        /// add in the same frame creates a fresh icon.
        /// </summary>
        void RemoveIcon(StatusIcon.Icon icon)
        {
            if (this.icons.ContainsKey((int)icon))
            {
                Destroy(this.icons[(int)icon].gameObject);
                this.icons.Remove((int)icon);
            }
        }
    }
}
