/*
 * Shows the familiarity-level gain after a battle as one gauge fill per level crossed, using level
 * thresholds from MasterDataStore.GetFamiliarityLevelData. Setup splits the gained experience into
 * per-level segments stored in gauges and puts the gauge and level text at the starting state.
 * Play turns those segments into one DOTween sequence that refills the gauge level by level,
 * spawns a level-up effect between segments and finally calls the caller's callback. Skip kills
 * that sequence and jumps to the last segment. Setup must run before Play or Skip, and Disable
 * makes Play report completion at once without showing anything.
 */
using UnityEngine;
using DG.Tweening;
using Y3.Data;
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;

namespace Battle
{
    /* 絆上昇結果 */
    namespace BattleResult.UI
    {
        public class BattleResultRelationInfo : MonoBehaviour
        { 
            [SerializeField]
            FormatText levelText;
            [SerializeField]
            FormatText expText;
            [SerializeField]
            UnityEngine.UI.Image gauge;
            [SerializeField]
            GameObject levelupObject;
            private int prevLevel;
            private int nextLevel;
            /// <summary>
            /// True until Setup runs and again after Disable; while true, Play calls its callback
            /// immediately and Skip returns before touching the gauge.
            /// </summary>
            private bool isDisable = true;

            public float duration = 1f;
            public Animator anime;

            /// <summary>
            /// One gauge segment for a single level: curExp is the experience already inside the
            /// level when the segment starts, addedExp the amount inside it when the segment ends,
            /// nextReqExp the level's width, and the Per fields are those two as fill fractions.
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

                    // A zero-width level, which NextLevelExp produces for a missing entry, yields
                    // 0 instead of dividing by zero; e.g. curExp 100 of nextReqExp 200 gives
                    // curPer 0.5.
                    ret.curPer = nextReqExp == 0 ? 0f : (float)curExp / nextReqExp;
                    ret.addedPer = nextReqExp == 0 ? 0f : (float)addedExp / nextReqExp;

                    return ret;
                }
            }
            /// <summary>
            /// Filled by Setup in level order; gauges[0] is the starting state and the last entry
            /// the final one.
            /// </summary>
            List<ExpGaugeData> gauges = new List<ExpGaugeData>();

            float afterFillAmount;

            public void Disable()
            {
                isDisable = true;
                Show(false);
            }

            /// <summary>
            /// Requires prevLevel &lt;= nextLevel, otherwise no segment is added and reading
            /// gauges[0] throws.
            /// </summary>
            public void Setup(int prevLevel, int nextLevel, int addExp, long currentExp, long totalExp)
            {
                this.prevLevel = prevLevel;
                this.nextLevel = nextLevel;
                levelText.Format(prevLevel);
                levelupObject.SetActive(false);

                expText.Format(addExp);

                // rest is the gained experience not yet placed in a segment, and each level takes
                // as much as fits. Example with level 1 ending at 100, level 2 at 300, level 3 at
                // 600, prevLevel 2, nextLevel 3, addExp 150, currentExp 350: level 2 is 200 wide,
                // starts at 350-150-100 = 100, fills to min(250, 200) = 200 and leaves rest 50;
                // level 3 starts at 0 and fills to 50 of 300.
                int rest = addExp;
                for (int level = prevLevel; level <= nextLevel; ++level)
                {
                    var prevExp = CurrentLevelExp(level);
                    var requireExp = NextLevelExp(level) - prevExp;

                    // Only the first level starts partly filled, with the pre-battle experience
                    // inside it; later levels start empty.
                    var current = level == prevLevel ? (long)(currentExp - addExp - prevExp) : 0;
                    var rate = (long)Mathf.Min(current + rest, requireExp);

                    var gaugeData = ExpGaugeData.Make(level, level + 1, current, rate, requireExp);
                    gauges.Add(gaugeData);
                    rest -= (int)(rate - current);

                    // When the following level has no master entry the current one is the cap: the
                    // segment is flagged so Play leaves the gauge alone, and the loop stops even
                    // if nextLevel is higher.
                    if(!CheckLevelExist(level + 1))
                    {
                        gaugeData.noGaugeUpdate = true;
                        break;
                    }
                }

                // Show the starting state so the panel looks right before Play runs.
                gauge.fillAmount = gauges[0].curPer;
                levelText.Format(gauges[0].prevLevel);

                Show(false);
                isDisable = false;
            }

