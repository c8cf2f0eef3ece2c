/*
 * Lists support candidates from a GuestEntity GET request as FriendCell rows, and shows the enemy
 * elements of the first battle stage. The player can filter by element, sort, reload the list and
 * choose a supporter. The sort and filter choices live in sortType, attributeType and orderType,
 * and OnSort applies them through SorterUtil over contentView's children. Choosing a cell stores
 * the supporter in DataStore.TheBattleData and loads the deck scene.
 */
using UnityEngine;
using Y3.View;
using Y3.Utils;
using DG.Tweening;
using UniRx;
using System;
using UnityEngine.UI;
using Y3.Scene;
using Y3.Sound;
using System.Collections.Generic;
using Y3.Data;
using DRAVILOR.Sound;
using Y3.Entities;

public class SelectFriendPage : BaseView {

    public enum OrderType    {Ascending, Descending}
    public enum FriendSortType    {Level,Element,Name}

    private Element		        attributeType;
    private FriendSortType	    sortType;

    /// <summary>
    /// OnClose reads this: when true it loads the deck scene, otherwise it calls
    /// SceneTransfer.Back.
    /// </summary>
    public static bool returnToDeck { get; set; }

    public void OnChangeSort(Button b) {
        // Each press flips the direction, swaps the button label to match and re-sorts at once.
        orderType = (orderType == OrderType.Ascending) ? OrderType.Descending: OrderType.Ascending;

        b.GetComponentInChildren<Y3.UI.ExText>().TextDataId =
			(orderType == OrderType.Ascending) ? TextData.IDs.Stage_SelecteFriend_Sort_SortAscending: TextData.IDs.Stage_SelecteFriend_Sort_SortDescending;
        OnSort();
        Conductor.PlaySE(SEList.system_se_common_button);
    }

    [SerializeField]
    private RectTransform contentView;
    [SerializeField]
    private FriendCell friendCellPrefab;

    [SerializeField]
    private Y3.View.Thumb.SettingView settingViewPrebfab;

    private ModalObject modal;

	private OrderType orderType = OrderType.Ascending;

    [SerializeField]
    private UILoading loading;
    [SerializeField]
    private ImageSwapper[] enemyElements;

    [SerializeField]
    private UnityEngine.UI.Button refreshButton;

	/// <summary>
	/// Labels for each sort key, passed to the settings modal's display-order item.
	/// </summary>
	private readonly Dictionary<FriendSortType,Y3.Utils.TextData.IDs> sortLabels = new Dictionary<FriendSortType, TextData.IDs> {
		{FriendSortType.Level,TextData.IDs.Level},
		{FriendSortType.Element,TextData.IDs.Element},
		{FriendSortType.Name,TextData.IDs.Stage_SelecteFriend_Name},
	};

    void Start () {

        FooterManager.Instance.DoAnimation(true);

        loading.SetLoading(true);

        Y3.Entities.BaseEntity<GuestEntity>.ProcessAPIRx(new Y3.Entities.EntityRequest(), Y3.Entities.APIType.GET).Subscribe(arg => {

            loading.SetLoading(false);
            
            // Each supporter entry becomes a cell; entries whose fellow flag is false are created
            // as guests.
            foreach (var arg2 in arg.result.supporters) {
                CreateFriend(arg2.Value ,!arg2.Value.fellow );
            }

        });

		// Snapshot captured by the modal callbacks below and refreshed each time the popup opens.
		var currentsortType   = sortType;
		var currentattributeType = attributeType;
		
        // ステージ別属性を表示
        var firstData = StorySceneController.BattleData[0] as StageData;
        // Three element slots come from the first stage's master data; a negative value hides its
        // icon. Elements (2, -1, -1) show only the first icon, set to index 2.
        var elementRef = new int[] { firstData.MasterData().element_1, firstData.MasterData().element_2, firstData.MasterData().element_3 } ;
        for(int i=0; i<3; i++) {
            enemyElements[i].gameObject.SetActiveExt(elementRef[i] >= 0);
            if (elementRef[i] >= 0) enemyElements[i].SetIndex(elementRef[i]);
        }

        modal = new ModalObject(settingViewPrebfab.GetComponent<ModalComponent>())
            .OnInit((component, onSuccess, onFailure) => {
                // The InsertSortItem callbacks write sortType and attributeType as soon as the
                // player changes them, so this snapshot is what lets Cancel restore the values
                // from when this popup opened.
                currentsortType = sortType;
                currentattributeType = attributeType;

                var setting = component["base"].FetchComponent<Y3.View.Thumb.SettingView>();
                setting.InsertSortItem(ConvertUtil.ConvertToString(TextData.IDs.Element), 170, 6, (t) => { attributeType = t; }, attributeType, ConstsSettings.displayNames);
                setting.InsertSortItem(ConvertUtil.ConvertToString(TextData.IDs.DisplayOrder), 360, 3, (t) => { sortType = t; }, sortType, sortLabels);
            })
            .OnSuccess(component => {
                // Confirming only re-sorts, because the fields already hold the new choices.
                OnSort();
            })
            .OnCancel(() => {
                sortType      = currentsortType;
                attributeType = currentattributeType;
            });

        // Clicks are ignored while loading, and after an accepted click the button stays disabled
        // for 3 seconds.
        refreshButton.OnClickAsObservable().Where((arg) => { return ! loading.IsActive; }).Subscribe(
            (_) => {
                refreshButton.interactable = false;
	            Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe( (times) => {
                	refreshButton.interactable = true;
		        	}).AddTo(this);
	
                // 消す
			    foreach(Transform obj in contentView.transform) {
				    GameObject.Destroy(obj.gameObject);
			    }
			
                loading.SetLoading(true);			

                Y3.Entities.BaseEntity<GuestEntity>.ProcessAPIRx(new Y3.Entities.EntityRequest(), Y3.Entities.APIType.GET).Subscribe(arg => {
            
                    loading.SetLoading(false);
            
                    foreach (var arg2 in arg.result.supporters) {
                        CreateFriend(arg2.Value ,!arg2.Value.fellow );
                    }
            
                }).AddTo(this);
            }
        ).AddTo(this);
    }

