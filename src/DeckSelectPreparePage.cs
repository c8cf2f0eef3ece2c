/*
 * Drives the pre-battle deck screen. Each time the window appears, OnAppearWindow reads the
 * current stage and supporter and sets up the enemy elements, stamina cost, friend view and
 * scenario toggle, then calls SetupView, which builds one party page per deck and scrolls to the
 * remembered page. Two stamina streams are each combined with the stage cost to set isReady, and
 * only the stream that matches isUseQuestStamina writes it. OnReadyToAttack either starts the
 * battle or, when stamina is short, opens a paid recovery flow whose server calls update the
 * stored stamina and billing points. LastPage keeps the deck page across the trip to the formation
 * scene.
 */
using static biscuit.Network.APIClient;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Shop;
using Y3.Sound;
using Y3.Utils;
using biscuit.Utils;
using Y3.Deck;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Y3.View;
using DRAVILOR.Sound;

/// <summary>
/// デッキ編成ページ
/// </summary>
public class DeckSelectPreparePage : Y3.View.BaseView, Y3.View.IPageViewOnAppear
{
    /// <summary>
    /// Page to restore on the next SetupView. OnPressChangeFormation sets it, and SetupView resets
    /// it to -1 once used, so any negative value means the last battle deck decides the page.
    /// </summary>
    public static int LastPage { get; set; }

    [SerializeField]
    private ToggleTab tabby; // タブ
    [SerializeField]
    private PageScroll pageScroll; // スワイプ
    [SerializeField]
    private PartyListView prefab;
    [SerializeField]
    private DeckPairView friendView;
    [SerializeField]
    Text selfSkillLabel;
    [SerializeField]
    Text friendSkillLabel;
    [SerializeField]
    Text staminaReduceLabel;
    [SerializeField]
    GameObject friendLeaderSkill;
    [SerializeField]
    GameObject guestSkillMask;
    /// <summary>
    /// Built by SetupView from DataStore.DeckData in its value order. Its indexes are the scroll
    /// page numbers, which SetPlayerSkill relies on.
    /// </summary>
    List<DeckData> deckDataList = null;
    [SerializeField]
    Button attackButton;
    [SerializeField]
    UILoading loaing;
    [SerializeField]
    Toggle scenarioToggle;
    [SerializeField]
    GameObject normalStaminaIcon;
    [SerializeField]
    GameObject eventStaminaIcon;
    [SerializeField]
    ImageSwapper[] enemyElements;
    /// <summary>
    /// True when the chapter's event_type is 1. It picks which stamina stream drives isReady and
    /// which refill dialog OnReadyToAttack opens.
    /// </summary>
    bool isUseQuestStamina = false;
    /// <summary>
    /// Stamina cost of the current stage. It starts at int.MaxValue, so the check current - cost
    /// &gt;= 0 stays false until OnAppearWindow pushes the real cost.
    /// </summary>
    ReactiveProperty<int> useStamina = new ReactiveProperty<int>(int.MaxValue);
    MasterPassiveSkillData leaderSkill;
    MasterPassiveSkillData guestLeaderSkill;
    long leaderCharId;
    /// <summary>
    /// Whether the attack can go ahead; OnReadyToAttack opens a recovery dialog instead when it is
    /// false. The stamina streams and the successful recovery paths set it.
    /// </summary>
    bool isReady;
    ChapterData stage;
    /// <summary>
    /// OnScenarioToggleChange plays its sound only once this is true. OnAppearWindow sets it after
    /// giving the toggle its initial value.
    /// </summary>
    bool playScenarioToggleSE = false;

