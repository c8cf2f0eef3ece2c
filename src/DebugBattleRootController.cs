/*
 * Steps a battle's server transaction by hand: StartBattle creates and then updates a transaction,
 * and EndBattle reports a result or RetireBattle abandons it, after which the story sub scene is
 * loaded. OnLoaded must run first, since it sets isEvent from DataStore.TheBattleData, and that
 * picks the event or the quest API family for every call. Until both start requests succeed, only
 * button[0] is enabled; after that only button[1] and button[2] are. The toggles feed the result
 * flags that EndBattle sends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Utils;
using UniRx;
using Toggle = UnityEngine.UI.Toggle;

public class DebugBattleRootController : SceneRootController
{
    /// <summary>
    /// Toggle i writes result[i]; result has three slots.
    /// </summary>
    [SerializeField] private Toggle[] toggle;
    [SerializeField] private Button[] button;

    /// <summary>
    /// All flags start true. Slot 1 is sent as finished_score_speed and slot 2 as
    /// finished_score_no_injury.
    /// </summary>
    private bool[] result = {true, true, true};
    /// <summary>
    /// Set by StartBattle from the create response and sent by RetireBattle and EndBattle; it stays
    /// 0 until a create succeeds.
    /// </summary>
    private long transactionId;
    private bool isEvent;
    internal override void OnLoaded(System.Object data = null)
    {
        base.OnLoaded(data);
        Debug.Log(DataStore.TheBattleData);
        // Only button[0] starts enabled; a successful StartBattle enables the other two.
        button[0].interactable = true;
        button[1].interactable = false;
        button[2].interactable = false;
        isEvent = DataStore.TheBattleData.stage.MasterData().is_event;
        return;
    }

    public void Start()
    {
        for (int i = 0; i < toggle.Length; i++)
        {
            var tog = toggle[i];
            // The index is copied on each pass so that each subscription writes its own slot
            // instead of the shared loop variable's final value.
            var index = i;
            tog.OnValueChangedAsObservable().Subscribe(obj =>
            {
                // result[0] is forced true; EndBattle does not read it and always sends
                // finished_score_scenario as true.
                result[index] = index == 0 ? true : obj;
                tog.isOn = obj;
            });
        }
    }

    public void StartBattle()
    {
        if (isEvent)
        {
            var entity = new EventTransactionCreateEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction = new QuestTransactionData()
                {
                    supporting_deck_card_id = DataStore.TheBattleData.supporterId,
                    using_deck_id = DataStore.TheBattleData.deckId,
                },
            };
            // The update is sent only from inside the create callback, because it needs the new
            // transaction id. On either error the API error callback runs and the buttons keep
            // their state, so the start can be tried again.
            EventTransactionCreateEntity.ProcessAPIRx(entity, APIType.POST)
                .Subscribe(obj =>
                {
                    if (obj.error.HasValue)
                    {
                        Debug.Log(obj.error.Value.bodyText);
                        this.ApiErrorCallback(obj.error.Value);
                        return;
                    }

                    transactionId = obj.result.transaction.id;
                    var entity2 = new EventTransactionUpdateEntity.Request()
                    {
                        quest_id = DataStore.TheBattleData.quest.master_id,
                        transaction_id = transactionId,
                    };
                    EventTransactionUpdateEntity.ProcessAPIRx(entity2, APIType.PUT)
                        .Subscribe(update =>
                        {
                            if (update.error.HasValue)
                            {
                                Debug.Log(update.error.Value.bodyText);
                                this.ApiErrorCallback(update.error.Value);
                                return;
                            }

                            // Reached only when both requests succeeded; switches from the
                            // starting button to the two finishing ones.
                            button[0].interactable = false;
                            button[1].interactable = true;
                            button[2].interactable = true;
                        });
                });
        }
        else
        {
            // The quest branch mirrors the event one, but the create request carries the quest's
            // master_id in stage_id, while the update uses quest_id.
            var entity = new QuestTransactionCreateEntity.Request()
            {
                stage_id = DataStore.TheBattleData.quest.master_id,
                transaction = new QuestTransactionData()
                {
                    supporting_deck_card_id = DataStore.TheBattleData.supporterId,
                    using_deck_id = DataStore.TheBattleData.deckId,
                },
            };
            QuestTransactionCreateEntity.ProcessAPIRx(entity, APIType.POST)
                .Subscribe(obj =>
                {
                    if (obj.error.HasValue)
                    {
                        Debug.Log(obj.error.Value.bodyText);
                        this.ApiErrorCallback(obj.error.Value);
                        return;
                    }

                    transactionId = obj.result.transaction.id;
                    var entity2 = new QuestTransactionUpdateEntity.Request()
                    {
                        quest_id = DataStore.TheBattleData.quest.master_id,
                        transaction_id = transactionId,
                    };
                    QuestTransactionUpdateEntity.ProcessAPIRx(entity2, APIType.PUT)
                    .Subscribe(update =>
                        {
                            if (update.error.HasValue)
                            {
                                // Unlike the event branch, the update error body is not logged
                                // here.
                                this.ApiErrorCallback(update.error.Value);
                                return;
                            }

                            button[0].interactable = false;
                            button[1].interactable = true;
                            button[2].interactable = true;
                        });
                });
        }
    }

    /// <summary>
    /// Abandons the current transaction. The response is logged, but the result data is filled and
    /// the scene is loaded whether or not the request failed.
    /// </summary>
    public void RetireBattle()
    {
        if (isEvent)
        {
            var entity = new EventTransactionRetireEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction_id = transactionId,
            };
            EventTransactionRetireEntity.ProcessAPIRx(entity, APIType.PUT).Subscribe(res =>
            {
                Debug.Log(res.error.HasValue ? res.error.Value.bodyText : String.Empty);

                // Built from the local battle data, not the response: the battle's stage goes into
                // chapter, its chapter into episode and its quest into stage.
                DataStore.StoryResultData = new StoryResultData();
                DataStore.StoryResultData.chapter = DataStore.TheBattleData.stage;
                DataStore.StoryResultData.episode = DataStore.TheBattleData.chapter;
                DataStore.StoryResultData.stage = DataStore.TheBattleData.quest;
                DataStore.UpdateResetClientFlag();
                SceneTransfer.LoadSceneSingle("App/Scenes/Story/StoryScene_Sub");
            });
        }
        else
        {
            var entity = new QuestTransactionRetireEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction_id = transactionId,
            };
            QuestTransactionRetireEntity.ProcessAPIRx(entity, APIType.PUT).Subscribe(res =>
            {
                Debug.Log(res.error.HasValue ? res.error.Value.bodyText : String.Empty);

                DataStore.StoryResultData = new StoryResultData();
                DataStore.StoryResultData.chapter = DataStore.TheBattleData.stage;
                DataStore.StoryResultData.episode = DataStore.TheBattleData.chapter;
                DataStore.StoryResultData.stage = DataStore.TheBattleData.quest;
                DataStore.UpdateResetClientFlag();
                SceneTransfer.LoadSceneSingle("App/Scenes/Story/StoryScene_Sub");
            });
        }
    }

    /// <summary>
    /// Reports the result with no destroyed waves, the scenario always finished, and speed and
    /// no-injury taken from result[1] and result[2].
    /// </summary>
    public void EndBattle()
    {
        if (isEvent)
        {
            var entity = new EventTransactionResultEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction_id = transactionId,
                battle_result = new BattleResultData()
                {
                    destroyed_wave_timeline_ids = new string[0],
                    finished_score_scenario = true,
                    finished_score_speed = result[1],
                    finished_score_no_injury = result[2],
                }
            };
            EventTransactionResultEntity.ProcessAPIRx(entity, APIType.PUT).Subscribe(res =>
            {
                Debug.Log(res.error.HasValue ? res.error.Value.bodyText : String.Empty);

                // On success the response's chapter, episode and stage become the story result,
                // and its battle_result is stacked into DataStore. On failure the story result is
                // set to null and the battle data is cleared. The scene loads in both cases.
                if (!res.error.HasValue)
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
                return;
            });
        }
        else
        {
            // The quest branch of the same report, with the same body and the same response
            // handling.
            var entity = new QuestTransactionResultEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction_id = transactionId,
                battle_result = new BattleResultData()
                {
                    destroyed_wave_timeline_ids = new string[0],
                    finished_score_scenario = true,
                    finished_score_speed = result[1],
                    finished_score_no_injury = result[2],
                }
            };
            QuestTransactionResultEntity.ProcessAPIRx(entity, APIType.PUT).Subscribe(res =>
            {
                Debug.Log(res.error.HasValue ? res.error.Value.bodyText : String.Empty);
                
                if (!res.error.HasValue)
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
                return;
            });
        }
    }
}
