/*
 * Forwards battle state to the HUD widgets it holds as inspector references: the boss HP bar and
 * status icons, enemy-emergence animators, the danger zone, treasure-box and boss badges, the
 * timer, tree HP, and the SA gauge, info panel and buttons. Most methods pass a value straight to
 * one widget. A few add a guard: the pinch flag keeps danger-zone enter and exit calls paired, and
 * the SA method rescales points into gauge units before updating both the gauge and the buttons.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.BattleMain
{
	public class BattleUI : MonoBehaviour
	{
        public List<Animator> enemyEmergenceAnime;
        public UnityEngine.UI.Image speedUpButton;

        public BattleWarningController warningCtr;
        public DangerZoneController dangerZoneCtr;
	    /// <summary>
	    /// Set while an OnEnemyEnter has been sent without a matching OnEnemyExit, so repeated
	    /// start or stop calls reach the danger-zone controller only once per change.
	    /// </summary>
	    private bool pinchBlink = false;

        public UnityEngine.UI.Text rebornNotice;

        public TreasureBox goldBox;
        public TreasureBox silverBox;
        public BossPopInfo bossInfo;
        public TimerInfo timerInfo;

        public GodTreeHPController godTreeHp;
        public SAGaugeManager saGauge;
        public SAInfoManager saInfo;
        [SerializeField]
        private SAButtonContainer saButtonCtr;
        public SAButtonContainer SAButtonCtr{ get{ return saButtonCtr;} }

        public HpBarController BossHpBarCtr;
        public LifeIconController BossLifeIconCtr;
        public StatusIconController BossStatusIconCtr;
        /// <summary>
        /// The status icons read the boss's own status manager, and the HP bar receives the
        /// attribute list it plays through for the boss intro.
        /// </summary>
        public void BossHpInit(Enemy e, List<AttributeType> atts)
        {
            BossStatusIconCtr.statusMgr = e.StatusMgr;
            BossHpBarCtr.BossInit(e, atts);
        }
        public void BossHpUpdate()
        {
            BossHpBarCtr.BossReInit();
        }

        /// <summary>
        /// Returns true only when this call activated the animator at index i, and false if it was
        /// already showing; an index outside the list throws.
        /// </summary>
        public bool ShowEnemyEmergenceAnime(int i)
        {
            if(!enemyEmergenceAnime[i].gameObject.activeSelf)
            {
                enemyEmergenceAnime[i].gameObject.SetActive(true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only fires the hide trigger and leaves the object active, so a second call made before
        /// anything deactivates it returns true again. HideEnemyEmergenceAll instead deactivates
        /// every animator at once, with no animation.
        /// </summary>
        public bool HideEnemyEmergenceAnime(int i)
        {
            if(enemyEmergenceAnime[i].gameObject.activeSelf)
            {
                enemyEmergenceAnime[i].SetTrigger("hides");
                return true;
            }
            return false;
        }
        public void HideEnemyEmergenceAll()
        {
            enemyEmergenceAnime.ForEach(e=> 
            {
                e.gameObject.SetActive(false);
            });
        }

        public ErrorDialog errorDialog;
        public UnityEngine.UI.Button pauseBtn;
        public UnityEngine.UI.Button speedUpBtn;

        /// <summary>
        /// A null or dead character goes to the hide path, which itself ignores null.
        /// </summary>
        public void ShowSkillAreaView(PlayerChara pc)
        {
            if(pc == null || pc.IsDead)
            {
                HideSkillAreaView(pc);
                return;
            }
            pc.view.ShowActiveSkillNotice(pc);
        }

        public void HideSkillAreaView(PlayerChara pc)
        {
            if(pc == null)
                return;
            pc.view.HideActiveSkillNotice(pc);
        }

        public void StartPinchBlink()
        {
            if(pinchBlink)
                return;
            pinchBlink = true;
            dangerZoneCtr.OnEnemyEnter();
        }

        public void StopPinchBlink()
        {
            if(!pinchBlink)
                return;
            pinchBlink = false;
            dangerZoneCtr.OnEnemyExit();
        }

        public void UpdateBossNoticeCount(int count)
        {
            bossInfo.SetNum(count);
            bossInfo.SetShow(count > 0);
        }

        public void UpdateTimer(float time)
        {
            timerInfo.SetTime(time);
            timerInfo.SetShow(true);
        }

        public void UpdateTreasureBoxGold(int num)
        {
            goldBox.SetNum(num);
            goldBox.SetShow(num > 0);
        }
        public void UpdateTreasureBoxSilver(int num)
        {
            silverBox.SetNum(num);
            silverBox.SetShow(num > 0);
        }

		/// <summary>
		/// 所持体力を設定
		/// </summary>
		/// <param name="num"></param>
		public void InitializeTreeHP(int num)
		{
			godTreeHp.Initialize(num);
		}

		/// <summary>
		/// 残体力を設定
		/// </summary>
		/// <param name="num"></param>
		public void UpdateTreeHP(int num)
		{
			godTreeHp.CurrentHP = num;
		}

        /// <summary>
        /// Converts points to gauge units: 50 of 200 with a MaxAmount of 1 gives 0.25. Negatives
        /// are logged and clamped to 0, but values above the maximum are not clamped. A maxPoint of
        /// 0 gives Infinity or NaN, and neither is caught by the check. The buttons receive the raw
        /// currentPoint, while the return value is the scaled number sent to the gauge.
        /// </summary>
        public float UpdateSAGauge(float currentPoint, float maxPoint)
        {
            float gaugeNum = (float)currentPoint / (float)maxPoint * saGauge.MaxAmount;

            if(gaugeNum < 0f)
            {
                Debug.LogWarning("gaugeNum 0f under =" + gaugeNum);
                gaugeNum = 0f;
            }
            saGauge.UpdateGauge(gaugeNum);

            saButtonCtr.UpdateButtonState(currentPoint);
            return gaugeNum;
        }

        public void ClaerSAInfo()
        {
            saInfo.Initialize();
        }

        public Vector3 GetCurrentSAPosition()
        {
            return saGauge.GetCurrentPositin();
        }

        /// <summary>
        /// Enum.ToObject accepts any int, so a type with no named SAType member still converts and
        /// is passed on.
        /// </summary>
        public void SetSAInfo(int type, string name, int skillLevel, string comment)
        {
            SAType _sA = (SAType)System.Enum.ToObject(typeof(SAType), type);
            saInfo.Initialize(_sA, name, skillLevel, comment);
        }
	}
}
