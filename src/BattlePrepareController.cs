/*
 * Scene object that starts a battle. On Awake it survives scene loads, and it either takes the
 * tutorial battle data directly or opens a server transaction. For a normal battle it POSTs a
 * create request to the event or quest endpoint, chosen by clientEventFlag, carrying the deck and
 * supporter, then PUTs an update with the returned transaction id. On success the update result
 * goes into the static quest field and the transaction id into DataStore; resources are released,
 * BattleMainScene loads, and this object destroys itself. A network error offers a retry that
 * restarts from the create request.
 */
using biscuit.Network;
using Battle.BattleMain;
using UniRx;
using Y3;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Tutorial;
using Y3.Utils;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using biscuit.Utils;

/// <summary>
/// バトルプレパレーション
/// バトル開始接続を行い、バトルが始められる場合はバトルシーンに遷移する
/// </summary>
public class BattlePrepareController : Y3.Scene.SceneRootController
{
    /// <summary>
    /// Taken from the create response and reused for the update request and for DataStore.
    /// </summary>
    private long transactionId;

    // バトルに必要なレスポンスを保持する
    public static ITransactionUpdate quest;

    #region プロパティ

    // シーン名
    public static string Name = "BattlePrepareObjectInstance";

    // 問題ID
    public static long QuestID
    {
        get;
        set;
    }

    #endregion


    //Instanceでは無いが破棄用に初期化される
    BattlePrepareController _instance = null;

    #region unity
    private void Awake()
    {
        name = BattlePrepareController.Name;

        _instance = this;
        // Kept alive across the scene load so the load callback can destroy it once
        // BattleMainScene is in.
        DontDestroyOnLoad(this);

        Debug.LogFormat("<color=red>{0}</color>", DataStore.TheBattleData.supporterId);
        Debug.LogFormat("<color=red>{0}</color>", DataStore.TheBattleData.deckId);

        // Tutorial battles skip the server: asset bundles and unused assets are unloaded, and the
        // prepared tutorial data becomes quest.
        if ((TutorialRootController.Tutee))
        {
            GameResourceManager.Instance.UnloadAllAssetBundles();
            Resources.UnloadUnusedAssets();
            quest = TutorialData.Battle;
            SceneTransfer.LoadSceneSingle("BattleMainScene", (Scene scene) =>
           {
               UnityEngine.Object.Destroy(this._instance.gameObject);
               this._instance = null;
           });
        }
        else
        {
            BeginBattleConnection();
        }
    }
    #endregion

    #region public
    /// <summary>
    /// バトルを開始する接続を行う
    /// </summary>
    private void BeginBattleConnection()
    {
        // The event flag chooses both the create/update entity pair and which request field
        // carries the quest's master id (quest_id or stage_id).
        bool eventFlag = DataStore.TheBattleData.quest.clientEventFlag;
        if (eventFlag){
            EventTransactionCreateEntity.Request request = new EventTransactionCreateEntity.Request()
            {
                quest_id = DataStore.TheBattleData.quest.master_id,
                transaction = new QuestTransactionData()
                {
                    supporting_deck_card_id = DataStore.TheBattleData.supporterId,
                    using_deck_id = DataStore.TheBattleData.deckId
                }

            };


            EventTransactionCreateEntity.ProcessAPIRx(request,
                APIType.POST, ApiErrorCallback, ApiTimeoutCallback, false)
                .Subscribe(obj =>
                {
                // On an error result the chain stops here and no update request is sent.
                if (obj.hasError)
                {
                    return;
                }
                // The update must follow the create, since it needs the transaction id from the
                // create response.
                transactionId = obj.result.transaction.id;
                var updateReq = new EventTransactionUpdateEntity.Request()
                {
                    quest_id = DataStore.TheBattleData.quest.master_id,
                    transaction_id = transactionId
                };
                EventTransactionUpdateEntity.ProcessAPIRx(updateReq, APIType.PUT, ApiErrorCallback, ApiTimeoutCallback, false).Subscribe(
                update => {
                    if (update.hasError) { return; }
                    OnPrepareSuccess(update.result);
                });

            });
        }
        else  
        {
            QuestTransactionCreateEntity.Request request = new QuestTransactionCreateEntity.Request()
            {
                stage_id = DataStore.TheBattleData.quest.master_id,
                transaction = new QuestTransactionData()
                {
                    supporting_deck_card_id = DataStore.TheBattleData.supporterId,
                    using_deck_id = DataStore.TheBattleData.deckId
                }
            };

            QuestTransactionCreateEntity.ProcessAPIRx(request,
                APIType.POST,
                ApiErrorCallback, ApiTimeoutCallback, false)
                .Subscribe(obj =>
                {
                    if (obj.hasError)
                    {
                        return;
                    }
                    transactionId = obj.result.transaction.id;
                    var updateReq = new QuestTransactionUpdateEntity.Request()
                    {
                        quest_id = DataStore.TheBattleData.quest.master_id,
                        transaction_id = transactionId
                    };
                    QuestTransactionUpdateEntity.ProcessAPIRx(updateReq, APIType.PUT, ApiErrorCallback, ApiTimeoutCallback, false).Subscribe(
                                    update => {
                                        if (update.hasError) { return; }
                                        OnPrepareSuccess(update.result);
                                    });

                });
        }
    }
    #endregion