    void Start()
    {
        // Each page change updates the leader skill label and the battle deck id for the deck on
        // that page.
        pageScroll.CurrentPage.AsObservable().Subscribe(
            SetPlayerSkill
        ).AddTo(this);

        // With stamina 30 and cost 20, 30 - 20 >= 0 gives true. The Where drops values while event
        // stamina is in use, so this stream and the weekday one below never both drive isReady and
        // the button.
        UserManager.IData.CurrentStamina
            .CombineLatest(useStamina.AsObservable(), (arg1, arg2) => { return Tuple.Create(arg1, arg2); })
            .Select(arg => arg.Item1 - arg.Item2 >= 0)
            .Where(_ => !isUseQuestStamina)
            .Do(x => isReady = x)
            .SubscribeToInteractable(attackButton)
            .AddTo(this);

        UserManager.IData.WeekdayStamina.CurrentWeekdayStamina
            .CombineLatest(useStamina.AsObservable(), (arg1, arg2) => { return Tuple.Create(arg1, arg2); })
            .Select(arg => arg.Item1 - arg.Item2 >= 0)
            .Where(_ => isUseQuestStamina)
            .Do(x => isReady = x)
            .SubscribeToInteractable(attackButton)
            .AddTo(this);

        // Copies the state the subscriptions just produced into isReady, then keeps the button
        // clickable so a press reaches OnReadyToAttack, which handles the not-ready case itself.
        isReady = attackButton.interactable;
        attackButton.interactable = true;

        // Reacts only once at least one party page exists, and at most once per second. It sets
        // SelectFriendPage.returnToDeck before loading the friend selection scene.
        friendView.AsDeckButtonObservable()
             .Where(_ => pageScroll.GetContent().childCount > 0)
             .ThrottleFirst(TimeSpan.FromMilliseconds(1000))
             .Subscribe(_ =>
             {
                 // Ignored while an attack transition is running.
                 if (StorySceneController.AttackingFlag) return;
                 Conductor.PlaySE(SEList.system_se_common_button);
                 SelectFriendPage.returnToDeck = true;
                 SceneTransfer.LoadSceneAdditive("App/Scenes/Story/StoryScene_Friend");
             })
             .AddTo(this);
    }

    /// <summary>
    /// Shows the leader skill for the deck on the given page and records that deck as the battle
    /// deck. It returns early until SetupView has built deckDataList. It also stores leaderSkill
    /// for OnPressSkillLeft and leaderCharId for the departure voice.
    /// </summary>
    void SetPlayerSkill(int page)
    {
        if (deckDataList == null)
        {
            return;
        }
        DeckData deck = deckDataList[page];
        var leader = DeckConstants.GetLeader(deck);
        DataStore.TheBattleData.deckId = deck.id;

        if (leader != null)
        {
            // The lookup may return null, and leaderSkill keeps that null. The label's parent is
            // then hidden.
            var skill = leaderSkill = MasterDataStore.GetPassiveSkillData(leader.MasterData().leader_skill_id);
            if (skill != null)
            {
                ConvertUtil.SetActiveExt(selfSkillLabel.transform.parent.gameObject, true);
                ConvertUtil.SetText(selfSkillLabel, StringUtil.LimitString(skill.name, 12));
            }
            else
            {
                ConvertUtil.SetActiveExt(selfSkillLabel.transform.parent.gameObject, false);
            }
            leaderCharId = leader.MasterData().character_id;
        }
        else
        {
            ConvertUtil.SetActiveExt(selfSkillLabel.transform.parent.gameObject, false);
        }
    }

