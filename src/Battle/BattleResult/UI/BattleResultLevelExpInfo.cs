/*
 * Builds one gauge step per level from the previous to the current level and plays them as a
 * single DOTween sequence with a looping sound, calling back at each level crossing and at the
 * end. Setup must run before Play: it uses the card level table to find each level's experience
 * span and where the gauge starts and ends inside it. Play appends the steps in order. Skip kills
 * the sequence and shows the last step's final state; after Skip, Play does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Sound;
using Y3.UI;
using Battle.BattleMain;
using DRAVILOR.Sound;

namespace Battle.BattleResult.UI
{
	public class BattleResultLevelExpInfo : MonoBehaviour
	{
        /// <summary>
        /// One gauge step inside a single level; curPer and addedPer are the start and end
        /// fractions of that level's span nextReqExp.
        /// </summary>
        private class ExpGaugeData
        {
            public int level;
            public float curPer;
            public float addedPer;
            public long curExp;
            public long addedExp;
            public long nextReqExp;
            public bool noGaugeUpdate;
            public bool showNextLevelObj = true;

            public static ExpGaugeData Make(int level, long curExp, long addedExp, long nextReqExp, bool noGaugeUpdate = false)
            {
                var e = new ExpGaugeData()
                    {
                        level = level,
                        curExp = curExp,
                        addedExp = addedExp,
                        nextReqExp = nextReqExp,
                        noGaugeUpdate = noGaugeUpdate
                    };
                // A zero span gives 0 instead of dividing by zero; otherwise 30 of a 120 span
                // gives 0.25.
                e.curPer   = nextReqExp == 0 ? 0 : ((float)curExp / (float)nextReqExp );
                e.addedPer = nextReqExp == 0 ? 0 : ((float)addedExp / (float)nextReqExp);
                return e;
            }
        }

        public FormatText levelText;
		public FormatText addExpText;
		public FormatText totalExpText;
		public Image currentExpGauge;
		public Image addExpGauge;
		public GameObject nextLevelObject;
		public Animator anime;

        public float duration = 1.0f;

        private List<ExpGaugeData> gauges = new List<ExpGaugeData>();
        private int maxLevel;

        Sequence gaugeSeq;
        /// <summary>
        /// Set by Skip and never cleared, so any later Play returns at once.
        /// </summary>
        bool isSkip;

        /// <summary>
        /// 前レベルと現LVを指定する
        /// </summary>
        /// <param name="prevLevel">前レベル</param>
        /// <param name="currentLevel">現LV</param>
        /// <param name="maxLevel">上限レベル</param>
        /// <param name="addExp">経験値増分</param>
        /// <param name="currentExp">現在のEXP所持量</param>
        /// <param name="levelCategory">レベルカテゴリ</param>
        public void Setup(int prevLevel, int currentLevel, int maxLevel, int addExp, int currentExp, long levelCategory)
        {
            this.maxLevel = maxLevel;

            addExpText.Format(addExp);
            if (addExp == 0)
            {
                addExpText.gameObject.SetActive(false);
            }

            // acc holds the experience not yet placed; each level takes what fits and passes the
            // rest to the next.
            int acc = addExp;
            for (int i = prevLevel; i <= currentLevel; i++)
            {
                long curLevelExp = CurrentLevelExp(i, levelCategory);
                // The span of level i is its table max_exp minus that of level i-1, which counts
                // as 0 at level 1.
                long r = NextLevelExp(i, maxLevel, levelCategory) - curLevelExp;
                long currentLv = 0;
                // Only the first level starts partway; later levels start empty.
                if (i == prevLevel)
                    currentLv = currentExp - addExp - curLevelExp;

                // Trace: prevLevel 3 with span 100, 80 into the level before the reward, addExp
                // 50. The end value is min(130, 100) = 100, so 20 is used and acc drops to 30,
                // which level 4 then fills from 0.
                long nextLv = (long)Mathf.Min(currentLv + acc, r);
                var data = ExpGaugeData.Make(i, currentLv, nextLv, r, false);
                gauges.Add(data);
                acc -=  (int)(nextLv - currentLv);
                // The next-level marker is shown only for steps at or above currentLevel.
                data.showNextLevelObj = i >= currentLevel; //現LVより低いものは消す
                // Reaching maxLevel ends the loop with a fixed gauge and no marker, so no steps
                // are built past the cap.
                if (i == maxLevel)
                {
                    //MaxLVはゲージが動かないので、ゲージ更新を無効に
                    data.noGaugeUpdate = true;
                    data.showNextLevelObj = false;
                    break;
                }
            }

            //最初の表示を反映
            addExpGauge.fillAmount = gauges[0].curPer;
            currentExpGauge.fillAmount = gauges[0].curPer;
            levelText.Format(gauges[0].level, maxLevel);
            totalExpText.Format(gauges[0].nextReqExp - gauges[0].addedExp);

            nextLevelObject.SetActive(false);
        }

        public void Play(Action cb, Action levelupCB)
        {
            if (isSkip)
                return;

            anime.SetBool("Show", true);

            gaugeSeq = DOTween.Sequence();
            int seIndex = -1;
            gaugeSeq.OnStart(() =>
                {
                    seIndex = BattleUtil.PlayLoopSound(SEList.battle_se_076);
                });
            gaugeSeq.OnKill(() =>
                {
                    BattleUtil.StopSound(seIndex);
                });

            //レベルアップしていたら、ゲージアニメーションを行ってレベルが上がったタイミングでレベルアップ演出する
            int i = 0;
            foreach (var data in gauges)
            {
                // From the second step on, levelupCB fires as that step begins, after the previous
                // level's gauge has filled.
                if (0 < i)
                    gaugeSeq.AppendCallback(() => levelupCB());
                gaugeSeq.AppendCallback(PlayGaugeStart(data));

                if (!data.noGaugeUpdate)
                {
                    gaugeSeq.AppendInterval(SkipIntervalForAnim);
                    // Tween time scales with the distance filled: duration 1.0 from 0.25 to 1.0
                    // takes 0.75 s.
                    float t = duration * (data.addedPer - data.curPer);
                    gaugeSeq.Append(addExpGauge.DOFillAmount(data.addedPer, t));
                }
                i++;
            }
            gaugeSeq.AppendCallback(() => cb());
        }

        private const float SkipIntervalForAnim = 0.01f;

        /// <summary>
        /// The callback runs when the sequence reaches it and resets both gauges and the remaining
        /// text to the step's start; steps flagged noGaugeUpdate change only the level text and the
        /// marker.
        /// </summary>
        TweenCallback PlayGaugeStart(ExpGaugeData data)
        {
            return new TweenCallback(() =>
                {
                    if (!data.noGaugeUpdate)
                    {
                        addExpGauge.fillAmount = data.curPer;
                        currentExpGauge.fillAmount = data.curPer;
                        totalExpText.Format(data.nextReqExp - data.addedExp);
                    }
                    nextLevelObject.SetActive(data.showNextLevelObj);
                    levelText.Format(data.level, maxLevel);
                });
        }

        public void Skip()
        {
            isSkip = true;

            if (gaugeSeq != null)
                gaugeSeq.Kill();

            // The last step's values are the end state: the add gauge at its end fraction and the
            // current gauge at its start fraction.
            var d = gauges[gauges.Count - 1];
            addExpGauge.fillAmount = d.addedPer;
            currentExpGauge.fillAmount = d.curPer;
            totalExpText.Format(d.nextReqExp - d.addedExp);
            nextLevelObject.SetActive(false);
            levelText.Format(d.level, maxLevel);
            anime.SetBool("Show", true);
            // The animator time is moved to the current state's length, so the show animation
            // appears finished.
            var stateInfo = anime.GetCurrentAnimatorStateInfo(0);
            anime.SetTime(stateInfo.length);
        }

        /// <summary>
        /// Returns the max_exp of level - 1 for the category, used as the experience where level
        /// begins; 0 at level 1 or below. First throws when no row matches.
        /// </summary>
        private int CurrentLevelExp(int level, long category)
        {
            level -= 1;
            if(level < 1)
            {
                return 0;
            }
            var levelTable = MasterDataStore.GetCardLevelData();
            var userExperience = levelTable.Where(c => c.level_category == category && c.level == level).First();
            return userExperience.max_exp;
        }

        /// <summary>
        /// Returns the max_exp of level itself for the category; First throws when no row matches.
        /// </summary>
        private int NextLevelExp(int level, int maxLevel, long category)
        {
            var levelTable = MasterDataStore.GetCardLevelData();
            var userExperience = levelTable.Where(c => c.level_category == category && c.level == level).First();
            return userExperience.max_exp;
        }
    }
}