    #region ApiRequest系
    public override void ApiErrorCallback(biscuit.Network.APIClient.ErrorInfo error)
    {
        // A responseCode of 0 is treated as a network failure: retry reruns BeginBattleConnection
        // from the create request, and the other choice returns to the title. Other codes go to
        // the base handling.
        if (error.responseCode == 0)
        { // ネットワークエラー
            ModalObject.Popup(
                "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel", "通信エラー",
                "通信エラーが発生しました。\n電波状況の良好な場所でお試しください。",
                ConvertUtil.ConvertToString(TextData.IDs.DoRetry),
                ConvertUtil.ConvertToString(TextData.IDs.Return_Title),
                BeginBattleConnection,
                APICallBack.AssertToTitle,
                true
            );
        }
        else
        {
            base.ApiErrorCallback(error);
        }
    }
    /// <summary>
    /// バトルを開始可能な場合にバトルシーンに移行する
    /// </summary>
    private void OnPrepareSuccess(EventTransactionUpdateEntity apiResult)
    {
        // Stamina consumption is reported only after the transaction update has succeeded.
        AdSdkManager.SendStaminaConsumption();

        Debug.Log(apiResult);
        // The static quest field keeps the update result after this object is destroyed, so the
        // battle scene can still reach it.
        quest = apiResult;
        DataStore.TheBattleData.transactionId = transactionId;

        // BGM等のユーザーリソースはバトルシーンにいくタイミングでリソース解放する。
        UnloadResource();

        // Once BattleMainScene has loaded, this persistent object is destroyed and the reference
        // cleared.
        SceneTransfer.LoadSceneSingle("BattleMainScene", (Scene scene) =>
        {
            UnityEngine.Object.Destroy(this._instance.gameObject);
            this._instance = null;
        });
    }

    /// <summary>
    /// Same steps as the event overload, taking the quest update result instead.
    /// </summary>
    private void OnPrepareSuccess(QuestTransactionUpdateEntity apiResult)
    {
        AdSdkManager.SendStaminaConsumption();

        Debug.Log(apiResult);
        quest = apiResult;
        DataStore.TheBattleData.transactionId = transactionId;

        // BGM等のユーザーリソースはバトルシーンにいくタイミングでリソース解放する。
        UnloadResource(); 

        SceneTransfer.LoadSceneSingle("BattleMainScene", (Scene scene) =>
        {
            UnityEngine.Object.Destroy(this._instance.gameObject);
            this._instance = null;
        });
    }

    /// <summary>
    /// リソースを解放する。
    /// </summary>
    private void UnloadResource()
    {
        // Releases the common BGM cue sheet, the system voices, loaded resources, navigator
        // textures and asset bundles before the battle scene loads.
        Y3.Sound.Conductor.RemoveCueSheet("common_bgm");
        Y3.Sound.SoundUtil.RemoveSystemVoiceCueSheet();
        Y3.Utils.ResourceUtil.UnloadAll();
        Y3.Utils.NavigatorTextureContainer.UnLoadNavigatorTexture();
        GameResourceManager.Instance.UnloadAllAssetBundles();
        Resources.UnloadUnusedAssets();
    }
    #endregion
}



public class BattlePrepareEntity : BaseEntity<BattlePrepareEntity>
{
    public class Request : EntityRequest
    {
        // 困難ならば、0
        // 固定なら、先勝ちIDがURLのパラメタで扱われる
        public long quest_id;

        /// <summary>
        /// The URL is the apiPath configured for BattlePrepareEntity, with quest_id substituted
        /// into its placeholder.
        /// </summary>
        public override string ApiFullURL()
        {
            return string.Format(
                configs[typeof(BattlePrepareEntity)].apiPath,
                quest_id);
        }
    }
}