    /// <summary>
    /// Reuses the existing PartyListView children in order, instantiates more when there are more
    /// decks than views, and destroys the extras. Example: 3 views and 5 decks gives 3 reused and 2
    /// created; 5 views and 2 decks gives 3 destroyed.
    /// </summary>
    private void SetupView()
    {
        if (DataStore.DeckData == null)
        {
            return;
        }
        deckDataList = DataStore.DeckData.Values.ToList();
        var lastDeck = SingletonMonoBehaviour<UserManager>.Instance.Cache.LastBattleDeck;
        var lastPartyPage = 0;

        var partyListViewList = new LinkedList<PartyListView>(pageScroll.GetContent().GetComponentsInChildren<PartyListView>());
        var list = partyListViewList?.First;

        Debug.Log(lastDeck);
        // リストを全内容で更新
        for (int i = 0; i < deckDataList.Count; i++)
        {
            var data = deckDataList[i];

            // By default the page is the deck last used in battle; if no deck matches, it stays 0.
            if (data.id == lastDeck)
            {
                lastPartyPage = i;
            }

            // list becomes null once every existing view has been reused. After that, new views
            // are created and the destroy loop below has nothing to remove.
            if (list == null || list.Value == null)
            {
                var view = Instantiate(prefab, Vector3.zero, Quaternion.identity, pageScroll.GetContent()) as PartyListView;

                view.gameObject.SetActive(true);

                view.SetData(data);
                continue;
            }

            list.Value.SetData(data);
            list = list.Next;
        }

        // A page saved by OnPressChangeFormation takes priority over the last battle deck and is
        // cleared here, so the next appearance falls back to the last battle deck.
        if (LastPage >= 0)
        {
            lastPartyPage = LastPage;
            LastPage = -1;
        }

        // The nodes left here are views beyond the deck count.
        for (; list != null; list = list.Next)
        {
            DestroyObject(list.Value.gameObject);
        }

        pageScroll.SetPage(lastPartyPage, true); // ページを合わせる
        // Called directly because the page subscription fires only when CurrentPage changes value;
        // without this call, the label and deck id would stay stale when the page index is
        // unchanged.
        SetPlayerSkill(lastPartyPage);
    }

    /// <summary>
    /// Shows the skill that SetPlayerSkill stored in leaderSkill in the skill detail modal.
    /// </summary>
    public void OnPressSkillLeft()
    {
        var modal = new ModalObject("Layouts/Prefabs/Modal/Skill/SkillDetail");
        modal.OnInit((component, OnSuccess, OnFailure) =>
        {
            var modalSkill = component["base"].FetchComponent<SkillInfoDisplay>();
            var name = leaderSkill.ReplaceInfo(leaderSkill.name, 1);
            var detail = leaderSkill.ReplaceInfo(leaderSkill.detail, 1);
            modalSkill.SetData(SkillCategory.Leader, name, detail);
        })
        .SetPreferedSize(ModalObject.ModalScaleEnum.NoScale)
        .ShowPopup();
    }

    /// <summary>
    /// Shows the supporter skill stored by OnAppearWindow in the same modal. The friend notice
    /// appears only when the supporter is not a fellow.
    /// </summary>
    public void OnPressSkillRight()
    {
        var modal = new ModalObject("Layouts/Prefabs/Modal/Skill/SkillDetail");
        modal.OnInit((component, OnSuccess, OnFailure) =>
        {
            var modalSkill = component["base"].FetchComponent<SkillInfoDisplay>();
            var name = guestLeaderSkill.ReplaceInfo(guestLeaderSkill.name, 1);
            var detail = guestLeaderSkill.ReplaceInfo(guestLeaderSkill.detail, 1);
            modalSkill.SetData(SkillCategory.Leader, name, detail);
            modalSkill.friendSkillNotice.SetActive(!DataStore.TheBattleData.supporter.fellow);
        })
        .SetPreferedSize(ModalObject.ModalScaleEnum.NoScale)
        .ShowPopup();
    }

    /// <summary>
    /// Saves the current page in LastPage and replaces the top history entry with this story deck
    /// scene, then opens the card deck scene.
    /// </summary>
    public void OnPressChangeFormation()
    {
        if (StorySceneController.AttackingFlag) return;
        LastPage = pageScroll.CurrentPage.Value;
        SceneTransfer.PopLast();
        SceneTransfer.PushHistory("App/Scenes/Story/StoryScene_Deck", LoadSceneMode.Additive);
        SceneTransfer.LoadSceneAdditive("App/Scenes/Card/CardScene_Deck", null, null, true);
        Conductor.PlaySE(SEList.system_se_common_button);
    }

