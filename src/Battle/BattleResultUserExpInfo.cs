/*
 * Animates the player's experience gain on the battle result, split into one segment per level
 * with thresholds from MasterDataStore.GetUserLevel. Setup builds the segments and shows the
 * starting fill. Play chains them into a DOTween sequence in which addExpGauge fills over
 * currentExpGauge, and between segments the sequence pauses and hands control to rankupCb, which
 * resumes it through the action it receives. A looping sound follows the sequence's playing state,
 * and Skip kills the sequence and shows the final segment; Setup must run before Play or Skip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Y3.Data;

namespace Battle
{
    namespace BattleResult.UI
    {
        public class BattleResultUserExpInfo : MonoBehaviour
        {
            public FormatText levelText;
            public FormatText addExpText;
            public FormatText totalExpText;
            public UnityEngine.UI.Image currentExpGauge;
            public UnityEngine.UI.Image addExpGauge;

            public float duration = 1f;
            public Animator anime;

            /// <summary>
            /// Same segment layout as the relation panel: amounts inside one level plus fractions
            /// of its width, 0 for a zero width.
            /// </summary>
            class ExpGaugeData
            {
                public int prevLevel;
                public int level;

                public float curPer;
                public float addedPer;
                public long curExp;
                public long addedExp;
                public long nextReqExp;

                public bool noGaugeUpdate;

                public static ExpGaugeData Make(int prevLevel, int level, long curExp, long addedExp, long nextReqExp, bool noGaugeUpdate = false)
                {
                    var ret = new ExpGaugeData();
                    ret.prevLevel = prevLevel;
                    ret.level = level;
                    ret.curExp = curExp;
                    ret.addedExp = addedExp;
                    ret.nextReqExp = nextReqExp;
                    ret.noGaugeUpdate = noGaugeUpdate;

                    ret.curPer = nextReqExp == 0 ? 0f : (float)curExp / nextReqExp;
                    ret.addedPer = nextReqExp == 0 ? 0f : (float)addedExp / nextReqExp;

                    return ret;
                }
            }
            List<ExpGaugeData> gauges = new List<ExpGaugeData>();

            /// <summary>
            /// Requires prevLevel &lt;= level so that gauges[0] exists.
            /// </summary>
            public void Setup(int prevLevel, int level, int addExp, int currentExp, int requireExp)
            {
                addExpText.Format(addExp);
                // A zero gain hides the gain text; the segments are still built.
                if (addExp == 0)
                {
                    addExpText.gameObject.SetActive(false);
                }

                // rest is the gain not yet placed. With level 1 ending at 100 and level 2 at 300,
                // prevLevel 1, level 2, addExp 80, currentExp 160: level 1 starts at 80 and fills
                // to 100, leaving 60; level 2, 200 wide, fills from 0 to 60.
                int rest = addExp;
                for(int i = prevLevel; i <= level; ++i) {
                    var prevExp = CurrentLevelExp(i);
                    var nextExp = NextLevelExp(i);
                    var requireExpL = nextExp - prevExp;

                    var current = i == prevLevel ? (long)(currentExp - addExp - prevExp) : 0;
                    var rate = (long)Mathf.Min(current + rest, requireExpL);

                    var gaugeData = ExpGaugeData.Make(i, i + 1, current, rate, requireExpL);
                    gauges.Add(gaugeData);
                    rest -= (int)(rate - current);

                    // A missing next level caps the list here and flags the segment so the gauges
                    // are not touched for it.
                    if(!CheckLevelExist(i + 1))
                    {
                        gaugeData.noGaugeUpdate = true;
                        break;
                    }
                }

                // Both gauges start at the pre-gain fill, and the total text shows the first
                // segment's end amount over its width.
                addExpGauge.fillAmount = gauges[0].curPer;
                currentExpGauge.fillAmount = gauges[0].curPer;
                levelText.Format(gauges[0].prevLevel);
                totalExpText.Format(gauges[0].addedExp, gauges[0].nextReqExp);
            }


            DG.Tweening.Sequence gaugeSeq;
            private bool isSkip;
            /// <summary>
            /// After Skip this returns without calling cb.
            /// </summary>
            public void Play(Action cb, Action<int, Action> rankupCb)
            {
                if (isSkip) { return; }

                anime.SetBool("Show", true);

                gaugeSeq = DOTween.Sequence();
                // OnPlay runs when the sequence starts and again when it resumes after a pause;
                // the seIndex check keeps a second loop from starting while one plays.
                gaugeSeq.OnPlay(() =>{
                    if (seIndex != -1) { return; }
                    seIndex = BattleMain.BattleUtil.PlayLoopSound(DRAVILOR.Sound.SEList.battle_se_076);
                });
                gaugeSeq.OnKill(() =>{
                    BattleMain.BattleUtil.StopSound(seIndex);
                    seIndex = -1;
                });
                // Pausing for a level-up stops the loop and clears seIndex, so resuming starts it
                // again through OnPlay; OnKill above covers Skip.
                gaugeSeq.OnPause(() =>{
                    BattleMain.BattleUtil.StopSound(seIndex);
                    seIndex = -1;
                });
                
                int index = 0;
                foreach (var data in gauges)
                {
                    gaugeSeq.AppendCallback(PlayGaugeStart(data));

                    if (data.noGaugeUpdate == false)
                    {
                        gaugeSeq.AppendInterval(0.01f);

                        // Only addExpGauge moves; currentExpGauge stays at the segment's start
                        // fill. Fill time scales with distance, e.g. duration 1 from 0.2 to 1.0
                        // takes 0.8 seconds.
                        float delta = duration * (data.addedPer - data.curPer);
                        gaugeSeq.Append(addExpGauge.DOFillAmount(data.addedPer, delta));
                    }

                    // Compared by reference, so only the final object skips the level-up step;
                    // levels 5 to 7 give segments 5, 6, 7 and rankupCb runs after 5 and after 6
                    // with those levels.
                    if (data != gauges[gauges.Count - 1])   //最後以外
                    {
                        var next = MakeResult(data.prevLevel, rankupCb);
                        gaugeSeq.AppendCallback(next);
                    }

                    ++index;
                }

                // cb runs once the last segment finishes; Skip kills the sequence before that, so
                // cb is not reached from it then.
                gaugeSeq.AppendCallback(() => {
                    cb();
                });
            }

            /// <summary>
            /// There is no disabled state here; Skip needs Setup to have built at least one
            /// segment, and it leaves currentExpGauge at the last start fill and addExpGauge at the
            /// last end fill.
            /// </summary>
            public void Skip()
            {
                isSkip = true;
                if(gaugeSeq != null)
                {
                    gaugeSeq.Kill();
                }
                var data = gauges[gauges.Count - 1];
                addExpGauge.fillAmount = data.addedPer;
                currentExpGauge.fillAmount = data.curPer;
                totalExpText.Format(data.addedExp, data.nextReqExp);
                levelText.Format(data.prevLevel);
            }

            /// <summary>
            /// Pauses the sequence and passes rankupCb the level just filled plus an action that
            /// resumes it; if that action is never called, the sequence stays paused and cb never
            /// runs.
            /// </summary>
            DG.Tweening.TweenCallback MakeResult(int level, Action<int,Action> rankupCb)
            {
                return new DG.Tweening.TweenCallback(() => {
                    gaugeSeq.Pause(); //停める

                    //レベルアップ演出を見せる
                    rankupCb(level, () => {
                        gaugeSeq.Play();
                    });
                });
            }

            /// <summary>
            /// -1 means no loop sound is playing; otherwise it holds the value PlayLoopSound
            /// returned, for StopSound.
            /// </summary>
            int seIndex = -1;
            DG.Tweening.TweenCallback PlayGaugeStart(ExpGaugeData data)
            {
                return new DG.Tweening.TweenCallback(() =>
                {
                    // A capped segment leaves gauges and total text as they were and only updates
                    // the level.
                    if(data.noGaugeUpdate == false)
                    {
                        addExpGauge.fillAmount = data.curPer;
                        currentExpGauge.fillAmount = data.curPer;
                        totalExpText.Format(data.addedExp, data.nextReqExp);
                    }
                    
                    levelText.Format(data.prevLevel);
                });
            }

            private long CurrentLevelExp(int level)
            {
                // Level n starts at the max_exp of level n-1, and level 1 starts at 0.
                --level;
                if (level < 1) { return 0; }
                var masterData = MasterDataStore.GetUserLevel(level);
                return masterData.max_exp;
            }

            private long NextLevelExp(int level)
            {
                var masterData = MasterDataStore.GetUserLevel(level);
                if (masterData == null)
                {
                    UnityEngine.Debug.LogError("Max level");
                    // A missing level falls back to its start, which gives zero width and zero
                    // fill fractions.
                    return CurrentLevelExp(level);
                }
                return masterData.max_exp;
            }

            private bool CheckLevelExist(int level)
            {
                var masterData = MasterDataStore.GetUserLevel(level);
                return masterData != null;
            }
        }
    }
}