    private void OnSort() {
        // リストをソートしてセットし直す
        SorterUtil.Sorter<FriendCell, FriendSortType>(contentView, sortType, orderType == OrderType.Ascending,
            arg =>  attributeType == Element.NONE || arg.GetElement() == attributeType);
    }

    public void OpenSort() {
        Conductor.PlaySE(SEList.system_se_common_button);
        modal.ShowPopup();
    }

    /// <summary>
    /// Does the same reload as the refresh button, without its loading check or 3-second lockout.
    /// </summary>
    public void OnReloadFriend() {

	    foreach(Transform obj in contentView.transform) {
    		GameObject.Destroy(obj.gameObject);
	    }
        loading.SetLoading(true);

        Y3.Entities.BaseEntity<GuestEntity>.ProcessAPIRx(new Y3.Entities.EntityRequest(), Y3.Entities.APIType.GET).Subscribe(arg => {
        
            loading.SetLoading(false);
        
            foreach (var arg2 in arg.result.supporters) {
                CreateFriend(arg2.Value ,!arg2.Value.fellow );
            }
        
        });

	}

    private void CreateFriend(FriendPropertyData data ,bool isGuest = false) {
        
        FriendCell fCell = Instantiate(friendCellPrefab, Vector3.zero, Quaternion.identity, contentView) as FriendCell;
        fCell.gameObject.SetActive(true);
        fCell.SetData(data ,isGuest);


        fCell.SelectButtonAsObservable
                .ThrottleFirst(TimeSpan.FromMilliseconds(1000))
                .Subscribe(obj => { 
                    DataStore.TheBattleData.supporterId = data.leader_card.id;
                    DataStore.TheBattleData.supporter = data;

                    DeckSelectPreparePage.LastPage = -1;
                    SceneTransfer.LoadSceneAdditive("App/Scenes/Story/StoryScene_Deck", null, null, false, false, true);
                    Conductor.PlaySE(SEList.system_se_positive_button);
                })
                .AddTo(fCell);

        // スキルボタンを押した際のモーダルの表示
        fCell.SkillButtonAsObservable.Subscribe(
            obj => {
                // Each tap builds a new modal showing the supporter leader card's leader skill.
                ModalObject modal = new ModalObject("Layouts/Prefabs/Modal/Skill/SkillDetail");
                modal.OnInit((component, onSuccess, onFailure) => {
                    var sInfo = component["base"].FetchComponent<SkillInfoDisplay>();
                    var skillMasterId  = data.leader_card.MasterData().leader_skill_id;
	                var passiveSkill   = MasterDataStore.GetPassiveSkillData(skillMasterId);
                    string skillName   = passiveSkill.ReplaceInfo(passiveSkill.name, 1);
                    string skillDetail = passiveSkill.ReplaceInfo(passiveSkill.detail, 1);
                    sInfo.SetData(SkillCategory.Leader, skillName, skillDetail, 0);
                    // The friend-skill notice is shown only for guest cells.
                    sInfo.friendSkillNotice.SetActive(isGuest);
                })
                .SetPreferedSize(ModalObject.ModalScaleEnum.NoScale)
                .ShowPopup();
            }
        ).AddTo(fCell);
    }

	public void OnClose() {
        Conductor.PlaySE(SEList.system_se_cancel_button);
		if (!returnToDeck) {
			SceneTransfer.Back();
		} else {
			SceneTransfer.LoadSceneAdditive("App/Scenes/Story/StoryScene_Deck", null, null, false, false, true);
		}
	}
}
