/*
 * Base controller for the battle result scene. On Awake it hides the result animator and starts a
 * timer for the length of the result clip, or of the animator's current state when no clip is set;
 * when the timer fires, OnAnimationFinish clears waitAnimation. Each of the three navigation
 * handlers runs FinalizeBattleScene, which restores modal sorting, time scale and the header, and
 * then loads the battle terminator scene with a follow-up scene. The story and club routes also
 * clear the stored story result and battle data first. The club route also resets scene history to
 * a single Home entry.
 */
using System;
using Battle.BattleMain;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Y3.Data;
using Y3.Scene;
using Y3.Sound;

namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面のコントローラー。
    /// </summary>
    public class BattleResultController : SceneRootController
    {
        /// <summary>
        /// リザルトアニメーター
        /// </summary>
        [SerializeField]
        protected Animator resultAnimator;

        /// <summary>
        /// リザルトアニメーター用クリップ
        /// </summary>
        [SerializeField]
        protected AnimationClip resultAnimatorClip;

        /// <summary>
        /// リザルトアニメーション終了後待機時間有フラグ
        /// </summary>
        protected bool waitAnimation = true;

        /// <summary>
        /// 初期設定を行う。
        /// </summary>
        protected virtual void Awake()
        {
            Conductor.Initialize();

            resultAnimator.gameObject.SetActive(false);
            // Fallback duration is the length of layer 0's current state, used only when
            // resultAnimatorClip is not assigned.
            var ainmInfo = resultAnimator.GetCurrentAnimatorStateInfo(0);
            var wait = ainmInfo.length;
            if(resultAnimatorClip != null)
            {
                wait = resultAnimatorClip.length;
            }

            // One-shot timer: with a 3.5 s clip, OnAnimationFinish runs once, 3.5 s after Awake;
            // subclasses override it to react when the animation period is over.
            UniRx.Observable.Timer(TimeSpan.FromSeconds(wait))
                .Subscribe(_ => 
                {
                    OnAnimationFinish();
                });
        }

        /// <summary>
        /// リザルトアニメーションの終了を呼ぶ
        /// </summary>
        public virtual void OnAnimationFinish()
        {
            // Overrides call this base so that waitAnimation is cleared whatever else they do.
            waitAnimation = false;
        }

        /// <summary>
        /// 戦闘を終了して再戦する。
        /// </summary>
        public void OnRetryBattle()
        {
            // Unlike the other two routes, retry leaves StoryResultData and the battle data in
            // DataStore untouched before the terminator scene moves on to the story sub scene.
            FinalizeBattleScene();
            SceneTransfer.LoadSceneSingle(
                "App/Scenes/Battle/BattleTerminatorScene",
                null,
                "App/Scenes/Story/StoryScene_Sub",
                true);
        }

        /// <summary>
        /// 戦闘を終了してストーリーに戻る。
        /// </summary>
        public void OnGotoStory()
        {
            // The story result and battle data are cleared before finalising, so nothing from this
            // battle stays in DataStore when the story scene opens.
            DataStore.StoryResultData = null;
            DataStore.ClearBattleData();
            FinalizeBattleScene();
            SceneTransfer.LoadSceneSingle(
                "App/Scenes/Battle/BattleTerminatorScene",
                null,
                "App/Scenes/Story/StoryScene_Sub",
                true);
        }

        /// <summary>
        /// 戦闘終了し、クラブへ戻る。
        /// </summary>
        public void OnGotoClub()
        {
            DataStore.StoryResultData = null;
            DataStore.ClearBattleData();
            FinalizeBattleScene();
            // History is cleared and Home is pushed as its only entry, so the history no longer
            // holds the battle scenes when the card scene opens.
            SceneTransfer.ClearHistory();
            SceneTransfer.PushHistory("App/Scenes/HomeScene", LoadSceneMode.Single);
            SceneTransfer.LoadSceneSingle(
                "App/Scenes/Battle/BattleTerminatorScene",
                null,
                "App/Scenes/Card/CardScene",
                true);
        }

        /// <summary>
        /// 戦闘終了処理。
        /// </summary>
        protected void FinalizeBattleScene()
        {
            // Modal sorting goes back to Normal and time scale to 1, so the next scene runs with
            // normal settings whatever the battle left set.
            biscuit.Utils.SingletonMonoBehaviour<ModalController>.Instance.SortingLayerMode = ModalController.SortingLayerModeType.Normal;
            Time.timeScale = 1f;
            // The header and the footer that the battle hid come back (the header may not exist in this scene).
            if (HeaderManager.Instance != null)
            {
                HeaderManager.Instance.ChangeToBattle(false);
            }
        }
    }
}
