/*
 * Runs the reward panel of a battle result as a chain of coroutines: clear bonuses, then user
 * experience, then a money count-up, then item reveals, and finally hands control to the root
 * controller. Each stage checks the shared currentState, sets its own value, and checks again
 * before it starts the next stage, so a stage that OnSkip has moved past never starts a second
 * successor. Setup must run before Play. The chain starts only when the show animation reports its
 * end through OnShowAnimationFinish while the state is ShowAnimation. OnSkip sets the running
 * stage to its final look and starts the next stage directly.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Y3.Sound;
using Battle.BattleMain;
using DRAVILOR.Sound;


namespace Battle.BattleResult.UI
{
    /// <summary>
    /// 報酬受け取り画面コントローラ
    /// </summary>
    public class BattleResultItemPanelController : MonoBehaviour
    {
        /// <summary>
        /// Stages in the order they run; Wait is entered only when a skipped experience stage still
        /// has to show the final rank-up panel before money.
        /// </summary>
        enum State
        {
            None,
            ShowAnimation,
            ShowClearBonus,
            ShowExp,
            ShowMoney,
            ShowItem,
            Finished,
            Wait,
            
        };

        public BattleResultClearBonusInfo scenarioBonusStarObj;
        public BattleResultClearBonusInfo speedBonusStarObj;
        public BattleResultClearBonusInfo nodeadBonusStarObj;
        public BattleResultUserExpInfo expInfo;
        public Text addMoneyText;
        public Text currentMoneyText;
        public GameObject itemPrefab;
        /// <summary>
        /// Filled by Setup, in the order of p.items, with only the instances whose Setup succeeded;
        /// both the reveal loop and OnSkip walk this list.
        /// </summary>
        public List<BattleResultTreasureItemInfo> items = new List<BattleResultTreasureItemInfo>();
        public BattleResultWinController rootCtr;
        public GameObject nextButton;
        public GameObject skipButton;
        public ScrollRect scrollView;
        /// <summary>
        /// Stored by Setup and read by every later stage, so Setup must run before any stage
        /// starts.
        /// </summary>
        private BattleResultItemPanelParameter p;
        public BattleResultRankupPanelController rankupPanelCtr;
        public Animator animator;

        // 表示終了後から次の画面に行くまで待つ時間
        public float WaitNextPanel = 1.0f;

        // 経験値表示終わりから加算が始まるまで待つ時間
        public float WaitMoneyAnimation = 0.5f;

        // お金表示終わりからアイテムの表示が始まるまで待つ時間
        public float WaitItemOpenBefore = 0.5f;

        // アイテム表示間隔
        public float WaitItemNextOpen = 0.5f;

        // マネー加算アニメーション時間
        public float AddMoneyAnimationTime = 0.5f;

        /// <summary>
        /// The handles are kept so OnSkip can stop whichever stage coroutine is running.
        /// </summary>
        private Coroutine coroutineClearBonus;
        private Coroutine coroutineRankExp;
        private Coroutine coroutineMoney;
        private Coroutine coroutineItem;
        /// <summary>
        /// Kept so OnSkip can kill the count-up, which also stops its looping sound through OnKill.
        /// </summary>
        private Sequence moneySeq;
        private State currentState;

        /// <summary>
        /// 報酬受け取り画面の初期値設定
        /// </summary>
        /// <param name="p"></param>
        public void Setup(BattleResultItemPanelParameter p)
        {
            // Resetting to None makes OnShowAnimationFinish ignore calls until Play sets
            // ShowAnimation.
            currentState = State.None;
            this.p = p;

            // scenarioボーナスの設定
            this.scenarioBonusStarObj.Setup(p.scenarioBonus);

            // speedボーナスの設定
            this.speedBonusStarObj.Setup(p.speedBonus);

            // nodeadボーナスの設定
            this.nodeadBonusStarObj.Setup(p.nodeadBonus);

            // ユーザー経験値プロフィールのセットアップ
            this.expInfo.Setup(p.prevUserRank, p.nextUserRank, p.addExp, p.currentExp, p.totalExp);

            // スターターマネーの設定
            this.addMoneyText.text = p.addMoney.ToString();
            // The display starts at the balance before the reward: with currentMoney 1500 and
            // addMoney 300 it shows 1200, and the money stage counts up from there to 1500.
            this.currentMoneyText.text = (p.currentMoney - p.addMoney).ToString();

            // ループを防ぐためにScrollRectのinputは最初から止めておく
            scrollView.enabled = false;

            // 報酬アイテムリストの作成
            foreach (var a in p.items)
            {
                // Every reward gets a copy of the template prefab; a copy whose Setup returns
                // false is never parented, activated or listed.
                var g = UnityEngine.Object.Instantiate(itemPrefab);
                var info = g.GetComponent<BattleResultTreasureItemInfo>();
                if (info.Setup(a))
                {
                    // Parenting under the template's parent puts the copy in the same scrolling
                    // content; position and scale are reset after reparenting.
                    g.transform.SetParent(itemPrefab.transform.parent);
                    g.transform.localPosition = Vector3.zero;
                    g.transform.localScale = Vector3.one;
                    g.SetActive(true);
                    items.Add(info);
                }
            }
            // The next button stays hidden until End turns it on.
            nextButton.SetActive(false);
        }

        /// <summary>
        /// 報酬受け取り画面を開く
        /// </summary>
        public void Play()
        {
            // Activating the object starts its show animation, and the state lets that animation's
            // finish callback start the chain.
            currentState = State.ShowAnimation;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 表示アニメーション終了後に呼ばれる
        /// </summary>
        public void OnShowAnimationFinish()
        {
            // Finish events that arrive before Play, or after the chain has moved on, are ignored.
            if (currentState != State.ShowAnimation)
                return;

            this.coroutineClearBonus = StartCoroutine(PlayClearBonus());
        }

        /// <summary>
        /// クリアボーナスを再生する
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlayClearBonus()
        {
            if (currentState != State.ShowAnimation)
                yield break;

            currentState = State.ShowClearBonus;

            // count holds the number of finished bonuses, and each step waits for its own total,
            // so the three bonuses play one after another in fixed order. A bonus that was not
            // earned is counted at once without playing, so its wait passes on the next frame.
            int count = 0;

            // scenarioボーナスの再生
            if (p.scenarioBonus)
            {
                scenarioBonusStarObj.Play(() => { count++; });
            }
            else
            {
                count++;
            }
            yield return new WaitUntil(() => count == 1);

            // speedボーナスの再生
            if (p.speedBonus)
            {
                speedBonusStarObj.Play(() => { count++;  });
            }
            else
            {
                count++;
            }
            yield return new WaitUntil(() => count == 2);

            // nodeadボーナスの再生
            if (p.nodeadBonus)
            {
                nodeadBonusStarObj.Play(() => { count++; });
            }
            else
            {
                count++;
            }
            yield return new WaitUntil(() => count == 3);


            // If OnSkip handled this stage it has already started the experience stage, so the
            // chain goes on only while the state is still ShowClearBonus.
            if (currentState != State.ShowClearBonus)
                yield break;

            this.coroutineRankExp = StartCoroutine(PlayRankExpAnimation());
        }

        IEnumerator PlayRankExpAnimation()
        {
            if (currentState != State.ShowClearBonus)
                yield break;
            
            currentState = State.ShowExp;

            bool waitExpAnimationFlg = false;
            // The first callback marks the end of the gauge animation; RankupAnimationCB is handed
            // over for the level-up display.
            expInfo.Play(() => { waitExpAnimationFlg = true; }, RankupAnimationCB);
            yield return new WaitUntil(() => waitExpAnimationFlg);

            // Pause of WaitMoneyAnimation seconds between the experience gauge and the money
            // count-up.
            yield return new WaitForSeconds(WaitMoneyAnimation);

            if (currentState != State.ShowExp)
                yield break;
            
            this.coroutineMoney = StartCoroutine(PlayMoneyAnimation());
        }

        /// <summary>
        /// 経験値表示後に呼ばれる
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlayMoneyAnimation()
        {
            // RankUpAnimationがスキップで終わる際 Wait になるので、Waitも許容する
            if (currentState != State.ShowExp && currentState != State.Wait)
                yield break;

            currentState = State.ShowMoney;

            // Cleared only by OnComplete; when OnSkip kills the sequence it also stops this
            // coroutine, so the wait never hangs.
            bool waitMoneyFlg = true;

            moneySeq = DOTween.Sequence();

            // Both callbacks capture seIndex, so OnKill stops the same loop OnStart began; with
            // DOTween's default auto-kill, the sound also ends when the count-up completes.
            int seIndex = -1;
            moneySeq.OnStart(() =>
                {
                    seIndex = BattleUtil.PlayLoopSound(SEList.battle_se_076);
                });
            moneySeq.OnKill(() =>
                {
                    BattleUtil.StopSound(seIndex);
                });

            // Tweens the shown number from the pre-reward balance to currentMoney over
            // AddMoneyAnimationTime, flooring each step, so 1349.7 is shown as 1349.
            moneySeq.Append(DOVirtual.Float(p.currentMoney - p.addMoney, p.currentMoney, AddMoneyAnimationTime, (v) =>
                {
                    int a = Mathf.FloorToInt(v);
                    this.currentMoneyText.text = a.ToString();
                }));
            moneySeq.OnComplete(() =>
                {
                    waitMoneyFlg = false;
                });


            yield return new WaitUntil(() => waitMoneyFlg == false);

            // Pause of WaitItemOpenBefore seconds before the first item opens.
            yield return new WaitForSeconds(WaitItemOpenBefore);

            if (currentState != State.ShowMoney)
                yield break;

            this.coroutineItem = StartCoroutine(PlayItemAnimation());
        }


        /// <summary>
        /// マネー加算アニメーション終了後のアイテム再生処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlayItemAnimation()
        {
            if (currentState != State.ShowMoney)
                yield break;

            currentState = State.ShowItem;

            // This local hides the ScrollRect field; here it is the content transform that holds
            // the item copies.
            var scrollView = itemPrefab.transform.parent;
            var scrollViewPos = new Vector3(scrollView.transform.localPosition.x, scrollView.transform.localPosition.y, scrollView.transform.localPosition.z);
            // The visible width is taken from the RectTransform two levels above the content.
            var rt = scrollView.transform.parent.transform.parent.GetComponent<RectTransform>().rect;
            var scrollMaskWidth = Mathf.Abs(rt.width);

            foreach (var i in items)
            {
                var r = i.GetComponent<RectTransform>();
                var itemWidth = r.rect.width;
                // When an item's x plus half its width passes the visible width, the content
                // slides left by the overflow: with width 800 and an item at x 900 that is 200
                // wide, 800 < 1000, so the content moves to -(900 - 800 + 100) = -200.
                if (scrollMaskWidth < i.transform.localPosition.x + itemWidth / 2)
                {
                    // ScrollViewを出現させるアニメーション
                    scrollViewPos.x = -(i.transform.localPosition.x - scrollMaskWidth + itemWidth / 2);
                    scrollView.transform.DOLocalMoveX(scrollViewPos.x, 0.5f);
                }
                i.Play();
                // Items open one per WaitItemNextOpen seconds, in list order.
                yield return new WaitForSeconds(WaitItemNextOpen);
            }

            // ここでScrollRectのイベントを捕捉できるように
            this.scrollView.enabled = true;

            var waitTime = WaitNextPanel;
            yield return new WaitForSeconds(waitTime);

            // Reached after the last item and a pause of WaitNextPanel seconds.
            OnFinish();
        }

        private void OnFinish()
        {
            // The item coroutine and OnSkip can both call this, and the guard makes rootCtr.OnNext
            // run only once.
            if (currentState != State.ShowItem)
                return;

            currentState = State.Finished;
            skipButton.gameObject.SetActive(false);
            rootCtr.OnNext();
        }


        /// <summary>
        /// Shows the rank-up panel for level; when the panel calls its stored callback, the panel
        /// is closed and cb lets the caller continue.
        /// </summary>
        void RankupAnimationCB(int level, Action cb)
        {
            rankupPanelCtr.Play(level, () =>
                {
                    rankupPanelCtr.End();
                    cb();
                });
        }

        /// <summary>
        /// アニメーション終了になったら呼ぶ
        /// </summary>
        public void End()
        {
            nextButton.SetActive(true);
            rankupPanelCtr.End();
        }

        /// <summary>
        /// スキップボタンから呼ばれる
        /// </summary>
        public void OnSkip()
        {
            // ShowAnimation, Wait, Finished and None fall through with no action, so a skip only
            // takes effect once a stage is running.
            switch (currentState)
            {
                case State.ShowAnimation:
                    break;
                case State.ShowClearBonus:
                    // The coroutine is stopped first so that its pending wait cannot start a
                    // second experience stage after this one.
                    StopCoroutine(coroutineClearBonus);
                    this.scenarioBonusStarObj.Skip();
                    this.speedBonusStarObj.Skip();
                    this.nodeadBonusStarObj.Skip();
                    this.coroutineRankExp = StartCoroutine(PlayRankExpAnimation());
                    break;
                case State.ShowExp:
                    StopCoroutine(coroutineRankExp);
                    expInfo.Skip();
                    if (rankupPanelCtr.IsPlay)
                        rankupPanelCtr.End();

                    // On a rank-up, the panel for nextUserRank - 1 still has to appear if it has
                    // not been shown: with ranks 3 to 6 the key is 5, and if PlayedLevel is 4 that
                    // panel opens and money waits in Wait until it closes.
                    if (p.prevUserRank < p.nextUserRank && rankupPanelCtr.PlayedLevel < p.nextUserRank - 1)
                    {
                        currentState = State.Wait;
                        RankupAnimationCB(p.nextUserRank - 1, () =>
                            {
                                this.coroutineMoney = StartCoroutine(PlayMoneyAnimation());
                            });
                    }
                    else
                    {
                        this.coroutineMoney = StartCoroutine(PlayMoneyAnimation());
                    }
                    break;
                case State.ShowMoney:
                    StopCoroutine(coroutineMoney);
                    // Kill fires OnKill, which stops the loop sound. OnComplete never runs, so the
                    // final balance is written here directly.
                    moneySeq.Kill();
                    this.currentMoneyText.text = p.currentMoney.ToString();
                    this.coroutineItem = StartCoroutine(PlayItemAnimation());
                    break;
                case State.ShowItem:
                    StopCoroutine(coroutineItem);
                    foreach (var i in items)
                        i.Skip();
                    // Scroll input is turned back on, as the normal end of the item stage does.
                    this.scrollView.enabled = true;
                    OnFinish();
                    break;
            }

        }

    }
}