            DG.Tweening.Sequence gaugeSeq;
            private bool isSkip;

            /// <summary>
            /// After Skip this returns without calling cb at all; when disabled it calls cb right
            /// away.
            /// </summary>
            public void Play(System.Action cb)
            {
                if(isSkip)
                {
                    return;
                }
                
                if (isDisable)
                {
                    cb();
                    return;
                }

                Show(true);
                anime.SetBool("Show", true);

                gaugeSeq = DOTween.Sequence();
                var index = 0;
                foreach (var data in gauges)
                {
                    // Each segment first resets the gauge to its start fill, shows its level and
                    // plays the gain sound.
                    gaugeSeq.AppendCallback(PlayGaugeStart(data));

                    if (0 < index) //最初のゲージ以外だったらレベルアップさせる
                    {
                        // Clones the hidden levelupObject template under the same parent with the
                        // same position and scale, so every level crossed gets its own effect.
                        gaugeSeq.AppendCallback(() =>
                        {
                            var levelupAnime = GameObject.Instantiate(levelupObject);
                            levelupAnime.transform.SetParent(levelupObject.transform.parent);
                            levelupAnime.transform.localPosition = levelupObject.transform.localPosition;
                            levelupAnime.transform.localScale = levelupObject.transform.localScale;
                            levelupAnime.SetActive(true);
                        });
                    }

                    if (data.noGaugeUpdate == false)
                    {
                        gaugeSeq.AppendInterval(0.01f);

                        // Fill time is proportional to the distance covered: with duration 1,
                        // going from 0.5 to 1.0 takes 0.5 seconds.
                        float delta = duration * (data.addedPer - data.curPer);
                        gaugeSeq.Append(gauge.DOFillAmount(data.addedPer, delta));
                    }

                    ++index;
                }

                // cb runs only when the whole sequence finishes; Skip kills the sequence without
                // completing it, so cb is not reached from here in that case.
                gaugeSeq.AppendCallback(() =>
                {
                    cb();
                });
            }

            /// <summary>
            /// Sets isSkip first so a later Play does nothing, then shows the last segment's end
            /// fill and level.
            /// </summary>
            public void Skip()
            {
                isSkip = true;
                if(isDisable) { return; }
                Show(true);
                if (gaugeSeq != null) { gaugeSeq.Kill(); }
                var data = gauges[gauges.Count - 1];
                gauge.fillAmount = data.addedPer;
                levelText.Format(data.prevLevel);
            }

            public void Show(bool flg)
            {
                gameObject.SetActive(flg);
            }

            //現在のレベルの開始経験値を返す
            private long CurrentLevelExp(int level)
            {
                // A level starts where the previous one ends, so the start of level n is the
                // max_exp of level n-1, and level 1 starts at 0.
                --level;
                if (level < 1) { return 0; }
                var masterData = MasterDataStore.GetFamiliarityLevelData(level);
                return masterData.max_exp;
            }

            //次のレベルに必要な経験値を返す
            private long NextLevelExp(int level)
            {
                var masterData = MasterDataStore.GetFamiliarityLevelData(level);
                if (masterData == null)
                {
                    Debug.LogError("Max level");
                    // With no entry for this level the width becomes zero, which Make turns into
                    // zero fill fractions.
                    return CurrentLevelExp(level);
                }
                return masterData.max_exp;
            }

            private bool CheckLevelExist(int level)
            {
                var masterData = MasterDataStore.GetFamiliarityLevelData(level);
                return masterData != null;
            }

            DG.Tweening.TweenCallback PlayGaugeStart(ExpGaugeData data)
            {
                return new DG.Tweening.TweenCallback(() =>
                {
                    if (data.noGaugeUpdate == false)
                    {
                        gauge.fillAmount = data.curPer;
                    }

                    levelText.Format(data.prevLevel);

                    // 経験値獲得SEを鳴らす
                    BattleMain.BattleUtil.PlaySoundRx(DRAVILOR.Sound.SEList.battle_se_086);
                });
            }
        }
    }
}
