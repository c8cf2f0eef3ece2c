/*
 * Drives the story scene and the trip from it into battle and back. It saves and restores the page
 * stacks and history through the scene cache, and finds chapter or event banner sprites. On start
 * it loads card, accessory and deck data only when they are not already held. Before
 * OnReadyToAttack or DailyQuestStart runs, the static BattleData must hold a StageData, an
 * EpisodeData and a ChapterData, in that order. Those calls copy them into
 * DataStore.TheBattleData, save the player's position, and go to battle or to a scenario.
 * DailyQuestStart stores the server transaction id in the static transactionId, and DailyEndQuest
 * reads it back when it posts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using DG.Tweening;
using Y3.Data;
using biscuit;
using Y3.Utils;
using Y3.Sound;
using Y3.Scene;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using System.Threading;
using Y3.Deck;
using Y3;
using Y3.Tutorial;
using System.Collections;
using Y3.Entities;
using biscuit.Utils;


/// <summary>
/// ストーリーシーン
/// </summary>
public class StorySceneController :
    GlobalNavSceneRootController, Y3.Scene.ICacheable
{
    #region ICacheable implements

    /// <summary>
    /// Backing field for Cache. StoreCache fills its value with a two-element array: the quest
    /// subcache first, then the page stacks and history.
    /// </summary>
    Y3.Scene.CacheObject cache;
    public Y3.Scene.CacheObject Cache
    {
        get { return this.cache; }
        protected set { this.cache = value; }
    }

    /// <summary>
    /// Set only by OnRestore, so it holds the last cache object this scene was restored from.
    /// </summary>
    Y3.Scene.CacheObject? prevCache;
    public Y3.Scene.CacheObject? PrevCache
    {
        get { return this.prevCache; }
        set { this.prevCache = value; }
    }
    /// <summary>
    /// Keeps the restored object, then reloads page stacks and history from slot 1 of the array
    /// that StoreCache built. Slot 0 is not read here. A non-null value must be that object[] of at
    /// least two items, or the indexing fails.
    /// </summary>
    public void OnRestore(Y3.Scene.CacheObject obj)
    {
        this.PrevCache = obj;
        if (obj.value != null)
        {
            var valObj = obj.value as object[];
            this.LoadPageStacksAndHistory(valObj[1] as Y3.View.PageViewController.StringCollectionDictionary);
        }
    }

    /// <summary>
    /// The array order here is what OnRestore depends on: index 0 is the subcache and index 1 is
    /// the page stacks and history.
    /// </summary>
    public void StoreCache(SelectStagePage.SelectQuestCache subcache)
    {
        this.cache.value = new object[] { subcache, this.GetPageStacksAndHistory() };
    }
    #endregion

    public static long SelectedStageId { get; set; }

    [UnityEngine.SerializeField]
    UnityEngine.Sprite[] story_chapter;

    [UnityEngine.SerializeField]
    UnityEngine.Sprite[] spriteList;

    /// <summary>
    /// For story chapters this searches story_chapter in order for a sprite named "Scenario" plus
    /// the id, and returns the first match or null. For example, spriteId 3 matches a sprite named
    /// "Scenario3". Event banners come from GameResourceManager instead.
    /// </summary>
    public Sprite GetSprite(long spriteId, bool isEvent = false)
    {
        if (!isEvent)
        {
            foreach (var o in story_chapter)
            {
                if (string.Equals(o.name, "Scenario" + spriteId))
                {
                    return o;
                }
            }
        } else
        {
            return GameResourceManager.Instance.GetEventBannerImage(spriteId);
        }
        return null;
    }

    /// <summary>
    /// Static, so the value lasts across scenes; OnReadyToAttack sets it to true before showing the
    /// confirm popup.
    /// </summary>
    public static bool AttackingFlag;
    public static bool ShowScenario { get; set; }
    /// <summary>
    /// Read by index as [0] StageData, [1] EpisodeData and [2] ChapterData. Index 1 is stored as
    /// chapter and index 2 as stage in TheBattleData. The 'as' casts give null on a wrong type, and
    /// that fails on the next member access.
    /// </summary>
    public static object[] BattleData { get; set; }

    /// <summary>
    /// Posts a prepare request and, once it succeeds, waits one second before posting the result
    /// for the same quest id. When the result succeeds it loads the home scene. "done" is logged as
    /// soon as the wait is scheduled, before the result call.
    /// </summary>
    public void SkipBattleDebug(long id)
    {
        var tmp = id;
        BattlePrepareEntity.Request prepareReq = new BattlePrepareEntity.Request();
        prepareReq.quest_id = tmp;
        BattleResultEntity.Request resultReq = new BattleResultEntity.Request();
        resultReq.quest_id = tmp;
        BattlePrepareEntity.Post(prepareReq,
            obj =>
            {
                // The empty sequence acts only as a one-second timer before the result request.
                DOTween.Sequence()
                .AppendInterval(1f)
                .OnComplete(() =>
                {
                    BattleResultEntity.Post(resultReq, (obj1) =>
                    {
                        UnityEngine.Debug.Log("success");
                        Y3.Scene.SceneTransfer.LoadSceneSingle("App/Scenes/HomeScene");
                    }, ApiErrorCallback);
                });
                UnityEngine.Debug.Log("done");
            },
            ApiErrorCallback, ApiTimeoutCallback);
    }

    public enum SceneTransSetting
    {
        ToBattle, ToStory
    }

    /// <summary>
    /// Set by DailyQuestStart from the create response and reset to zero in OnLoaded. DailyEndQuest
    /// sends whatever value it holds, so it must follow a successful DailyQuestStart.
    /// </summary>
    public static long transactionId = 0;

    /// <summary>
    /// Clears the result stack and blocks the back key, which OnReturnFromBattle unblocks. It
    /// switches the header to battle mode, then runs the transition as a micro-coroutine that goes
    /// nowhere until it is subscribed.
    /// </summary>
    public static void ChangeToBattle()
    {
        DataStore.ResetResultStack();
        SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = true;
        HeaderManager.Instance.ChangeToBattle(true);
        Observable.FromMicroCoroutine(token => BattleTransition()).Subscribe(obj => { });
    }
    /// <summary>
    /// Stops the BGM with 400 passed to StopBGM, spawns the transition effect, and loads the battle
    /// prepare scene once the effect's animation reaches its end. If the effect has no Animator,
    /// the scene loads at once.
    /// </summary>
    static System.Collections.IEnumerator BattleTransition()
    {
        Conductor.StopBGM(400);
        GameObject transition = EffectCreator.Create("Effects/Prefabs/Edit_Screen_Transition_001");
        Animator animator = transition.GetComponent<Animator>();
        if (!animator)
        {
            SceneTransfer.LoadSceneSingle("App/Scenes/Battle/BattlePrepareScene");
            yield break;
        }
        // normalizedTime is 0.5 halfway through the current state on layer 0 and 1.0 at the end of
        // its first play, so this loop waits one frame at a time until one full play is done.
        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            yield return null;
        }
        SceneTransfer.LoadSceneSingle("App/Scenes/Battle/BattlePrepareScene");
    }

    /// <summary>
    /// The incoming data is dropped and null is passed to the base class. The transaction id is
    /// cleared before the return-from-battle steps run.
    /// </summary>
    internal override void OnLoaded(object data)
    {
        base.OnLoaded(null);
        transactionId = 0;
        StorySceneController.OnReturnFromBattle();
    }

    /// <summary>
    /// Battle results are merged into DataStore before the result stack is cleared. Clearing first
    /// would drop the results before they were applied.
    /// </summary>
    public static void OnReturnFromBattle()
    {
        SoundUtil.PlayHomeBGM();
        SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = false;
        DataStore.UpdateWithBattleResult();
        DataStore.ResetResultStack();
    }

    /// <summary>
    /// When this object's scene does not have exactly the story scene's name, the start scene is
    /// loaded additively and no data is fetched.
    /// </summary>
    public void Start()
    {
        if (!this.gameObject.scene.name.Equals("App/Scenes/Story/StoryScene"))
        {
            Y3.Scene.SceneTransfer.LoadSceneAdditive("App/Scenes/StartScene");
            return;
        }
        // For each kind of data that is already held, Return(null) stands in for the API call. The
        // handlers below treat a null argument as "nothing to apply".
        var cardOperation = DataStore.CardData != null ? BaseEntity<CardsEntity>.Return(null) : BaseEntity<CardsEntity>.ProcessAPIRx(new EntityRequest());
        var accOperation = DataStore.AccessoryData != null ? BaseEntity<AccessoryListEntity>.Return(null) : BaseEntity<AccessoryListEntity>.ProcessAPIRx(new EntityRequest());
        var deckOperation = DataStore.DeckData != null ? BaseEntity<DRAVILOR.Deck.DeckEntity>.Return(null) : BaseEntity<DRAVILOR.Deck.DeckEntity>.ProcessAPIRx(new EntityRequest());
        // ContinueWith runs the three steps one after another: cards, then accessories, then
        // decks. Each handler applies the result of the step before it and hands on the next
        // operation.
        cardOperation
        .ContinueWith((arg)=>
        {
            if(arg != null && arg.result != null)
            {
                DataStore.UpdateCardData(arg.result);
            }
            return accOperation;
        })
        .ContinueWith((arg) =>
        {
            if(arg != null)
            {
                DataStore.UpdateAccessoryData(arg.result);
            }
            return deckOperation;
        })
        .Subscribe(obj => {
            if (obj != null)
            {
                // Turns the deck list into a dictionary keyed by deck id; ToDictionary throws if
                // two decks share an id.
                DataStore.DeckData = obj.result.decks.ToDictionary(arg => arg.id, arg => arg);
            }
        });

    }

    /// <summary>
    /// Shows an OK/Cancel popup. On OK it copies BattleData into TheBattleData, then records the
    /// chosen deck and the player's position in the user cache and saves it. After that it pops the
    /// last scene history entry and goes either to battle or to the start scenario. Cancel runs the
    /// caller's action.
    /// </summary>
    public static void OnReadyToAttack(bool scenarioSkip, Action cancel)
    {
        SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = true;
        AttackingFlag = true;
        ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel", "出撃確認", "このパーティで出撃しますか？", "出撃する", "やめる",
            delegate ()
            {
                DataStore.TheBattleData.quest = BattleData[0] as StageData;
                DataStore.TheBattleData.chapter = BattleData[1] as EpisodeData;
                DataStore.TheBattleData.stage = BattleData[2] as ChapterData;

                UserManager.Instance.Cache.LastBattleDeck = DataStore.TheBattleData.deckId;
                UserManager.Instance.Cache.UpdatePosition(
                    DataStore.TheBattleData.stage.master_id,
                    DataStore.TheBattleData.quest.MasterData().difficulty,
                    DataStore.TheBattleData.chapter.master_id,
                    DataStore.TheBattleData.quest.master_id
                    );

                UserManager.Instance.SaveCache();
                
                // Removes the last history entry before leaving this scene.
                SceneTransfer.PopLast();
                // ShowScenario receives the scenarioSkip argument as it is.
                ShowScenario = scenarioSkip;
                // If the quest has no start scenario id, or the caller asked to skip it, the
                // player goes straight to battle. Otherwise the scenario scene loads with
                // BattlePrepareScene as both its previous and its next scene, so the battle
                // follows the scenario.
                if (string.IsNullOrEmpty(DataStore.TheBattleData.quest.MasterData().scenario_id_a) || scenarioSkip)
                {
                    ChangeToBattle();
                }
                else
                {
                    //Y2: 開始シナリオがある場合は挿入
                    DownloadSetting dlSetting = new DownloadSetting();
                    dlSetting.ScenarioID = DataStore.TheBattleData.quest.MasterData().scenario_id_a;
                    dlSetting.PrevScene = "App/Scenes/Battle/BattlePrepareScene";
                    dlSetting.NextScene = "App/Scenes/Battle/BattlePrepareScene";
                    SceneTransfer.LoadSceneSingle("App/Scenes/Scenario/ScenarioViewScene", null, dlSetting);
                }
            },
            cancel
        );
    }

    #region Logic

    /// <summary>
    /// Checks for a day rollover first. If refreshChapter is set, chapters are refreshed and then
    /// episodes. Episodes are refreshed only when an episode id is given. In every path the
    /// callback, which may be null, is called once at the end.
    /// </summary>
    public static void RefreshStagesAndChapters(long? currentEpisodeID, bool refreshChapter, Action callback)
    {
        Debug.Log("refresh" + currentEpisodeID);
        Debug.Log("refresh" + refreshChapter);
        DataStore.StoryData.CheckIfNextDay();
        Action refreshEpisode = delegate
        {
            if (currentEpisodeID.HasValue && currentEpisodeID.HasValue)
            {
                DataStore.StoryData.RefreshEpisodes(() =>
                {
                    if (callback != null) callback();
                }, currentEpisodeID);
            }
            else
            {
                if (callback != null) callback();
            }
        };

        if (refreshChapter)
        {
            DataStore.StoryData.RefreshChapters(()=>{ refreshEpisode(); });
        }
        else
        {
            refreshEpisode();
        }
    }

    /// <summary>
    /// Checks for a day rollover, then refreshes chapters with false as the second argument and
    /// calls back when done.
    /// </summary>
    public static void LoadStages(Action callback)
    {
        DataStore.StoryData.CheckIfNextDay();
        DataStore.StoryData.RefreshChapters(() => { if (callback != null) callback(); }, false);
    }

    /// <summary>
    /// After episodes for Id are refreshed, a negative WeekdayStaminaRecoveryPoint means it has not
    /// been loaded yet, so the billing point shop is fetched for it. The callback runs in both
    /// cases, even after an error response. After an error the value stays negative, so the next
    /// call fetches it again.
    /// </summary>
    public static void LoadChapters(Action callback, long Id)
    {
        DataStore.StoryData.CheckIfNextDay();
        DataStore.StoryData.RefreshEpisodes(
            delegate ()
            {
                if (DataStore.WeekdayStaminaRecoveryPoint < 0)
                {
                    BillingPointShopEntity.ProcessAPIRx(new EntityRequest(), Y3.Entities.APIType.GET).Subscribe(
                    res =>
                    {
                        if (!res.hasError && res.result != null)
                        {
                            DataStore.WeekdayStaminaRecoveryPoint = res.result.billing_point_shop.weekday_stamina_recovery.point_amount;
                        }
                        
                        if (callback != null) callback();
                    });
                }
                else
                {
                    if (callback != null) callback();
                }
            },
             Id,
             false
            );

    }

    #endregion

    /// <summary>
    /// Moves the tutorial to the Story state, then shows obj through the tutorial UI component on
    /// this object, adding that component if needed.
    /// </summary>
    internal void ShowUI(UnityEngine.GameObject obj)
    {
        SingletonMonoBehaviour<TutorialRootController>.Instance.ProcessUpdateState(
            TutorialState.Story);
        transform
        .GetOrAddComponent<TutorialCommonUIObject>()
        .Show(obj);
    }
    /// <summary>
    /// Runs only for a tutee. The dismiss handler is subscribed before the popup shows, so
    /// dismissing it moves the tutorial to StageFinished and reloads the header. The popup is shown
    /// for the Stage state with 500 passed.
    /// </summary>
    internal static void UpdateStateStage(UnityEngine.GameObject root)
    {
        if (!TutorialRootController.Tutee) return;

        TutorialDialogObject dialog = root.transform.GetOrAddComponent<TutorialDialogObject>();
        dialog.AsDismissPopup().Subscribe(_ =>
        {
            SingletonMonoBehaviour<TutorialRootController>.Instance
            .ProcessUpdateState(
            TutorialState.StageFinished,
            obj => { HeaderManager.Instance.LoadData(null); }
            );
        });

        dialog.ShowPopup(TutorialState.Stage, 500);
        
        // Six GETs run one after another, each starting inside the previous success callback:
        // cards, decks, accessories, evolution items, stamina items and enhancement items. An
        // error or timeout stops the chain at that step.
        BaseEntity<CardsEntity>.Get((CardsEntity x) =>
                {
                    DataStore.UpdateCardData(x);
                    BaseEntity<DRAVILOR.Deck.DeckEntity>.Get(
                    (y) =>
                    {
                        DataStore.DeckData = y.decks.ToDictionary(arg => arg.id, arg => arg);
                        BaseEntity<AccessoryListEntity>.Get((AccessoryListEntity a) =>
                        {
                            DataStore.UpdateAccessoryData(a);
                            BaseEntity<EvolutionItemsEntity>.Get((EvolutionItemsEntity b) =>
                            {
                                DataStore.UpdateEvolutionItems(b);
                                BaseEntity<StaminaItemsEntity>.Get((StaminaItemsEntity c) =>
                                {
                                    DataStore.UpdateStaminaItemData(c);
                                    BaseEntity<EnhancementItemsEntity>.Get((EnhancementItemsEntity d) =>
                                    {
                                        DataStore.UpdateEnhancementItems(d);
                                    },
                                    APICallBack.Error,
                                    APICallBack.Timeout);
                                },
                                APICallBack.Error,
                                APICallBack.Timeout);
                            },
                            APICallBack.Error,
                            APICallBack.Timeout);
                        },
                        APICallBack.Error,
                        APICallBack.Timeout);
                    },
                    APICallBack.Error,
                    APICallBack.Timeout);
                },
                APICallBack.Error,
                APICallBack.Timeout);
        // Runs right away, without waiting for the GETs. History is rebuilt as Home (single) then
        // Story (additive), so going back from here leads to Home.
        SceneTransfer.ClearHistory();
        SceneTransfer.PushHistory("App/Scenes/HomeScene", LoadSceneMode.Single);
        SceneTransfer.PushHistory("App/Scenes/Story/StoryScene", LoadSceneMode.Additive);
    }

    // デイリークエストの開始
    public static void DailyQuestStart()
    {
        // Daily quests use no deck and no supporter, so both ids are zero here and in the
        // transaction request below.
        DataStore.TheBattleData.deckId = 0;
        DataStore.TheBattleData.supporterId = 0;
        DataStore.TheBattleData.quest = BattleData[0] as StageData;
        DataStore.TheBattleData.chapter = BattleData[1] as EpisodeData;
        DataStore.TheBattleData.stage = BattleData[2] as ChapterData;

        UserManager.Instance.Cache.UpdatePosition(
            DataStore.TheBattleData.stage.master_id,
            DataStore.TheBattleData.quest.MasterData().difficulty,
            DataStore.TheBattleData.chapter.master_id,
            DataStore.TheBattleData.quest.master_id
            );
        UserManager.Instance.SaveCache();
        DataStore.ResetResultStack();
        // The stage's is_event flag picks the event or the quest endpoints. Both branches POST a
        // new transaction, store its id, PUT an update with it, and then open the start scenario
        // with StoryScene_Sub as its previous and next scene.
        if (DataStore.TheBattleData.stage.MasterData().is_event)
        {
            // イベント
            var postData = new EventTransactionCreateEntity.Request() {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction = new QuestTransactionData() { supporting_deck_card_id = 0, using_deck_id = 0 }
            };

            BaseEntity<EventTransactionCreateEntity>.ProcessAPIRx(postData, Y3.Entities.APIType.POST).Subscribe(obj =>
            {
                if (obj.error != null)
                {
                    var err = obj.error.Value;
                    Debug.Log(err.bodyText);
                    APICallBack.Error(obj.error.Value);
                }
                else
                {
                    transactionId = obj.result.transaction.id;

                    var putData = new EventTransactionUpdateEntity.Request()
                    {
                        quest_id = DataStore.TheBattleData.quest.master_id,
                        transaction_id = transactionId
                    };
                    BaseEntity<EventTransactionUpdateEntity>.ProcessAPIRx(putData, Y3.Entities.APIType.PUT).Subscribe(update =>
                    {
                        if (update.error != null)
                        {
                            Debug.Log(update.error.Value.bodyText);
                            APICallBack.Error(update.error.Value);
                        }
                        else
                        {
                            // シナリオへ
                            var scSetting = new DownloadSetting();
                            scSetting.ScenarioID = DataStore.TheBattleData.quest.MasterData().scenario_id_a;
                            scSetting.PrevScene = "App/Scenes/Story/StoryScene_Sub";
                            scSetting.NextScene = "App/Scenes/Story/StoryScene_Sub";
                            SceneTransfer.LoadSceneSingle("App/Scenes/Scenario/ScenarioViewScene", null, scSetting);
                        }
                    });
                }
            });
        }
        else
        {
            // The quest create request puts the quest master id in stage_id, while the event
            // request uses quest_id.
            var postData = new QuestTransactionCreateEntity.Request()
            {
                stage_id = DataStore.TheBattleData.quest.master_id,
                transaction = new QuestTransactionData() { supporting_deck_card_id = 0, using_deck_id = 0 }
            };

            BaseEntity<QuestTransactionCreateEntity>.ProcessAPIRx(postData, Y3.Entities.APIType.POST).Subscribe(obj =>
            {
                if (obj.error != null)
                {
                    var err = obj.error.Value;
                    Debug.Log(err.bodyText);
                    APICallBack.Error(obj.error.Value);
                }
                else
                {
                    transactionId = obj.result.transaction.id;

                    var putData = new QuestTransactionUpdateEntity.Request()
                    {
                        quest_id = DataStore.TheBattleData.quest.master_id,
                        transaction_id = transactionId
                    };
                    BaseEntity<QuestTransactionUpdateEntity>.ProcessAPIRx(putData, Y3.Entities.APIType.PUT).Subscribe(update =>
                    {
                        if (update.error != null)
                        {
                            // Unlike the event branch, this error path shows the error without
                            // logging its body first.
                            APICallBack.Error(update.error.Value);
                        }
                        else
                        {
                            // シナリオへ
                            var scSetting = new DownloadSetting();
                            scSetting.ScenarioID = DataStore.TheBattleData.quest.MasterData().scenario_id_a;
                            scSetting.PrevScene = "App/Scenes/Story/StoryScene_Sub";
                            scSetting.NextScene = "App/Scenes/Story/StoryScene_Sub";
                            SceneTransfer.LoadSceneSingle("App/Scenes/Scenario/ScenarioViewScene", null, scSetting);
                        }
                    });
                }
            });
        }

    }

    // デイリークエスト終了
    public static void DailyEndQuest()
    {
        // Posts a fixed result: no destroyed waves, the scenario score finished, and the speed and
        // no-injury scores not finished. The result goes to the event or the quest endpoint,
        // chosen by is_event as in DailyQuestStart.
        if (DataStore.TheBattleData.stage.MasterData().is_event)
        {
            var postData = new EventTransactionResultEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction_id = transactionId,
                battle_result = new BattleResultData() {
                    destroyed_wave_timeline_ids = new string[] { },
                    finished_score_scenario = true,
                    finished_score_speed = false,
                    finished_score_no_injury = false
                }
            };

            BaseEntity<EventTransactionResultEntity>.ProcessAPIRx(postData, Y3.Entities.APIType.PUT).Subscribe(res =>
            {
                // Logs the error body, or an empty string on success.
                Debug.Log(res.error.HasValue ? res.error.Value.bodyText : string.Empty);
                // On success the chapter, episode and stage from the response become the new
                // StoryResultData, and the battle result is pushed onto the result stack. On error
                // the story result and the battle data are cleared.
                if (res.error == null)
                {
                    DataStore.StoryResultData = new StoryResultData();
                    DataStore.StoryResultData.chapter = res.result.chapter;
                    DataStore.StoryResultData.episode = res.result.episode;
                    DataStore.StoryResultData.stage = res.result.stage;
                    DataStore.AddStack(res.result.battle_result);
                    DataStore.UpdateResetClientFlag();
                }
                else
                {
                    DataStore.StoryResultData = null;
                    DataStore.ClearBattleData();
                }

                // Reached after success and after error alike, so the sub story scene always
                // reloads once the response arrives.
                SceneTransfer.LoadSceneSingle("App/Scenes/Story/StoryScene_Sub");
            });
        }
        else
        {
            var postData = new QuestTransactionResultEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction_id = transactionId,
                battle_result = new BattleResultData()
                {
                    destroyed_wave_timeline_ids = new string[] { },
                    finished_score_scenario = true,
                    finished_score_speed = false,
                    finished_score_no_injury = false
                }
            };

            BaseEntity<QuestTransactionResultEntity>.ProcessAPIRx(postData, Y3.Entities.APIType.PUT).Subscribe(res =>
            {
                Debug.Log(res.error.HasValue ? res.error.Value.bodyText : string.Empty);
                // Same handling as the event branch: keep the result on success, clear the battle
                // data on error, then reload StoryScene_Sub.
                if (res.error == null)
                {
                    DataStore.StoryResultData = new StoryResultData();
                    DataStore.StoryResultData.chapter = res.result.chapter;
                    DataStore.StoryResultData.episode = res.result.episode;
                    DataStore.StoryResultData.stage = res.result.stage;
                    DataStore.AddStack(res.result.battle_result);
                    DataStore.UpdateResetClientFlag();
                }
                else
                {
                    DataStore.StoryResultData = null;
                    DataStore.ClearBattleData();
                }
                SceneTransfer.LoadSceneSingle("App/Scenes/Story/StoryScene_Sub");
            });
        }
    }
}
