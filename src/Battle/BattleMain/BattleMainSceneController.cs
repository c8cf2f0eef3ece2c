/*
 * Runs the battle scene. Awake chooses stage and episode data from tutorial data or the stored
 * battle data and looks up the master stage record. Start publishes this instance as the static
 * GameController, registers sound cue sheets, builds the state machine with its global state and
 * initialize state, and seeds per-card counters. Each frame GameUpdate may open a tutorial dialog
 * and then advances the state machine, and incoming telegrams are forwarded to it too. The class
 * also holds the shared skill gauge and handles speed toggling, pausing, and retiring. Retiring
 * reports to the server and then loads the terminator scene.
 */
using Y3;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Sound;
using Y3.Tutorial;
using Y3.Utils;

using UniRx;
using LitJson;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
    /// <summary>
    /// バトル部分Scene　全体管理クラス
    /// </summary>
    public class BattleMainSceneController : BattleObject
    {
        /// <summary>
        /// 最大スキルゲージ
        /// </summary>
        private const float MAX_SKILL_POINT = 100;

        /// <summary>
        /// 自軍ボス撃破
        /// </summary>
        public bool isDestroyBoss = false;

        /// <summary>
        /// プレイヤーの無敵モードの有無。。。
        /// </summary>
        [HideInInspector]
        public bool IsPlayerInvincible = false;

        /// <summary>
        /// 敵軍の無敵モードの有無。。。
        /// </summary>
        [HideInInspector]
        public bool IsEnemyInvincible = false;

        /// <summary>
        /// GameController インスタンス
        /// </summary>
        public static BattleMainSceneController GameController { get; private set; }

        #region 以下ステートマシン定義部分。

        /// <summary>
        /// ゲームステートマシン
        /// </summary>
        public BattleObjectStateMachine<BattleMainSceneController> Fsm { get; private set; }

        /// <summary>
        /// ゲームグローバルステート
        ///
        /// ステートマシンで常に更新するステートをこちらに定義してください。
        /// </summary>
        public GameControllerGlobalState GlobalState { get; private set; }

        #endregion

        /// <summary>
        /// Resolved in Awake and read in Start for the background image.
        /// </summary>
        public Y3.Data.AbstractMasterStageData masterQuestData { get; set; }

        /// <summary>
        /// CharaManager
        /// </summary>
        public PlayerManager playerManager;

        /// <summary>
        /// FieldManager
        /// </summary>
        public FieldManager fieldManager;

        /// <summary>
        /// Y3ResourceManager
        /// </summary>
        private Y3.GameResourceManager resourceManager;

        /// <summary>
        /// 起動時のトランジション演出
        /// </summary>
        private GameObject startTransition;

        /// <summary>
        /// GameReource Manager
        /// </summary>
        public Y3.GameResourceManager ResourceManager
        {
            get {
                // The resource manager singleton is fetched on first access and cached.
                if (resourceManager == null)
                {
                    resourceManager = Y3.GameResourceManager.Instance;
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// ギブアップ押下済みかどうか
        /// </summary>
        public bool IsGiveUp
        {
            // Set only by GiveUp once its checks pass, and never cleared within this class.
            get {
                return giveUpClick;
            }
        }

        /// <summary>
        /// InputManager
        /// </summary>
        public InputManager inputManager;

        /// <summary>
        /// EnemyManager
        /// </summary>
        public EnemyManager enemyManager;

        /// <summary>
        /// Y3BattleItemManager
        /// </summary>
        public BattleItemManager battleItemManager;

        /// <summary>
        /// Y3BattleUI
        /// </summary>
        public BattleUI battleUI;

        /// <summary>
        /// バトルエリアインスタンス
        /// </summary>
        public BattleAbilityAreaController battleAbilityAreaCtr;

        /// <summary>
        /// バトル用データ
        /// </summary>
        public Y3.Data.BattleInfo battleInfo;

        /// <summary>
        /// バトル用データ
        /// </summary>
        public Y3.Data.StageData questData;

        /// <summary>
        /// バトル用データ
        /// </summary>
        public Y3.Data.EpisodeData chapterData;

        private float skillPoint { get; set; }
        public float SkillPoint
        {
            get {
                return skillPoint;
            }
            set {
                // The setter clamps to 0..100, so 120 becomes 100 and -5 becomes 0. UpdateSAGauge
                // returns a gauge count that is compared with the last one stored.
                var old = skillPoint;
                skillPoint = System.Math.Min (value, MAX_SKILL_POINT);
                if (skillPoint <= 0f)
                {
                    skillPoint = 0;
                }
                var curNum = battleUI.UpdateSAGauge (skillPoint, MAX_SKILL_POINT);
                bool isEffect = curNum != currentGaugeNum;
                // curNum > currentGaugeNum already implies a change, so this is true only when the
                // gauge count went up.
                bool isFullEffect = curNum > currentGaugeNum && isEffect;
                currentGaugeNum = isEffect ? curNum : currentGaugeNum;

                // Sounds play only if the gauge was below max before. The max check uses the
                // unclamped value: going from 90 to a requested 105 stores 100 and plays the max
                // sound and the leader's voice.
                if (old < MAX_SKILL_POINT) {
                    if (value >= MAX_SKILL_POINT) {
                        BattleUtil.PlaySoundRx (SEList.battle_se_002);
                        var pair = playerManager.GetLeaderPair ();
                        if (pair != null) {
                            // The voice key uses the character type as two digits; type 3 gives
                            // "gauge_max_03".
                            BattleUtil.PlayVoice (string.Format ("gauge_max_{0:00}", (int)pair.CharaFront.charaType));
                        }
                    }
                    else if (isFullEffect) {
                        // Any other change below max, including a decrease or an unchanged gauge
                        // count, plays battle_se_083.
                        BattleUtil.PlaySoundRx (SEList.battle_se_087);
                    }
                    else {
                        BattleUtil.PlaySoundRx (SEList.battle_se_083);
                    }
                }
            }
        }

        /// <summary>
        /// The last gauge count returned by UpdateSAGauge; it starts at 0.
        /// </summary>
        private float currentGaugeNum;

        /// <summary>
        /// バトル演出開始切り替え時用演出
        /// </summary>
        [SerializeField]
        public GameObject AnnounceCutInBattleStart;

        /// <summary>
        /// バトル演出ボス用 カットイン演出（中）
        /// </summary>
        [SerializeField]
        public GameObject AnnounceCutInBossBattle;

        /// <summary>
        /// バトル演出ボス用 カットイン演出（最終）
        /// </summary>
        [SerializeField]
        public GameObject AnnounceCutInBossVertexBattle;

        private void InitLitJsonExtension()
        {
            // Lets LitJson fill float fields from JSON doubles and long fields from JSON ints.
            JsonMapper.RegisterImporter<Double, float>(input => Convert.ToSingle(input));
            JsonMapper.RegisterImporter<int, long>(input => Convert.ToInt64(input));
        }

        private GameObject loading;

        BattleGridManager gridManager;

        //デバッグ用
        public int GetSilverBoxCount   = 0;
        /// <summary>
        /// Both counters are reset to zero in Start.
        /// </summary>
        public int GetGoldBoxCount     = 0;

        /// <summary>
        /// Each tutorial flag is set at most once per scene so its dialog opens once;
        /// bossAnnounceTutoFlg is the only one cleared again.
        /// </summary>
        private bool battleStartTutoFlg = false;
        private bool bossCountTutoFlg = false;
        private bool bossAnnounceTutoFlg = false;
        [SerializeField]
        private BattleTutorialDialogObject tutorialDialog;

        /// <summary>
        /// 現在のゲーム速度
        /// </summary>
        private float CurrentTimeSpeed = BattleConstants.DEFAULT_GAME_SPEED;

        void Awake()
        {
            // The battle info always comes from the prepared quest, even in the tutorial.
            battleInfo = BattlePrepareController.quest.battle_info;

            // In the tutorial, the stage and episode come from the tutorial data, and the master
            // lookup always passes false.
            if (TutorialRootController.Tutee)
            {
                var data = TutorialData.Battle;

                questData = data.stage;
                chapterData = data.episode;
                masterQuestData = MasterDataStore.GetStageData(data.stage.master_id, false);
            }
            else
            {
                //データ一時退避処理
                questData = DataStore.TheBattleData.quest != null ? DataStore.TheBattleData.quest : BattlePrepareController.quest.stage;
                // Stored battle data wins; the prepared quest is used only where the stored value
                // is null.
                chapterData = DataStore.TheBattleData.chapter != null ? DataStore.TheBattleData.chapter : BattlePrepareController.quest.episode;
                // The master lookup reads questData, whichever source supplied it above.
                masterQuestData = MasterDataStore.GetStageData(questData.master_id, questData.clientEventFlag);
            }
            // A missing master record is only logged; the scene carries on.
            if (masterQuestData == null)
            {
                Debug.LogError("Find Error MasterQuestdata. id=" + questData.master_id);
            }

            //グリッドの初期化を行う。
            gridManager = gameObject.AddComponent<BattleGridManager>();
            // Init runs here. InitializeManagers later calls Initialize on the same grid manager.
            gridManager.Init();

            // Modals use the battle sorting mode while this scene is up; OnDestroy and
            // FinalizeBattleScene set it back to Normal.
            ModalController.Instance.SortingLayerMode = ModalController.SortingLayerModeType.Battle;
        }

        void DebugMakeBattleData()
        {
            // あらかじめマスタをメモリに展開しておくことをおすすめします。
            Y3.Data.MasterDataStore.Init(false);
            if (BattlePrepareController.quest == null)
            {
            }
        }

        /// <summary>
        /// The new keyword hides the base Start, and Unity calls this one.
        /// </summary>
        private new void Start()
        {
            FindObjectOfType<EventSystem>().enabled = true;
            // The static instance is set here rather than in Awake, so other objects can reach it
            // only from this Start onward.
            GameController = this;
            GetSilverBoxCount   = 0;
            GetGoldBoxCount     = 0;

            // The master record must be present here, because its background is read without a
            // check.
            fieldManager.ChangeBackgroundImage (masterQuestData.battle_background);
            MenuItem.CreateSoundObject();
            Y3.Sound.Conductor.Initialize();
            // The BGM sheets are registered with both ACB and AWB files; the SE sheet passes null
            // for the second file.
            Y3.Sound.Conductor.AddCueSheet (PathUtil.ToPersistentDataPathDirectoryPath ("snd/battle_bgm.acb"), PathUtil.ToPersistentDataPathDirectoryPath ("snd/battle_bgm.awb"), "battle_bgm");
            Y3.Sound.Conductor.AddCueSheet (PathUtil.ToPersistentDataPathDirectoryPath ("snd/battle_se.acb"), null, "battle_se");
            Y3.Sound.Conductor.AddCueSheet (PathUtil.ToPersistentDataPathDirectoryPath ("snd/adv_bgm.acb"), PathUtil.ToPersistentDataPathDirectoryPath ("snd/adv_bgm.awb"), "adv_bgm");

            // ステートマシンの初期化
            this.Fsm         = new BattleObjectStateMachine<BattleMainSceneController>(this);
            this.GlobalState = new GameControllerGlobalState();
            // The global state is attached before the first ChangeState, so it is updated from the
            // first Fsm update.
            this.Fsm.GlobalState = this.GlobalState;
            this.Fsm.ChangeState(new GameControllerInitializeState());

            // 撃破数＝0を初期値に並んでいるキャラのidたちのリストを代入する
            var destroyedEnemyCountList = GameController.GlobalState.DestroyedEnemyCounts;
            var destroyedPlayerCharaCountList = GameController.GlobalState.DeadPlayerCharaCounts;
            var acquiredExpCountList = GameController.GlobalState.GetExpCounts;
            // The deck is null-checked on each pass. With no deck, no counters are added.
            for (int i = 0; BattlePrepareController.quest.deck != null && i < BattlePrepareController.quest.deck.cards.Length; i++)
            {
                var currentPlayerCard = BattlePrepareController.quest.deck.cards[i];
                destroyedEnemyCountList.Add (currentPlayerCard.id, 0);
                destroyedPlayerCharaCountList.Add (currentPlayerCard.id, 0);
                acquiredExpCountList.Add (currentPlayerCard.id, 0);
            }

            // チュートリアル中は速度変更・ポーズ不可
            if (TutorialRootController.Tutee)
            {
                // In the tutorial, the speed and pause buttons are disabled.
                battleUI.speedUpBtn.interactable = false;
                battleUI.pauseBtn.interactable = false;
            }
        }

        /// <summary>
        /// メッセージを処理する
        /// </summary>
        /// <returns>The handle message.</returns>
        public override bool HandleMessage(BattleObjectTelegram msg)
        {
            return Fsm.HandleMessage(msg);
        }

        /// <summary>
        /// BattleマネージャーもろもろのInitializeを行う
        /// ステートマシン上のInit以前に呼び出される。
        /// </summary>
        public void InitializeManagers()
        {
            // All managers are initialized in a fixed order, with GameTime last.
            battleAbilityAreaCtr.Initialize ();

            playerManager.Initialize();
            fieldManager.Initialize(3);
            inputManager.Initialize();
            enemyManager.Initialize();
            battleItemManager.Initialize();

            gridManager.Initialize();

            GameTime.Initialize();
        }

        /// <summary>
        /// ゲームスタート時に呼ばれる
        /// </summary>
        public void SetUpGesture()
        {
            // タッチイベントリスナーの登録
            InputManager.Instance.RegisterGesture(new SelectPairTouchListener());
        }

        /// <summary>
        /// Bettle UI上のデバッグボタンSP増加Button用
        /// </summary>
        public void DebugButtonSPMax()
        {
            // Adds exactly the gap to max for the pair keyed 0. With 40 stored, it adds 60.
            BattleUtil.AddSkillPoint(playerManager.Pairs[0], MAX_SKILL_POINT - skillPoint);
        }

        /// <summary>
        /// Update.
        /// </summary>
        public override void GameUpdate()
        {
            if (TutorialRootController.Tutee)
            {
                // Each step also requires that tutorial progress has not passed it. Battle opens
                // once the start cut-in is done, and Battle1_1 opens later once the boss spawn
                // count is at most 10.
                if (!IsWaitStartEffect && !battleStartTutoFlg && (int)TutorialRootController.CurrentState <= (int)TutorialState.Battle)
                {
                    battleStartTutoFlg = true;
                    Tutrial(TutorialState.Battle);
                }
                if (battleStartTutoFlg && GlobalState.BossSpawnCount <= 10 && !bossCountTutoFlg && (int)TutorialRootController.CurrentState <= (int)TutorialState.Battle1_1)
                {
                    bossCountTutoFlg = true;
                    Tutrial(TutorialState.Battle1_1);
                }
                // Records that a boss cut-in has been shown.
                if (!bossAnnounceTutoFlg && (AnnounceCutInBossBattle.activeSelf || AnnounceCutInBossVertexBattle.activeSelf))
                {
                    bossAnnounceTutoFlg = true;
                }
                // Battle1_2 opens only after a boss cut-in was seen and both cut-ins are hidden
                // again.
                if (bossCountTutoFlg && bossAnnounceTutoFlg && !AnnounceCutInBossBattle.activeSelf && !AnnounceCutInBossVertexBattle.activeSelf && (int)TutorialRootController.CurrentState <= (int)TutorialState.Battle1_2)
                {
                    bossAnnounceTutoFlg = false;
                    Tutrial(TutorialState.Battle1_2);
                }
            }
            // The state machine advances every frame; an open tutorial dialog stops GameTime
            // instead of this call.
            Fsm.UpdateState ();
        }

        /// <summary>
        /// HUD上から押すとGameSpeedx1.5制御を行う。
        /// </summary>
        public void ToggleGameSpeed()
        {
            if (IsWaitStartEffect || IsCleared())
            {
                return;
            }
            var isChanged = false;
            // Any time scale other than the default, including 0, switches to the default speed.
            if (Time.timeScale == BattleConstants.DEFAULT_GAME_SPEED)
            {
                Time.timeScale = BattleConstants.HIGH_GAME_SPEED;
                isChanged = true;
            }
            else
            {
                Time.timeScale = BattleConstants.DEFAULT_GAME_SPEED;
            }
            // Saved so that NotGiveUp can restore the chosen speed after a pause.
            CurrentTimeSpeed = Time.timeScale;

            Color newColor;
            if (isChanged)
            {
                newColor = Color.yellow;
            }
            else
            {
                newColor = Color.white;
            }
            // The button turns yellow at high speed and white at normal speed.
            battleUI.speedUpButton.color = newColor;
        }

        /// <summary>
        /// 対象キャラの必殺技を準備する
        /// </summary>
        /// <param name="skillUser">Skill user.</param>
        public void SkillReady(PlayerChara skillUser)
        {
            // If the given character has no active skill, the front character of its pair is
            // looked up by pair id and used instead. A missing pair, or a front character without
            // an active skill, is logged and ignored.
            if (skillUser == null)
            {
                Debug.LogWarning ("Active Skill is Nul");
                return;
            }
            if (skillUser.activeSkill == null)
            {
                if (!PlayerManager.Instance.Pairs.ContainsKey (skillUser.Pair.PairId))
                {
                    Debug.LogWarning ("Active Skill is Nul");
                    return;
                }
                var pair = PlayerManager.Instance.Pairs [skillUser.Pair.PairId];
                if (pair == null || (pair.CharaFront != null && pair.CharaFront.activeSkill == null))
                {
                    Debug.LogWarning ("Active Skill is Nul");
                    return;
                }
                skillUser = pair.CharaFront;
            }

            // Fills the SA info panel, shows the skill area preview, and highlights the pair's SA
            // button.
            battleUI.SetSAInfo(skillUser.activeSkill.info.type, skillUser.activeSkill.info.name, skillUser.activeSkill.info.skillLevel,  skillUser.activeSkill.info.detail);
            battleUI.ShowSkillAreaView(skillUser);
            battleUI.SAButtonCtr.SelectButton(skillUser.Pair.PairId);
        }

        /// <summary>
        /// 必殺技キャンセル時
        /// </summary>
        /// <param name="skillUser">Skill user.</param>
        public void SkillReadyCancel(PlayerChara skillUser)
        {
            if (skillUser == null)
            {
                Debug.LogWarning ("Active Skill is Nul");
                return;
            }
            // Resolves the skill user the same way SkillReady does before hiding the view.
            if (skillUser.activeSkill == null)
            {
                if (!PlayerManager.Instance.Pairs.ContainsKey (skillUser.Pair.PairId))
                {
                    Debug.LogWarning ("Active Skill is Nul");
                    return;
                }
                var pair = PlayerManager.Instance.Pairs [skillUser.Pair.PairId];
                if (pair == null || (pair.CharaFront != null && pair.CharaFront.activeSkill == null))
                {
                    Debug.LogWarning ("Active Skill is Nul");
                    return;
                }
                skillUser = pair.CharaFront;
            }

            battleUI.HideSkillAreaView(skillUser);
        }

        /// <summary>
        /// 必殺技使用メッセージを送信する
        /// </summary>
        public void SkillUse()
        {
            // Sends the telegram to this controller, which hands it to the state machine through
            // HandleMessage.
            MessageDispatcher.SendMessage( this, this, TelegramType.GameControllerSkillUse);
        }

        public bool IsCleared ()
        {
            // Exact type checks are used here, so subclasses of these states do not match.
            if (Fsm.CurrentState.GetType () == typeof(GameControllerOnWaveState)) {
                GameControllerOnWaveState onWaveState = Fsm.CurrentState as GameControllerOnWaveState;
                if (onWaveState.IsClearedWave) {
                    return true;
                }
            }
            else if (
                Fsm.CurrentState.GetType () == typeof(GameControllerResultState)
                || Fsm.CurrentState.GetType () == typeof(GameControllerClearState)
                || Fsm.CurrentState.GetType () == typeof(GameControllerLoseState)
            ) {
                return true;
            }

            // A destroyed boss counts as cleared in any state.
            if (GameController.isDestroyBoss)
            {
                return true;
            }
            return false;
        }

        public bool IsResult()
        {
            // Unlike IsCleared, this ignores a cleared wave and the boss flag.
            if (Fsm.CurrentState.GetType() == typeof(GameControllerResultState)
                || Fsm.CurrentState.GetType() == typeof(GameControllerClearState)
                || Fsm.CurrentState.GetType() == typeof(GameControllerLoseState)
            )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pauseボタン押下された時
        /// </summary>
        public void ButtonPause()
        {
            // Pausing is refused during the start cut-in, while already stopped, or once cleared.
            if (IsWaitStartEffect || GameTime.IsStopped || IsCleared())
            {
                return;
            }
            GameTime.IsStopped = true;
            Time.timeScale = 0f;

            // 現在のクエスト情報を取得
            var currentChapter = DataStore.StoryData.Chapters[questData.MasterData().chapter_id];

            // OK is relabelled Retire and leads to GiveUp; Cancel is relabelled Restart and
            // resumes the game.
            new ModalObject("Layouts/Prefabs/Modal/StageDetailBoard")
            .OnInit((component, _, __) => {
                component["base"].FetchComponent<StageDetailDialog>().SetupDialog(questData, (int)questData.MasterData().number, currentChapter.Data.MasterData());
                component["ok"].FetchComponent<Button> ().GetComponentInChildren<Text> ().text = ConvertUtil.ConvertToString (TextData.IDs.Retire);
                component["cancel"].FetchComponent<Button> ().GetComponentInChildren<Text> ().text = ConvertUtil.ConvertToString (TextData.IDs.Restart);
            })
            .OnSuccess(_ => GiveUp())
            .OnCancel(() => NotGiveUp())
            .ShowPopup();
        }

        /// <summary>
        /// Game開始を行う。
        /// </summary>
        public void NotGiveUp()
        {
            GameTime.IsStopped = false;
            // Restores the speed saved by ToggleGameSpeed rather than always 1.
            Time.timeScale = CurrentTimeSpeed;
        }

        /// <summary>
        /// 現在のバトルシーンを辞める
        /// </summary>
        public void GiveUp()
        {
            // ギブアップ中に勝手にクリアになることがあるので、それを防止
            if (IsCleared())
            {
                // If the battle cleared while the dialog was open, the game resumes instead of
                // retiring.
                NotGiveUp();
                return;
            }
            // Repeated calls return here, so only one retire request is sent.
            if (giveUpClick)
            {
                return;
            }

            // ギブアップ押下済みフラグを立てる
            giveUpClick = true;
            // GameTime resumes, but Time.timeScale is not changed here; FinalizeBattleScene sets
            // it back to 1.
            GameTime.IsStopped = false;
            if (HeaderManager.Instance != null)
            {
                HeaderManager.Instance.ChangeToBattle(false);
            }

            // Event quests and normal quests use different retire requests, built from the same
            // quest id and transaction id.
            bool eventQuest = DataStore.TheBattleData.quest.clientEventFlag;
            if (eventQuest) {
                var request = new EventTransactionRetireEntity.Request() {
                    quest_id = DataStore.TheBattleData.quest.master_id,
                    transaction_id = DataStore.TheBattleData.transactionId
                };

                // The scene is left only when this observable emits; no error handler is
                // subscribed.
                var entity = BaseEntity<EventTransactionRetireEntity>.ProcessAPIRx(
                     request, APIType.PUT, null, null, false );

                // Retireしたら単純に前画面に戻す。
                entity.Subscribe (_ => {
                    FinalizeBattleScene ();
                });
            }
            else {
                var request = new QuestTransactionRetireEntity.Request () {
                    quest_id = DataStore.TheBattleData.quest.master_id,
                    transaction_id = DataStore.TheBattleData.transactionId
                };

                // ギブアップしたことをサーバーに送る
                var entity = BaseEntity<QuestTransactionRetireEntity>.ProcessAPIRx (
                                 request,
                                 APIType.PUT,
                                 null,
                                 null,
                                 false
                             );

                // Retireしたら単純に前画面に戻す。
                entity.Subscribe (_ => {
                    FinalizeBattleScene ();
                });
            }
        }

        /// <summary>
        /// 各ラウンド開始時演出
        /// </summary>
        public void RoundStartEffect ()
        {
            PlayerPair pair = playerManager.GetLeaderPair();
            if (pair != null) {
                // The voice key uses the leader's character type as two digits, such as
                // "start_03".
                BattleUtil.PlayVoice (string.Format ("start_{0:00}", (int)pair.CharaFront.charaType));
            }
            BattleUtil.PlaySound(SEList.battle_se_062);

            StartCoroutine(CheckBattleStartCutIn());
        }

        /// <summary>
        /// Stays true until the start cut-in closes. While true, pause, speed change and the first
        /// tutorial dialog are blocked.
        /// </summary>
        public bool IsWaitStartEffect = true;
        IEnumerator CheckBattleStartCutIn()
        {
            // WaitForSeconds counts scaled time, so this delay follows Time.timeScale.
            yield return new WaitForSeconds(1);

            AnnounceCutInBattleStart.SetActive(true);

            BattleUtil.PlaySound(SEList.battle_se_061);

            // Waits one frame at a time until the cut-in object deactivates itself.
            while (AnnounceCutInBattleStart.activeSelf)
            {
                yield return null;
            }
            // Passive abilities and HP ratios are set before IsWaitStartEffect clears.
            StartBuffcheck();
            IsWaitStartEffect = false;
        }

        void StartBuffcheck ()
        {
            var pairs = PlayerManager.Instance.Pairs.Values;
            foreach (var pair in pairs)
            {
                pair.CharaFront.AbilityCheck (PassiveSkillInfo.PassiveTrigerType.ALWAYS);
                pair.CharaFront.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ZONE);
                pair.CharaFront.AbilityCheck (PassiveSkillInfo.PassiveTrigerType.BATTLE_AREA);
                pair.CharaFront.InitHpParSet ();

                // The back character gets the same three ability checks and HP setup, but only if
                // the pair has one.
                if (pair.CharaBack != null)
                {
                    pair.CharaBack.AbilityCheck (PassiveSkillInfo.PassiveTrigerType.ALWAYS);
                    pair.CharaBack.AbilityCheck (PassiveSkillInfo.PassiveTrigerType.ZONE);
                    pair.CharaBack.AbilityCheck (PassiveSkillInfo.PassiveTrigerType.BATTLE_AREA);
                    pair.CharaBack.InitHpParSet ();
                }

            }
        }

        /// <summary>
        /// ゲームクリア時演出
        /// </summary>
        public void ClearEffect ()
        {
        }

        public void ShowLoading()
        {
            // Any previous loading indicator is destroyed first, so at most one exists.
            HideLoading();
            loading = (GameObject)Instantiate(ResourceController.ResourcesLoad("Effects/Prefabs/LoadingSample"));
            loading.transform.localScale = Vector3.one;
            loading.transform.position = Vector3.zero;
            // Passing false keeps the local values set above under the UI canvas.
            loading.transform.SetParent(fieldManager.uiCanvas.transform, false);
        }

        public void HideLoading()
        {
            if (loading != null)
            {
                Destroy(loading);
                loading = null;
            }
        }

        protected void OnApplicationPause(bool pause)
        {
            // Outside the tutorial, backgrounding the app opens the pause dialog, subject to
            // ButtonPause's own checks.
            if (pause && !TutorialRootController.Tutee)
            {
                ButtonPause();
            }
        }

        /// <summary>
        /// バトル開始時トランジション演出を開始
        /// </summary>
        public void OnBeginBattleStartTransition()
        {
            startTransition = Y3.EffectCreator.Create("Effects/Prefabs/Edit_Screen_Transition_002");
            int uiLayerMask = LayerMask.NameToLayer("UI");
            // Every transform under the effect is moved to the "UI" layer.
            startTransition.GetComponentsInChildren<Transform>().ToList().ForEach( e => e.gameObject.layer = uiLayerMask );
        }

        /// <summary>
        /// バトル開始時トランジション演出を終了
        /// </summary>
        public void OnEndBattleStartTransition()
        {
            if (startTransition != null)
            {
                // Setting "out" on the transition's animator plays its exit; nothing happens if no
                // transition was started.
                startTransition.GetComponent<Animator>().SetBool("out", true);
            }
        }

        /// <summary>
        /// チュートリアルを始める時
        /// </summary>
        public void Tutrial(TutorialState tutrialState)
        {
            // A second request while a dialog is open is ignored, not queued.
            if (tutorialDialog.gameObject.activeSelf)
            {
                return;
            }
            GameTime.IsStopped = true;
            tutorialDialog.gameObject.SetActive(true);
            // TutrialClose is the close callback; it hides the dialog and restarts GameTime.
            tutorialDialog.ShowPopup(tutrialState, TutrialClose, 1000);
        }

        /// <summary>
        /// チュートリアル終わった
        /// </summary>
        public void TutrialClose()
        {
            tutorialDialog.gameObject.SetActive(false);
            GameTime.IsStopped = false;
        }

        private bool giveUpClick = false;

        private void OnDestroy()
        {
            // Clears the static instance, so it does not point at a destroyed controller.
            GameController = null;

            // ModalControllerの所持者はHeaderManagerからBattleManagerに変わっているため、元に戻しておく
            var mc = ModalController.Instance;
            if (mc != null)
            {
                mc.SortingLayerMode = ModalController.SortingLayerModeType.Normal;
            }
            else {
                Debug.LogWarning("ModalController.Instance is null");
            }
        }

        void FinalizeBattleScene()
        {
            // Restores the normal modal mode and time scale, then loads the terminator scene with
            // the story sub-scene as the next destination.
            ModalController.Instance.SortingLayerMode = ModalController.SortingLayerModeType.Normal;
            Time.timeScale = 1f;

            // BattleSceneTerminatorをノードに組み込むことで、BattleのDestoryに依存しない
            // 遷移処理を含んだ終了処理を確実に実行できるようにした
            SceneTransfer.LoadSceneSingle(
                    "App/Scenes/Battle/BattleTerminatorScene",
                    previousScenePath: null,
                    nextScenePath: "App/Scenes/Story/StoryScene_Sub", /* ストーリーの次の戻り先に使用する */
                    immediately: true
            );
        }
    }
}