    /// <summary>
    /// Reads the stage from the first element of StorySceneController.BattleData and the supporter
    /// from DataStore.TheBattleData, sets up the screen for them, and calls SetupView last.
    /// </summary>
    public void OnAppearWindow(object d)
    {
        var lastChapterStage = StorySceneController.BattleData[0] as StageData;
        var friend = DataStore.TheBattleData.supporter;
        Debug.Log(friend);

        var masterChapter = MasterDataStore.GetChapterData(lastChapterStage.MasterData().chapter_id, lastChapterStage.clientEventFlag);
        stage = DataStore.StoryData.Chapters[masterChapter.id].Data;

        // Reset first so that a previous event chapter does not carry over when this one is not an
        // event.
        isUseQuestStamina = false;
        if (masterChapter != null)
        {
            if (masterChapter.event_type == 1)
            {
                isUseQuestStamina = true;
                normalStaminaIcon.SetActive(false);
                eventStaminaIcon.SetActive(true);
            }
            else
            {
                normalStaminaIcon.SetActive(true);
                eventStaminaIcon.SetActive(false);
            }
        }

        // 敵の属性設定
        int[] stageIconElementIds = new int[] { lastChapterStage.MasterData().element_1, lastChapterStage.MasterData().element_2, lastChapterStage.MasterData().element_3 };

        // A negative element id hides its icon; any other id is used as the sprite index. Example:
        // element_3 = -1 hides the third icon.
        for (int i = 0; i < 3; i++)
        {
            ConvertUtil.SetActiveExt(enemyElements[i].gameObject, stageIconElementIds[i] >= 0);

            if (stageIconElementIds[i] >= 0)
            {
                enemyElements[i].SetIndex(stageIconElementIds[i]);
            }
        }

        staminaReduceLabel.text = lastChapterStage.MasterData().stamina_usage.ToString();
        // Forces a notification even when the cost matches the previous stage. This makes
        // readiness be checked again after isUseQuestStamina was just updated.
        useStamina.SetValueAndForceNotify(lastChapterStage.MasterData().stamina_usage);
        friendView.SetData(friend);
        friendView.SetIsFriend(friend.fellow);

        var id = friend.leader_card.MasterData().leader_skill_id;
        Debug.Log(id);
        // A leader_skill_id of 0 or less means the supporter has no skill, and the whole friend
        // skill block is hidden.
        if (id > 0)
        {
            guestLeaderSkill = MasterDataStore.GetPassiveSkillData(id);
            ConvertUtil.SetText(friendSkillLabel, StringUtil.LimitString(MasterDataStore.GetPassiveSkillData(id).name, 12));
            guestSkillMask.SetActive(!friend.fellow);
        }
        else
        {
            ConvertUtil.SetActiveExt(friendLeaderSkill, false);
        }

        // The toggle is shown only for stages with a scenario. It starts on for unfinished stages
        // and off for finished ones, and OnReadyToAttack passes its inverse to
        // StorySceneController.
        if (!string.IsNullOrEmpty(lastChapterStage.MasterData().scenario_id_a) ||
            !string.IsNullOrEmpty(lastChapterStage.MasterData().scenario_id_b))
        {
            if (lastChapterStage.finish)
            {
                scenarioToggle.isOn = false;
            }
            else
            {
                scenarioToggle.isOn = true;
            }
        }
        else
        {
            scenarioToggle.gameObject.SetActive(false);
        }

        playScenarioToggleSE = true;
        SetupView();
    }

    public void OnScenarioToggleChange()
    {
        if (playScenarioToggleSE)
        {
            Conductor.PlaySE(SEList.system_se_common_button);
        }
    }

    /// <summary>
    /// Plays the button sound and opens the shop scene additively, passing targetScene through.
    /// </summary>
    internal void LoadShop(string targetScene)
    {
        Conductor.PlaySE(SEList.system_se_common_button);
        SceneTransfer.LoadSceneAdditive("App/Scenes/Shop/ShopScene", null, targetScene, false, true);
    }

