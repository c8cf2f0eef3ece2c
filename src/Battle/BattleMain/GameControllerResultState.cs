/*
 * Closes out a won battle. On entry it either hands control back to the tutorial or gathers the
 * battle's outcome and reports it to the server. Outside the tutorial, Enter stores the bonus
 * flags, the MVP card and per-card levels in fields, then builds an event or quest result request
 * and passes it to ProcessTransaction. ProcessTransaction keeps that request so the retry popup
 * from ConfirmRetryNetwork can resend it unchanged. On a reply it fills DataStore, builds the
 * result-screen parameters from the saved fields and the server data, and loads the win scene no
 * more than once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using biscuit.Network;
using biscuit.Utils;
using Y3.Utils;
using Y3.Data;
using Y3;
using Y3.Entities;
using Y3.Scene;

namespace Battle.BattleMain
{
    // ザ・バトルゲームメインのリザルト状態(基底：共通の状態)
    public class GameControllerResultState : BattleObjectState<BattleMainSceneController>
    {
        /// <summary>
        /// Set only on the non-tutorial path of Enter; the server callbacks use it to hide the
        /// loading overlay that Enter showed.
        /// </summary>
        private BattleMainSceneController ctrl;

        private bool finished_score_scenario; //（ボーナス）戦闘のリズムを外さずに勝利
        private bool finished_score_speed; //（ボーナス）タイムアップ時点で３０秒以上の余裕を残して勝利
        private bool finished_score_no_injury; //（ボーナス）死者０の状態でクリア

        public StageData quest; // リザルト画面へ渡すクエストデータ

        private BattleResultCardData[] resultBattleRanks; // リザルト画面へ渡す経験値バー用クエストデータ

        private BattleCardData mvpPairData; // リザルト画面へ渡すリザルトMVPペアキャラPicData

        /// <summary>
        /// Latched after the first accepted reply, so a later reply (for instance after a retry)
        /// rebuilds the parameters but does not load the win scene again or repeat the ad-SDK
        /// events.
        /// </summary>
        private bool showedResultView;

        /// <summary>
        /// The last request sent and its kind, kept so the retry button can call ProcessTransaction
        /// again with exactly the same arguments.
        /// </summary>
        private EntityRequest prevRequest;
        private bool prevIsEvent;

        public GameControllerResultState()
        {
        }
        // 開始
        public override void Enter(BattleMainSceneController entity)
        {
            // In the tutorial no result is sent: touch effects are switched back on, stored story
            // and battle data are cleared, and the tutorial moves to its Battle1_Result step.
            if (Y3.Tutorial.TutorialRootController.Tutee)
            {
                if (TouchEffect.Instance != null)
                {
                    TouchEffect.Instance.isActive = true;
                }
                DataStore.StoryResultData = null;
                DataStore.ClearBattleData();
                SingletonMonoBehaviour<Y3.Tutorial.TutorialRootController>.Instance.ProcessUpdateState(Y3.Tutorial.TutorialState.Battle1_Result, null, null, null);
                SingletonMonoBehaviour<Y3.Tutorial.TutorialRootController>.Instance.MoveTo();

            }
            else
            {
                ctrl = entity;
                // The overlay stays up until a server reply arrives that has a stage.
                ctrl.ShowLoading();

                PlayerPair pair = entity.playerManager.GetLeaderPair();
                if (pair != null)
                {
                    // The voice key comes from the leader's front character type padded to two
                    // digits, e.g. type 7 gives "clear_07".
                    BattleUtil.PlayVoice(string.Format("clear_{0:00}", (int)pair.CharaFront.charaType), true);
                }


                // The speed flag below is true only when time is strictly left: a limit of 180
                // with 150 elapsed gives 30 > 0, so true, while 180 elapsed gives false.
                finished_score_scenario = true; // 無条件

                // SCORE_SPEED_EXPEDITION 時間内にクリアしたら Flag ON( フラグをセットする)
                finished_score_speed = (entity.battleInfo.score_speed_expedition_second - GameTime.BattleWaveTime) > 0;

                // 生存者達成チェック
                finished_score_no_injury = BattleMainSceneController.GameController.GlobalState.NoInjury;

                // MVP ペア
                mvpPairData = CalcMVPPair();

                // ステージ情報
                quest = DataStore.TheBattleData.quest;

                // リザルトバー用情報化
                resultBattleRanks = MakeBattleResultCardData(entity);

                // 倒した敵の情報
                string[] destroyedEnemyIds = BattleMainSceneController.GameController.GlobalState.DestroyedEnemyIds.Distinct().ToArray();

                // The quest's clientEventFlag picks the endpoint; both bodies carry the same
                // battle result, with destroyed enemy ids de-duplicated so each appears once.
                bool isEvent = DataStore.TheBattleData.quest.clientEventFlag;
                EntityRequest req;
                if (isEvent)
                {
                    // イベント
                    req = new EventTransactionResultEntity.Request
                    {
                        quest_id = DataStore.TheBattleData.quest.master_id,
                        transaction_id = DataStore.TheBattleData.transactionId,
                        battle_result = new BattleResultData()
                        {
                            destroyed_wave_timeline_ids = destroyedEnemyIds,
                            finished_score_scenario = this.finished_score_scenario,
                            finished_score_speed = this.finished_score_speed,
                            finished_score_no_injury = this.finished_score_no_injury,
                            mvp_deck_card_id = mvpPairData.id,
                            deck_cards = resultBattleRanks
                        }
                    };
                }
                else
                {
                    // クエスト
                    req = new QuestTransactionResultEntity.Request
                    {
                        quest_id = DataStore.TheBattleData.quest.master_id,
                        transaction_id = DataStore.TheBattleData.transactionId,
                        battle_result = new BattleResultData()
                        {
                            destroyed_wave_timeline_ids = destroyedEnemyIds,
                            finished_score_scenario = this.finished_score_scenario,
                            finished_score_speed = this.finished_score_speed,
                            finished_score_no_injury = this.finished_score_no_injury,
                            mvp_deck_card_id = mvpPairData.id,
                            deck_cards = resultBattleRanks
                        }
                    };
                }
                // Runs last, after quest, mvpPairData and resultBattleRanks are set, because the
                // reply callbacks read those fields.
                ProcessTransaction(req, isEvent);
            }
        }

        private void ProcessTransaction(EntityRequest req, bool isEvent)
        {
            // Stored before sending so the retry popup raised by either error callback resends
            // this same request.
            prevRequest = req;
            prevIsEvent = isEvent;

            if (isEvent)
            {
                BaseEntity<EventTransactionResultEntity>.Put(
                    req,
                    (EventTransactionResultEntity res) =>
                    {
                        // A reply without a stage ends the callback here: DataStore is left as is,
                        // the loading overlay is not hidden and no scene loads.
                        if (res == null || res.stage == null)
                        {
                            return;
                        }
                        // ステージ情報
                        DataStore.StoryResultData = new StoryResultData();
                        DataStore.StoryResultData.chapter = res.chapter;
                        DataStore.StoryResultData.episode = res.episode;
                        DataStore.StoryResultData.stage = res.stage;

                        // スタック情報
                        DataStore.AddStack(res.battle_result);

                        // リザルト選択肢用のセーブデータ変更
                        DataStore.UpdateResetClientFlag();

                        ctrl.HideLoading();

                        // The parameters are built before the scene load below, so the static
                        // result parameter is already set when that load is requested.
                        BuildResaltParam(res.stage.master_id, res.stage.clientEventFlag, res.battle_result);
                        if (!showedResultView)
                        {
                            {
                                BattleResultUser userRes = res.battle_result.user;
                                // A level-up event is sent only when the level rose, e.g.
                                // before_level 4 and level 5 sends 5; the quest-progress event is
                                // sent every time.
                                if (userRes.before_level < userRes.level)
                                {
                                    AdSdkManager.SendLevelAchieved(userRes.level);
                                }

                                AdSdkManager.SendQuestProgress(res.chapter.master_id, res.episode.master_id);
                            }

                            // This branch passes no load callback, unlike the quest branch, which
                            // uses ShowResultEnd.
                            SceneTransfer.LoadSceneSingle("App/Scenes/Battle/BattleResultWinScene", null, null, false, false);

                            showedResultView = true;
                        }
                    },
                    ConfirmRetryNetwork,
                    (Action retry) => ConfirmRetryNetwork("ただいまサーバーが混み合ってます。\n時間をおいて再度接続してください。")
                );
            }
            else
            {
                // Same flow as the event branch, plus the Social achievement report and
                // ShowResultEnd as the scene-load callback.
                BaseEntity<QuestTransactionResultEntity>.Put(
                    req,
                    (QuestTransactionResultEntity res) =>
                    {
                        if (res == null || res.stage == null)
                        {
                            return;
                        }
                        // ステージ情報
                        DataStore.StoryResultData = new StoryResultData();
                        DataStore.StoryResultData.chapter = res.chapter;
                        DataStore.StoryResultData.episode = res.episode;
                        DataStore.StoryResultData.stage = res.stage;

                        // スタック情報
                        DataStore.AddStack(res.battle_result);

                        // リザルト選択肢用のセーブデータ変更
                        DataStore.UpdateResetClientFlag();

                        // Social連携
                        SendSocialAchivement(res.episode);

                        ctrl.HideLoading();

                        BuildResaltParam(res.stage.master_id, res.stage.clientEventFlag, res.battle_result);
                        if (!showedResultView)
                        {
                            {
                                BattleResultUser userRes = res.battle_result.user;
                                if (userRes.before_level < userRes.level)
                                {
                                    AdSdkManager.SendLevelAchieved(userRes.level);
                                }

                                AdSdkManager.SendQuestProgress(res.chapter.master_id, res.episode.master_id);
                            }

                            SceneTransfer.LoadSceneSingle("App/Scenes/Battle/BattleResultWinScene", ShowResultEnd, null, false, false);

                            showedResultView = true;
                        }
                    },
                    ConfirmRetryNetwork,
                    (Action retry) => ConfirmRetryNetwork("ただいまサーバーが混み合ってます。\n時間をおいて再度接続してください。")
                );
            }
        }

        private void ConfirmRetryNetwork(APIClient.ErrorInfo errorInfo)
        {
            // When the server gave no error message, the raw response body is shown as is;
            // otherwise APICallBack.GetErrorMessage builds the text from the message, code and
            // body.
            if (ConvertUtil.IsNullEmptyOrWhiteSpace(errorInfo.errorMessage))
            {
                ConfirmRetryNetwork(errorInfo.bodyText);
            }
            else
            {
                ConfirmRetryNetwork(APICallBack.GetErrorMessage(errorInfo.errorMessage, errorInfo.errorCode, errorInfo.bodyText));
            }
        }

        private void ConfirmRetryNetwork(String mesage)
        {
            // A null, empty or whitespace message falls back to a fixed communication-error text.
            mesage = (!ConvertUtil.IsNullEmptyOrWhiteSpace(mesage)) ? mesage : "通信エラーが発生しました。\n電波状況の良好な場所でお試しください。";

            ModalObject m = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel");
            // Fills the OK/Cancel box: the title, the message, OK labelled with the retry text and
            // Cancel with the return-to-title text.
            m.OnInit((Dictionary<string, ModalComponent> component, UnityEngine.Events.UnityAction OnSuccess, UnityEngine.Events.UnityAction OnFailure) =>
            {
                component["title"].FetchComponent<UnityEngine.UI.Text>().text = "通信エラー";
                component["label"].FetchComponent<UnityEngine.UI.Text>().text = mesage;
                component["ok"].FetchComponent<UnityEngine.UI.Button>().GetComponentInChildren<UnityEngine.UI.Text>().text =
                    ConvertUtil.ConvertToString(TextData.IDs.DoRetry);
                component["cancel"].FetchComponent<UnityEngine.UI.Button>().GetComponentInChildren<UnityEngine.UI.Text>().text =
                    ConvertUtil.ConvertToString(TextData.IDs.Return_Title);
            })
            .SetDontDissmissOnTap(true)
            .OnSuccess((Dictionary<string, ModalComponent> component) =>
            {
                // Retry resends the stored request; ProcessTransaction stores it again, so
                // repeated retries keep sending the same request.
                ProcessTransaction(prevRequest, prevIsEvent);
            })
            .OnCancel(() =>
            {
                // Cancel stops reporting the result and loads the start scene.
                SceneTransfer.LoadSceneSingle("App/Scenes/StartScene", null, null, true, false);
            })
            .PushPopup(0.0f);
        }

        /// <summary>
        /// Scene-load callback of the quest branch; it turns touch effects back on if they exist
        /// and makes the loaded result scene the active one.
        /// </summary>
        public void ShowResultEnd(UnityEngine.SceneManagement.Scene scene)
        {
            if (TouchEffect.Instance != null)
            {
                TouchEffect.Instance.isActive = true;
            }
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
        }

        // 実行
        public override void Execute(BattleMainSceneController entity)
        {
        }

        // リザルト画面へ引き継ぐ情報化
        private BattleResultCardData[] MakeBattleResultCardData(BattleMainSceneController entity)
        {
            // Maps pair id to its final battle level, for owned pairs only.
            Dictionary<long, int> ranks = new Dictionary<long, int>();

            // リボーン
            if (entity.GlobalState.rebornPairs != null)
            {
                // Owned reborn pairs go in first with their stored battleLevel; Add throws if two
                // reborn pairs share an id.
                foreach (RebornPlayerPair pair in entity.GlobalState.rebornPairs)
                {
                    if (!pair.IsOwner) continue;
                    ranks.Add(pair.id, pair.battleLevel);
                }
            }
            // 通常
            foreach (var pair in entity.playerManager.Pairs.Values)
            {
                if (!pair.IsOwner) continue;

                // A live pair overrides a reborn entry with the same id, e.g. reborn id 7 at level
                // 3 and live id 7 at level 5 leave {7: 5}.
                if (ranks.ContainsKey(pair.id))
                {
                    ranks[pair.id] = pair.BattleLevel;
                }
                else
                {
                    ranks.Add(pair.id, pair.BattleLevel);
                }
            }

            // Each entry becomes one BattleResultCardData with its id and rank and is logged; an
            // empty map gives an empty array.
            return ranks.Select((KeyValuePair<long, int> v) => {
                UnityEngine.Debug.Log(string.Format("res: [id:{0}, rank:{1}]", v.Key, v.Value));
                BattleResultCardData data = new BattleResultCardData();
                data.id = v.Key;
                data.rank = v.Value;
                return data;
            }).ToArray();
        }

        // リザルト画面へ引き継ぐMVPペア情報化
        private BattleCardData CalcMVPPair()
        {
            // The MVP is the owned deck card with the highest count in GetExpCounts, e.g. counts
            // {11:4, 12:9, 20:15} with card 20 a friend pick card 12.
            BattleCardData[] pm = BattlePrepareController.quest.deck.cards; // 出撃部隊のカードリスト
            Dictionary<long, int> results = BattleMainSceneController.GameController.GlobalState.GetExpCounts; // 経験値情報
            KeyValuePair<long, int> mvpEntity = results.Where(
                                                            e => pm.Where(p => p.id == e.Key).FirstOrDefault().friend_type == FriendType.OWNER
                                                        ).OrderByDescending(e => e.Value).FirstOrDefault(); // 所持者カードで倒した数が多いカードを探索
            // 討伐数 0のMVPにすると不穏になるため核
            BattleCardData data = pm.Where(e => e.id == mvpEntity.Key).FirstOrDefault();
            // With no counts, mvpEntity is the default pair with key 0, the lookup finds nothing
            // unless a card has id 0, and the first deck card becomes the MVP.
            if (data == null)
            {
                data = pm[0];
            }

            return data;
        }

        // リザルト画面へ引き継ぐリザルト情報化
        private void BuildResaltParam(long stageId, bool isEvent, QuestTransactionBattleInfo res)
        {
            Battle.BattleResult.BattleResultParameter param = new Battle.BattleResult.BattleResultParameter();
            BattleCardData[] pm = BattlePrepareController.quest.deck.cards; // 出撃部隊のカードリスト
            // Card id to level, taken from the resultBattleRanks that Enter built; the ids are
            // unique because they came from dictionary keys.
            param.battleRankInfo = resultBattleRanks.ToDictionary(v => v.id, v => v.rank); // 経験値情報

            Dictionary<long, int> results = BattleMainSceneController.GameController.GlobalState.GetExpCounts; // 経験値情報

            List<KeyValuePair<long, int>> ranking = results.Where(e => pm.Where(p => p.id == e.Key).FirstOrDefault().friend_type == FriendType.OWNER).OrderByDescending(e => e.Value).ToList(); // 所持者カードで倒した数が多い上位３名を抽出

            // MVPカード
            param.mvpCharaId = (int)mvpPairData.base_info.character_type;
            param.mvpMasterCardId = mvpPairData.base_info.master_id;
            MasterCardData cardData = MasterDataStore.GetCardData(mvpPairData.base_info.master_id);
            param.mvpCharaImageId = cardData.image_id;
            // 2位カードIdを取得
            if (2 <= ranking.Count)
            {
                // The MVP slot comes from mvpPairData, not ranking[0]; second and third use
                // ranking[1] and ranking[2], so with only one counted owned card both stay unset.
                param.secondCharaId = (int)pm.Where(e => e.id == ranking[1].Key).First().base_info.character_type;
            }
            // 3位キャラIdを取得
            if (3 <= ranking.Count)
            {
                param.thirdCharaId = (int)pm.Where(e => e.id == ranking[2].Key).First().base_info.character_type;
            }
            // ４位カード取得
            BattleCardData fourthdata = pm.Where(e => e.friend_type == FriendType.FRIEND || e.friend_type == FriendType.GUEST).FirstOrDefault();
            // The fourth slot is not ranked: it is the first friend or guest card in the deck, and
            // stays unset when there is none.
            if (fourthdata != null)
            {
                param.fourthCharaId = (int)fourthdata.base_info.character_type;
            }

            // サポーターカード情報
            if (mvpPairData.supporter != null && mvpPairData.supporter.base_info != null)
            {
                // Supporter fields are filled only when the MVP card has a supporter with base
                // info.
                param.mvpPairCharaId = (int)mvpPairData.supporter.base_info.character_type;
                MasterCardData cardData2 = MasterDataStore.GetCardData(mvpPairData.supporter.base_info.master_id);
                param.mvpPairCharaImageId = cardData2.image_id;
            }

            param.bonus_score_scenario = finished_score_scenario;
            param.bonus_score_speed = finished_score_speed;
            param.bonus_score_no_injury = finished_score_no_injury;
            param.quest = quest;

            // サーバーから返ってきた情報をパラメータに反映
            param.ParseResaltParam(stageId, isEvent, res, BattlePrepareController.quest.deck);

            // Passed on through a static field rather than a return value, and assigned before the
            // reply callback requests the win scene.
            Battle.BattleResult.BattleResultWinController.resultParam = param;
        }

        private void SendSocialAchivement(EpisodeData episode)
        {
            // Reports only for an authenticated local user and a finished episode, and sets that
            // episode's achievement to 100 percent progress.
            if (!UnityEngine.Social.localUser.authenticated) return;
            if (episode.finish)
            {
                UnityEngine.Social.ReportProgress(MasterDataStore.GetEpisodeData(episode.master_id, false).googleplay_achievement_id, 100, null);
            }
        }
    }
}
