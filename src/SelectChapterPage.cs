/*
 * Shows chapter selection as a scrollable list of stage items split into a scenario tab and an
 * event tab, plus an auto-rotating banner of event chapters. On appearing, the page loads stage
 * data through StorySceneController.LoadStages, then rebuilds the list for the remembered tab.
 * Outside the tutorial it builds the banners; in the tutorial it locks the tabs and highlights the
 * first enabled stage instead. Picking an enabled stage or a banner stores the stage id on
 * StorySceneController and loads the story sub scene additively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.View;
using Y3.Scene;
using Y3.Data;
using Y3.Sound;
using Y3.Utils;
using Y3.Tutorial;
using DRAVILOR.Sound;

public class SelectChapterPage : BaseView,IPageViewOnAppear {

    // ------ Inspector Masters ------

    [SerializeField]
    [Header("--- Select Stage Items")]
    private RectTransform	scrollBase;
    [SerializeField]
    private Text			charaDialogText;
    [SerializeField]
    private GameObject 		bannerObject;
    [SerializeField]
    private UILoading	 	loadingItem;
    [SerializeField]
    private ToggleTab 		tabby;

    [SerializeField]
    private Button			openStrategyButton;
    [SerializeField]
    private ScrollRect		bannerScroll;
    private PageScroll		pageScroll;
		 
    // ------ pravite ------
    private List<RectTransform>	childList = new List<RectTransform>();
    [SerializeField]
    private BannerComponent	bannerPrefab;
    private List<BannerComponent> bannerList = new List<BannerComponent>();

    private int				bannerIndex = 0;
    private bool			isEvent = false;
	
    /// <summary>
    /// Static, so the last tab chosen outlives this page instance; OnAppearWindow reads it and
    /// UpdatePage writes it.
    /// </summary>
    public static bool LastSelectedIsEvent;


    // ------ unity fake methods ------

	void Start () {
	    SelectStagePage.ClearParentCache();
        /* menu button click event */
        openStrategyButton.OnClickAsObservable().Subscribe(_ => {
			SceneTransfer.LoadSceneAdditive("App/Scenes/BraveSystem/BraveSystemScene", null, null, false, true, true);
        });


        /* banner */
        pageScroll = bannerScroll.GetComponent<PageScroll>();
        // Every 5 seconds the banner advances one page and wraps to 0 after the last one (with 3
        // banners: 0, 1, 2, 0). A tick is skipped while there are no banners, while the scroll is
        // inactive, or once the user has interacted with it.
        Observable.Interval(TimeSpan.FromSeconds(5f)).Where(_ => bannerList.Count > 0 && bannerScroll.isActiveAndEnabled && !pageScroll.UserInteractedFlag)
            .Subscribe(obj => {
                if (++bannerIndex >= bannerList.Count)
                    bannerIndex = 0;
                pageScroll.SetPage(bannerIndex, false);
            }).AddTo(this);

        // Keeps bannerIndex in step with manual swipes, so the timer continues from the page the
        // user left.
        pageScroll.CurrentPage.AsObservable().Subscribe(page => { bannerIndex = page; });

        /* page content */
        pageScroll.SetPage(0, true);
	}

    // ------ PageView ------

    public void OnAppearWindow(object data) {
        if (FooterManager.Instance != null)
        {
            FooterManager.Instance.DoAnimation(true);
        }

        bool isTutorial = TutorialRootController.Tutee;

        openStrategyButton.gameObject.SetActive(!isTutorial);

        loadingItem.SetLoading(true);
		
        this.isEvent               = LastSelectedIsEvent;
        // buttons[0] starts on for the scenario tab and buttons[1] for the event tab.
        this.tabby.FirstActiveToggle = (!this.isEvent)? buttons[0]: buttons[1];
        // The list and banners are built only after stage data has loaded, since UpdatePage
        // returns early while DataStore.StoryData is empty.
        StorySceneController.LoadStages(()=> {
            loadingItem.SetLoading(false);
            UpdatePage(this.isEvent);
            if (!isTutorial) {
                SetupBanner();
            } else {
                SetupTutorial();
            }
        });
    }

    public void OnChangeToEvent(bool isActive) {
        if (isActive) {
            UpdatePage(true);
            PlayButtonSE();
        }
    }
    public void OnChangeToScenario(bool isActive) {
        if (isActive) {
            UpdatePage(false);
            PlayButtonSE();
        }
    }

    /// <summary>
    /// Set to false by the first PlayButtonSE call, so the first tab change is silent and every
    /// later one plays the button sound.
    /// </summary>
    private bool isFirstSE = true;
    private void PlayButtonSE() {
        if (!isFirstSE) {
            Conductor.PlaySE(SEList.system_se_common_button);
        }
        isFirstSE = false;
    }
    
	
	// ------ private ------
	private void OnPressItem(StageComponent component) {
        // A disabled stage shows its requirement text and plays a sound instead of opening the
        // stage.
        if (component.IsDisable()) {
            component.ShowRequirementText(true);
            Conductor.PlaySE(SEList.system_se_common_button);
        }else{		
	    	StorySceneController.SelectedStageId = component.Id();
			SceneTransfer.LoadSceneAdditive("App/Scenes/Story/StoryScene_Sub", null, null, true, false, true);
			SoundUtil.PlayChapterSelectVoice(component.Id());
		}
	}


    public void UpdatePage(bool isEvent = false) {
        // With no story data, the current items are left as they are.
        if (DataStore.StoryData.Empty) return;

        Debug.Log(isEvent);
		
		this.isEvent	  = isEvent;
		LastSelectedIsEvent = isEvent;

        // 全削除.
        var	controllerRef = PageView.Controller as StorySceneController;
        // Previously created items are destroyed first, so switching tabs replaces the list
        // instead of stacking onto it.
        childList.ForEach(x => UnityEngine.Object.Destroy(x.gameObject));
        childList.Clear();
		
        var chapterList = MasterDataStore.GetAllChapterData(isEvent);
		foreach (var chapter in chapterList) {

			MasterChapterData data      = chapter;
			ChapterNode       chapterData;
			DataStore.StoryData.Chapters.TryGetValue(chapter.id, out chapterData);
			
			// The event tab lists only event chapters that have a chapter node in the player's
			// story data. The scenario tab lists every non-event chapter, even when chapterData is
			// null.
			if (isEvent) {
				if (!data.is_event || chapterData == null) continue;
			}else{
				if (data.is_event)continue;
			}

			RectTransform item = StageComponent.CreateItem(scrollBase, chapterData, data, isEvent);
            // A null result from CreateItem is skipped and gets no click handler.
            if (item != null) {
                childList.Add(item);

                var comp = item.GetComponent<StageComponent>();

                /* click element's function*/
                item.GetComponent<Button>().OnClickAsObservable()
                    .Subscribe(_ => { OnPressItem(comp); })
                    .AddTo(this);
            }
        }
    }

    [SerializeField]
    private Toggle[] buttons;

    private void SetupBanner() {
        bannerList.ForEach(obj => Destroy(obj.gameObject));
        bannerList.Clear();

        var chapterList = MasterDataStore.GetAllChapterData(true);
        foreach (var chapter in chapterList) {
            ChapterNode chapterData;
            DataStore.StoryData.Chapters.TryGetValue(chapter.id, out chapterData);

            // Only event chapters that have a chapter node get a banner; the same rule the event
            // tab uses.
            if (chapter.is_event && chapterData != null) {
                var data = chapterData.Data;
                var go = Instantiate(bannerPrefab, Vector3.zero, Quaternion.identity, bannerScroll.content) as BannerComponent;
                go.gameObject.SetActiveExt(true);
                go.Setup(chapterData.Data);
                bannerList.Add(go);
                
                // Select maps each click to this banner's captured chapter data, so each banner
                // opens its own stage.
                go.Button.OnClickAsObservable().Select(_ => data).Subscribe(
                    obj => {
                        StorySceneController.SelectedStageId = obj.master_id;
                        SceneTransfer.LoadSceneAdditive("App/Scenes/Story/StoryScene_Sub", null, null, true, false, true);
                        Conductor.PlaySE(SEList.system_se_common_button);
                    }
                );
            }
        }

        // This is the only place bannerObject is shown; with no qualifying event chapters it keeps
        // its current state.
        if (bannerList.Count > 0) {
            bannerObject.SetActive(true);
        }
    }

    private void SetupTutorial() {
        tabby.enabled = false;

        // The first toggle under tabby is forced on, and all toggles plus tabby itself are
        // disabled, so the tutorial cannot switch tabs.
        var toggles = tabby.GetComponentsInChildren<Toggle>().ToList();
        toggles.First().isOn = true;

        bannerObject.GetComponent<Image>().enabled = false;
        toggles.ForEach(button => button.enabled = false);

        // １フレーム待ち
        Observable.TimerFrame(1).Subscribe(_ => {
            // レイアウトグループ非表示
            scrollBase.GetComponent<GridLayoutGroup>().enabled = false;
            // Turning off the grid layout and size fitter stops them from repositioning items
            // after this point.
            scrollBase.GetComponent<ContentSizeFitter>().enabled = false;

            // 先頭のステージボタンにハイライト
            StageComponent target = null;

            StageComponent[] stages = scrollBase.GetComponentsInChildren<StageComponent>();
            // The highlight target is the first stage in child order whose component is not
            // disabled.
            target = stages.Where(comp => !comp.IsDisable()).FirstOrDefault();

            var chapterController = SceneTransfer.GetSceneRootController<StorySceneController>(this.gameObject.scene);
            chapterController.ShowUI(target.gameObject);

        }).AddTo(this);
    }
}