    /// <summary>
    /// Spends billing points on normal stamina. If the balance is below the cost (for example 5
    /// against 10), it closes the dialog and opens the purchase shop instead. Otherwise it POSTs a
    /// recovery transaction, then PUTs its id; on success it subtracts the points locally and
    /// applies the returned stamina.
    /// </summary>
    public void RecoverPlayerStamina(int useBillinPotin, ConfirmUseUdonRecoverStaminaView view, UnityEngine.Events.UnityAction closeAction)
    {
        if (UserManager.IData.BillingPoint.Value < useBillinPotin)
        {
            closeAction.Invoke();
            LoadShop("App/Scenes/Shop/ShopIABItemScene");
            return;
        }
        loaing.SetLoading(true);
        var create = new StaminaRecoveryTransactionCreateEntity.Request();
        BaseEntity<StaminaRecoveryTransactionCreateEntity>.Post(create, (t) =>
        {
            var update = new StaminaRecoveryTransactionUpdateEntity.Request(t.transaction.id);
            BaseEntity<StaminaRecoveryTransactionUpdateEntity>.Put(update, (res) =>
            {
                loaing.SetLoading(false);
                UserManager.IData.BillingPoint.Value -= useBillinPotin;

                RecoverStaminaComplete(res, view);
            }, ApiErrorCallback, ApiTimeoutCallback);
        }, ApiErrorCallback, ApiTimeoutCallback);
        isReady = true;
    }

    /// <summary>
    /// The timeout and error handlers both pass the call to APICallBack, then clear the page loader
    /// and the global loading overlay.
    /// </summary>
    public void ApiTimeoutCallback(Action retry = null)
    {
        APICallBack.Timeout(retry);
        HideLoding();
    }

    public void ApiErrorCallback(ErrorInfo error)
    {
        APICallBack.Error(error);
        HideLoding();
    }
    public void HideLoding()
    {
        loaing.SetLoading(false);
        if (LoadingManager.Instance.isDisplaying)
        {
            LoadingManager.Instance.Hide();
        }
    }

    /// <summary>
    /// Writes the server's current, max and full-recovery stamina into UserManager, then refreshes
    /// the confirm view's info.
    /// </summary>
    void RecoverStaminaComplete(StaminaRecoveryTransactionUpdateEntity d, ConfirmUseUdonRecoverStaminaView view)
    {
        UserManager.Instance.UpdateStamina(d.stamina.current, d.stamina.max, d.stamina.full_recover_at);
        view.UpdateInfo();
    }

