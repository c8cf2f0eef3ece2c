/*
 * Drives the team part of the battle result as a state machine over up to three pair panels. Setup
 * places each parameter into a pair slot and records whether any level changed; Play shows the
 * enabled pairs a frame later. Once OnShowAnimationFinish is called the stages run in order:
 * experience bonus on every pair, character level-ups on the enabled pairs, then relation gains on
 * every pair, each stage waiting until every pair has reported back through a counting callback.
 * After a final wait the state becomes Finished and rootCtr.OnNext is called, while OnSkip cuts
 * the current stage short.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    namespace BattleResult.UI
    {
        public class BattleResultTeamPanelController : MonoBehaviour
        {
            public List<BattleResultPairController> pairs;
            public BattleResultWinController rootCtr;
            public Animator animator;

            private const int MAX_PAIR_NUM = 3;
            /// <summary>
            /// Slot numbers still free; each filled slot is removed so parameters without an order
            /// can take the lowest free one. It is never refilled, so it carries over between Setup
            /// calls on this instance.
            /// </summary>
            private List<int> emptyOrder = new List<int>() { 1, 2, 3 };

            public float waitNextPanel = 1f;            //次のパネルに行くまで待つ時間
            public float waitExpAnimation = 1f;         //ボーナスの演出を見せた後base経験値の演出を見せるまでの待ち時間
            public float waitRelation = 1f;             //base経験値の演出を見せた後、絆上昇を見せるまでの待ち時間

            /// <summary>
            /// Extra delay added before waitNextPanel when no level changed at all.
            /// </summary>
            public float NoLevelupWaitTime = 2f;

            /// <summary>
            /// Number of pairs that have reported the bonus stage done.
            /// </summary>
            int playedExpBonusCount;
            /// <summary>
            /// Shared counter for the character stage and, after a reset, for the relation stage.
            /// </summary>
            int playedCount;
            private State currentState;

            bool noLevelup;

            /// <summary>
            /// Pairs with an explicit order are placed first so unordered ones fill what remains.
            /// Example with orders 2, 0, 0: the first goes to slot 2 leaving {1, 3}, then the
            /// unordered ones take slot 1 and then slot 3, because emptyOrder[0] is read again for
            /// each; a fourth unordered entry would find the list empty and throw.
            /// </summary>
            public void Setup(List<BattleResultTeamPanelParameter> param)
            {
                currentState = State.None;
                // Every pair starts hidden and disabled; only slots that receive a parameter are
                // enabled again.
                foreach (var p in pairs)
                {
                    p.Show(false);
                    p.Enable = false;
                }

                param.Where(p => 0 < p.order).ToList().ForEach(p => Setup(p.order, p));

                param.Where(p => p.order == 0).ToList().ForEach(p => Setup(emptyOrder[0], p));

                //レベルアップチェック
                CheckLevelup(param);
            }

            /// <summary>
            /// order is 1-based; outside 1 to 3 it only logs and leaves the free-slot list
            /// untouched. A repeated order sets up the same pair again, and removing a number
            /// already taken changes nothing.
            /// </summary>
            public void Setup(int order, BattleResultTeamPanelParameter param)
            {
                int index = order - 1;
                if (index < 0 || MAX_PAIR_NUM <= index)
                {
                    Debug.LogWarning("failed order. " + order);
                    return;
                }

                pairs[index].Show(false);
                pairs[index].Enable = false;
                pairs[index].Setup(param);
                pairs[index].Enable = true;
                emptyOrder.Remove(order);
            }

            /// <summary>
            /// A change in relation level, or in the main or sub level where those exist, counts as
            /// a level-up; an empty list gives noLevelup true.
            /// </summary>
            private void CheckLevelup(List<BattleResultTeamPanelParameter> param)
            {
                bool anyLevelUp = false;
                foreach (var p in param)
                {
                    anyLevelUp |= p.relationLevel != p.relationPrevLevel;
                    if (p.main != null)
                    {
                        anyLevelUp |= p.main.prevLevel != p.main.currentLevel;
                    }
                    if (p.sub != null)
                    {
                        anyLevelUp |= p.sub.prevLevel != p.sub.currentLevel;
                    }
                }

                noLevelup = !anyLevelUp;
            }

            /// <summary>
            /// Enters ShowAnimation, the only state in which OnShowAnimationFinish moves on.
            /// </summary>
            public void Play()
            {
                currentState = State.ShowAnimation;
                gameObject.SetActive(true);
                //開始で1フレーム遅らせる
                Observable.NextFrame().Subscribe(_ =>
                {
                    foreach (var p in pairs)
                    {
                        p.Show(p.Enable);
                    }
                });
            }

            public void End()
            {
                animator.SetBool("Finished", true);
            }

            //=========================================
            // レベルアップ演出前
            //=========================================
            public void OnShowAnimationFinish()
            {
                // Acts only in ShowAnimation, so the bonus stage starts once even if this is
                // called again.
                if(currentState != State.ShowAnimation) { return; }
                ShowExpBonusAnimation();
            }

            //=========================================
            // ボーナス経験値出現
            //=========================================
            private void ShowExpBonusAnimation()
            {
                currentState = State.ShowExpBonusAnimation;

                foreach (var p in pairs)
                {
                    // Disabled pairs are asked as well, since ExpBonusCallback waits for one call
                    // per pair in the list.
                    p.PlayExpBonus(ExpBonusCallback);
                }
            }

            /// <summary>
            /// Exp表示後
            /// </summary>
            private void ExpBonusCallback()
            {
                playedExpBonusCount++;
                // With <=, calls past the count still start ShowPairAnimation, whose state check
                // then does nothing.
                if (pairs.Count <= playedExpBonusCount)
                {
                    StartCoroutine(ShowPairAnimation());
                }
            }

            private IEnumerator ShowPairAnimation()
            {
                // The state changes before the wait, so a second start during the wait, e.g. from
                // OnSkip and then the pair callbacks, falls through.
                if(currentState == State.ShowExpBonusAnimation)
                {
                    currentState = State.ShowPairAnimation;
                    yield return new WaitForSeconds(waitExpAnimation);

                    //チームごとのLVアップ
                    foreach (var p in pairs)
                    {
                        if (p.Enable)
                        {
                            p.PlayChara(PlayCallback);
                        }
                        else
                        {
                            // Disabled pairs play nothing, so they are counted here to let
                            // PlayCallback reach pairs.Count from the enabled ones; with two of
                            // three enabled, playedCount starts at 1 and the second enabled
                            // callback brings it to 3.
                            ++playedCount;
                        }
                    }
                }
            }

            private void PlayCallback()
            {
                playedCount++;
                if (pairs.Count <= playedCount)
                {
                    StartCoroutine(ShowRelation());
                }
            }

            //=========================================
            // 絆上昇
            //=========================================
            private IEnumerator ShowRelation()
            {
                if(currentState == State.ShowPairAnimation )
                {
                    currentState = State.ShowRelationAnimation;
                    yield return new WaitForSeconds(waitRelation);

                    // Reset because the character stage left it at pairs.Count and the relation
                    // stage reuses it.
                    playedCount = 0;
                    foreach (var p in pairs)
                    {
                        p.PlayRelation(PlayRelationCallback);
                    }
                }
            }

            private void PlayRelationCallback()
            {
                playedCount++;
                if (pairs.Count <= playedCount)
                {
                    StartCoroutine(OnFinishWait());
                }
            }

            private IEnumerator OnFinishWait()
            {
                // noLevelup adds NoLevelupWaitTime before the usual waitNextPanel, e.g. 2 + 1 = 3
                // seconds with the default values.
                if(noLevelup)
                {
                    yield return new WaitForSeconds(NoLevelupWaitTime);
                }
                yield return new WaitForSeconds(waitNextPanel);
                OnFinish();
            }

            private void OnFinish()
            {
                // OnSkip may call this directly while OnFinishWait is still running; the state
                // check lets only the first call reach rootCtr.OnNext.
                if(currentState == State.ShowRelationAnimation)
                {
                    currentState = State.Finished;
                    rootCtr.OnNext();
                }
            }

            //=========================================
            // スキップ
            //=========================================
            public void OnSkip()
            {
                switch (currentState)
                {
                    case State.ShowAnimation:
                        // Sets the animator time to the length of the current state on layer 0 and
                        // continues as if the show animation had ended.
                        var info = animator.GetCurrentAnimatorStateInfo(0);
                        animator.SetTime(info.length);
                        OnShowAnimationFinish();
                        break;
                    case State.ShowExpBonusAnimation:
                        // Each skip jumps the pairs to their end state and starts the next stage
                        // directly; the state checks in the coroutines keep that stage from
                        // starting twice when the pairs' own callbacks also arrive.
                        foreach(var p in pairs)
                        {
                            p.SkipExpBonus();
                        }
                        StartCoroutine(ShowPairAnimation());
                        break;
                    case State.ShowPairAnimation:
                        foreach (var p in pairs)
                        {
                            p.SkipCharaAnimation();
                        }
                        StartCoroutine(ShowRelation());
                        break;
                    case State.ShowRelationAnimation:
                        foreach (var p in pairs)
                        {
                            p.SkipRelation();
                        }
                        OnFinish();
                        break;
                }
            }

            /// <summary>
            /// Stages in the order they run; Setup sets None until Play, and OnSkip does nothing in
            /// None or Finished.
            /// </summary>
            enum State
            {
                None,
                ShowAnimation,
                ShowExpBonusAnimation,
                ShowPairAnimation,
                ShowRelationAnimation,
                Finished,
            }
        }
    }
}