    /// <summary>
    /// Refill dialog for event stamina. OK is disabled when points are below
    /// WeekdayStaminaRecoveryPoint (for example 3 - 5 &lt; 0) or when weekday stamina is already at
    /// its maximum.
    /// </summary>
    public void ShowRefillStaminaDialog()
    {
        var modal = new ModalObject("Layouts/Prefabs/Modal/Story/QuestStaminaRecoveryPopup");
        modal.OnInit((component, OnSuccess, OnFailure) =>
        {
            component["base"].FetchComponent<StaminaRecoveryDialog>().Setup(stage);

            if (0 > UserManager.IData.BillingPoint.Value - DataStore.WeekdayStaminaRecoveryPoint)
            {
                component["ok"].FetchComponent<Button>().interactable = false;
            }

            if (UserManager.IData.WeekdayStamina.CurrentWeekdayStamina.Value >= UserManager.IData.WeekdayStamina.MaxWeekdayStamina.Value)
            {
                component["ok"].FetchComponent<Button>().interactable = false;
            }
        })
        .OnSuccess((component) =>
        {
            // A POST creates the transaction and a PUT with its id applies it. Only when both
            // succeed are the weekday stamina, max, recovery time and points updated locally.
            loaing.SetLoading(true);

            var entity = new EntityRequest();
            BaseEntity<WeekdayStaminaRecoveryTransactionCreate>.ProcessAPIRx(entity, APIType.POST, ApiErrorCallback, ApiTimeoutCallback).Subscribe(
             (res) =>
             {
                 // Failures go to ApiErrorCallback / ApiTimeoutCallback, which hide the loading
                 // indicator.
                 if (!res.hasError && res.result != null)
                 {
                     var id = res.result.transaction.id;
                     var request = new WeekdayStaminaRecoveryTransactionUpdate.Request { id = id };

                     BaseEntity<WeekdayStaminaRecoveryTransactionUpdate>.ProcessAPIRx(request, APIType.PUT, ApiErrorCallback, ApiTimeoutCallback).Subscribe(
                         (res2) =>
                         {
                             if (!res2.hasError && res2.result != null)
                             {
                                 var weekday_stamina = res2.result.weekday_stamina;
                                 UserManager.IData.WeekdayStamina.CurrentWeekdayStamina.Value = weekday_stamina.current;
                                 UserManager.IData.WeekdayStamina.MaxWeekdayStamina.Value = weekday_stamina.max;
                                 UserManager.IData.WeekdayStamina.UpdateRecoveryTime(weekday_stamina.full_recover_at);
                                 UserManager.IData.BillingPoint.Value -= DataStore.WeekdayStaminaRecoveryPoint;
                                 loaing.SetLoading(false);
                                 isReady = true;
                             }
                         }
                     );
                 }
             }
            );
        })
        .OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn)
        .OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut)
        .ShowPopup();
    }

    public void OnReadyToAttack()
    {
        // Ignored while an attack transition is already running.
        if (StorySceneController.AttackingFlag) return;

        // Not ready means stamina is short for this stage; normal stamina goes through the
        // shop price lookup and a paid point dialog, event stamina through the weekday refill
        // dialog.
        if (!isReady)
        {
            if (!isUseQuestStamina)
            {
                // The point cost is fetched from the billing shop on every press, before the
                // confirm modal opens.
                int useBillingPotin = 0;
                BaseEntity<BillingPointShopEntity>.Get(x =>
                {
                    var shop = x.billing_point_shop;
                    useBillingPotin = shop.stamina_recovery.point_amount;
                    var modal = new ModalObject("Layouts/Prefabs/Modal/Story/ConfirmRecoverStamina");
                    modal.OnInit((component, OnSuccess, OnFailure) =>
                    {
                        var baseView = component["base"].FetchComponent<ConfirmUseUdonRecoverStaminaView>();
                        baseView.ShowInfo(useBillingPotin);
                        // OK starts hidden. onSubmit runs the purchase, clears itself so that only
                        // the first submit buys, and hides OK.
                        baseView.SetOkButtonActive(false);

                        baseView.onSubmit = () =>
                        {
                            RecoverPlayerStamina(useBillingPotin, baseView, OnFailure);
                            baseView.onSubmit = null;

                            component["ok"].gameObject.SetActive(false);
                        };
                    })
                    .SetDontDissmissOnTap(true)
                    .OnSuccess((_) =>
                    {
                        isReady = true;
                    })
                    .ShowPopup();
                }, ApiErrorCallback, ApiTimeoutCallback);
                return;
            }
            else
            {
                ShowRefillStaminaDialog();
            }
            return;
        }
        // The voice key is departure plus the leader character id in two digits, for example 7
        // becomes "07".
        Conductor.PlayVOICE(SEList.departure + leaderCharId.ToString("d2"));
        // Input to this UI root is blocked during the title animation. The completion callback
        // enables it again and clears AttackingFlag.
        transform.root.GetComponent<GraphicRaycaster>().enabled = false;

        // ここでバトル画面へタイトルアニメーション
        StorySceneController.OnReadyToAttack(!scenarioToggle.isOn, () =>
        {
            transform.root.GetComponent<GraphicRaycaster>().enabled = true;
            StorySceneController.AttackingFlag = false;
        });
    }
}
