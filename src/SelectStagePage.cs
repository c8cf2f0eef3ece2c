/*
 * Runs the stage-select screen for one story chapter. When the page appears, it takes one of two
 * paths. It either loads the chapter's episodes, or, after a battle, merges the battle result into
 * the cached story data, shows clear and unlock dialogs, and then refreshes. LoadQuests fills
 * episodeList, restores the page, difficulty and character position, and calls ChangeStory.
 * ChangeStory builds one map page per episode and, one frame later, builds the stage graph, draws
 * the link lines and places the character. Page changes refresh the header, star count, difficulty
 * buttons, background and navigator. Tapping a stage saves the page state in the static
 * parentCache, so the next appearance can restore it.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Y3.Data;
using Y3.Entities;
using Y3.Utils;
using Y3.Scene;
using Y3.Config;
using Y3.View;
using Y3;
using biscuit.Utils;
using System;
using Y3.Tutorial;
using Battle.BattleMain;
using Y3.Sound;
using DRAVILOR.Sound;

public class SelectStagePage : BaseView, IPageViewOnAppear, IPageViewOnDissapear
{
	public const float GridCell = 37.5f;

	[SerializeField]
	UILoading loadingItem;

	[SerializeField]
	ModalComponent stageClearDialog;
	[SerializeField]
	ModalComponent storyAlbumDialog;
	[SerializeField]
	ModalComponent staminaRecoverDialog;
	[SerializeField]
	ModalComponent ratingDialog;
	/// <summary>
	/// Episode ids whose plain stage clear also schedules the rating popup for the next frame (see
	/// ShowClearDialog).
	/// </summary>
	[SerializeField]
	long[] episodeIdToOpen = new long[] { 1002 };
	[SerializeField]
	CanvasGroup clearAlert;
	[SerializeField]
	Text clearAlertText;

	/// <summary>
	/// Live page, difficulty and character-position state, updated while the user scrolls. Being a
	/// struct, each copy stored in parentCache or BattleData is independent of later changes.
	/// </summary>
	SelectQuestCache cache;
	/// <summary>
	/// State restored from parentCache when returning to the page. LoadQuests prefers it over
	/// cache, and ChangeStory sets it back to null after one rebuild.
	/// </summary>
	SelectQuestCache? loadedCache;
	/// <summary>
	/// Quest id the character should stand on after the next rebuild. Values of zero or below mean
	/// no override.
	/// </summary>
	long overrideCharPos = -1;

	/// <summary>
	/// Returns to the first page at difficulty 0 with no remembered character stage.
	/// </summary>
	public void ResetPageAndPos()
	{
		cache.page = 0;
		cache.charaLocQuestId = -1;
		cache.difficulty = 0;
	}



	#region SelectQuestItems

	/// <summary>
	/// stage offset between the stage and quest lines object
	/// </summary>
	public static readonly Vector2 StageComponentOffsetForLine = new Vector2(100, -100);

	[Header("--- Select Quest Items")]
	[SerializeField]
	RectTransform parent;

	[SerializeField]
	RectTransform characterObject;

	[SerializeField]
	UILineRenderer lineRenderer;

	[SerializeField]
	MapContentItem mapContentPrefab;

	/// <summary>
	/// This is the content object of the page scroll
	/// </summary>
	[SerializeField]
	RectTransform scrollableContent;

	[SerializeField]
	PageScroll pageScroll;

	[SerializeField]
	BraveButton openStrategyButton;

	/// <summary>
	/// Stage components dictionary of quest id and component
	/// </summary>
	Dictionary<long, QuestComponent> stageComponentDic = new Dictionary<long, QuestComponent>();

	/// <summary>
	/// Roots of the stage graph, one per stage component flagged IsStartingPoint. Cleared and
	/// rebuilt in ChangeStory's deferred step.
	/// </summary>
	List<MapNode> nodeHead = new List<MapNode>();

	/// <summary>
	/// Graph node for one stage. Besides the following stages, nextNode of a non-root node also
	/// holds its parent (added by ConstructNode), so traversals pass the id they came from to avoid
	/// walking straight back.
	/// </summary>
	public class MapNode
	{
		public QuestComponent item;
		public List<MapNode> nextNode = new List<MapNode>();

		/// <summary>
		/// Depth-first search that returns the node whose item has stageId, or null. Example with
		/// root A linked to B and B linked to C: Find(C) on A recurses into B with from = A; B
		/// skips A, recurses into C and returns it.
		/// </summary>
		public MapNode Find(long stageId, long from = -1)
		{
			MapNode result = null;
			if(item.Id == stageId)
				return this;
			foreach(MapNode node in nextNode)
			{
				if(node.item.Id == from)
					continue;

				result = node.Find(stageId, item.Id);
				if(result != null)
					break;
			}
			return result;
		}
	}

	/// <summary>
	/// Episode index in episodeList mapped to that episode's instantiated map page. Destroyed and
	/// cleared on every rebuild and when the window disappears.
	/// </summary>
	Dictionary<int, MapContentItem> stagePage = new Dictionary<int, MapContentItem>();

	/// <summary>
	/// Episode list of the current story
	/// </summary>
	SortedList<int, EpisodeNode> episodeList = new SortedList<int, EpisodeNode>(new SorterUtil.FunctionalComparer<int>((arg1, arg2) => arg1.CompareTo(arg2)));
	/// <summary>
	/// Static, so it outlives this component while a battle or scenario scene is loaded.
	/// OnAppearWindow consumes it once and sets it back to null.
	/// </summary>
	static SelectQuestCache? parentCache = null;
	#endregion

	#region extra

	/// <summary>
	/// Background cross-fade tween. It is completed early on a page change and killed when the
	/// window disappears.
	/// </summary>
	Tweener transitAnimation;
	[SerializeField]
	Button episodeFlickLeftButton;
	[SerializeField]
	Button episodeFlickRightButton;
	[SerializeField]
	Image background;
	[SerializeField]
	Image backgroundNext;
	[SerializeField]
	Text episodeTitle;
	[SerializeField]
	ImageSwapper enemyElement;
	[SerializeField]
	Image enemyElementBackground;
	[SerializeField]
	Image enemyElementSlot;
	[SerializeField]
	Text enemyElementText;
	[SerializeField]
	NavigatorBehaiviour naviChara;
	[SerializeField]
	Button openSubScenarioButton;
	[SerializeField]
	Button eventDetailButton;
	[SerializeField]
	Text pointText;
	[SerializeField]
	GameObject pointBase;
	[SerializeField]
	GameObject difficultyBase;
	[SerializeField]
	Button staminaDisplayButton;
	[SerializeField]
	SpecialStaminaBar staminaBar;


	#endregion

	int currentPage = 0;
	long charaPos = 0;
	ChapterNode currentChapter;

	#region Difficulty

	[SerializeField]
	Button[] difficultyButton;
	[SerializeField]
	Text starCount;
	/// <summary>
	/// Index into difficultyButton for the difficulty whose stages are currently built.
	/// </summary>
	int difficulty = 0;
    Sequence anime;
	Button lastButton = null;
	/// <summary>
	/// Wires the buttons and scroll observers. doneLoading stays false until one frame after
	/// LoadQuests finishes, which keeps the locked-episode alert off during setup.
	/// </summary>
	public void Awake()
	{
		doneLoading = false;
		openStrategyButton.button.OnClickAsObservable().Subscribe(_ =>
		{
			SceneTransfer.LoadSceneAdditive("App/Scenes/BraveSystem/BraveSystemScene", null, null, false, true, true);
		});
		ResetPageAndPos();
		characterObject.gameObject.SetActive(false);
		lineRenderer.gameObject.SetActive(false);
		// Every page change reported by the scroller refreshes the title, star count, difficulty
		// buttons, background and navigator.
		pageScroll.CurrentPage.Subscribe(UpdateViewOnPageChange);
		// On a scroll attempt, at most once per frame and only while no alert is showing and
		// loading is done, this looks up the episode after the current one. If that episode's
		// release requires finishing another episode, an alert naming that episode's chapter and
		// title fades in. Each early return covers a missing link in the master data or a client
		// event episode.
		pageScroll.TryToScrollAsObservable().ThrottleFrame(1).Where(_ => clearAlert.gameObject.activeSelf == false && doneLoading).Subscribe(obj =>
		{
			if(episodeList == null || episodeList.Count <= 0 || currentPage >= episodeList.Count)
				return;
			var chosenEpisode = episodeList.ElementAt(currentPage).Value;
			if(chosenEpisode.Data.clientEventFlag)
				return;
			var data = chosenEpisode.Data.MasterData();
			// check if there are any chapters that needs to be unlock
			var nextEpisode = MasterDataStore.GetNextEpisode(data.chapter_id.Value, data.number);
			if(nextEpisode == null)
				return;
			var conditions = MasterDataStore.GetEpisodeReleaseCondition(nextEpisode.id);
			if(conditions == null)
				return;
			Debug.Log(ConvertUtil.DumpObject(conditions));
			if(conditions.finish_episode_id == null || conditions.finish_episode_id == null)
				return;
			var release = MasterDataStore.GetEpisodeData(conditions.finish_episode_id.Value);
			if(release.chapter_id == null || release.chapter_id == null)
				return;
			var chap = MasterDataStore.GetChapterData(release.chapter_id.Value);
			if(chap == null)
				return;
			clearAlert.gameObject.SetActiveExt(true);
			clearAlert.alpha = 0;
			clearAlertText.text = chap.name + " " + release.name + "\nクリアで解放";
			// Fades in to 1 over 0.3s, then yoyos toward 0.7 for three 1s loops (1, 0.7, 1, 0.7),
			// then fades to 0 over 0.3s and hides. Because the alert stays active for about 3.6s,
			// the Where filter blocks new alerts until it is hidden.
			DOTween.To(() => clearAlert.alpha, pNewValue => clearAlert.alpha = pNewValue, 1, 0.3f).OnComplete(() =>
			DOTween.To(() => clearAlert.alpha, pNewValue => clearAlert.alpha = pNewValue, 0.7f, 1).SetLoops(3, LoopType.Yoyo).OnComplete(() =>
			DOTween.To(() => clearAlert.alpha, pNewValue => clearAlert.alpha = pNewValue, 0, 0.3f).OnComplete(() =>
			{
				clearAlert.gameObject.SetActiveExt(false);
			})));
		});
		openSubScenarioButton.OnClickAsObservable().Subscribe(_ =>
		{
			SceneTransfer.LoadSceneSingle("App/Scenes/StoryAlbum/StoryAlbumScene", null, 1, true, false);
			Conductor.PlaySE(SEList.system_se_common_button);
		});
		// Forced so button 0 is highlighted without a rebuild, since no episodes are loaded yet.
		SetDifficulty(0, true);
		for(int i = 0; i < difficultyButton.Length; i++)
		{
			var btn = difficultyButton[i];
			// Copies the loop index so each click closure captures its own difficulty.
			var diff = i;
            btn.OnClickAsObservable().Subscribe(_ =>
            {
				SetDifficulty(diff);
				Conductor.PlaySE(SEList.system_se_common_button);
			});
        }
    }

	/// <summary>
	/// diff must be a valid button index. A real change (not forced) rebuilds every page for the
	/// new difficulty and keeps the viewed page through difficultyChangePageOverride. The highlight
	/// always moves: index 1 for the chosen button, 0 for the others.
	/// </summary>
	void SetDifficulty(int diff, bool force = false)
	{
		var btn = difficultyButton[diff];
		if(difficulty != diff || force)
		{
			difficulty = diff;
			if(!force)
			{
				// The rebuild's deferred step would otherwise jump to the newest-progress page.
				// This keeps the user on the page they were viewing.
				difficultyChangePageOverride = currentPage;
				ChangeStory();
				UpdateViewOnPageChange(currentPage);
			}
		}
		foreach(var button in difficultyButton)
		{
			button.GetComponent<ImageSwapper>().SetIndex(button == btn ? 1 : 0);
		}
	}





	#endregion

	/// <summary>
	/// Gate for the locked-episode alert. The initializer is overwritten to false in Awake and set
	/// true one frame after LoadQuests restores the page.
	/// </summary>
	bool doneLoading = true;
    public static void ClearParentCache()
    {
		parentCache = null;
    }
	/// <summary>
	/// Page to keep after a difficulty switch, or -1 for none. It is consumed and reset by
	/// ChangeStory's deferred callback.
	/// </summary>
	int difficultyChangePageOverride = -1;
	/// <summary>
	/// Follows one of three paths. With a pending transaction id it shows loading, calls
	/// DailyEndQuest and returns at once. With a stored parentCache and a battle result it restores
	/// the cache and runs CheckResult. Otherwise it checks for day rollover and loads the chapter,
	/// with LoadQuests as the completion callback.
	/// </summary>
	public void OnAppearWindow(object data)
	{
		StorySceneController.AttackingFlag = false;
		if(TutorialRootController.Tutee)
		{
			StorySceneController.UpdateStateStage(SceneTransfer.GetSceneRootController(gameObject.scene).gameObject);
		}
		pointText.SetText(string.Empty);
		episodeTitle.SetText(string.Empty);
		FooterManager.Instance.DoAnimation(false);
		characterObject.transform.localPosition = Vector3.zero;
		characterObject.gameObject.SetActive(false);
		lineRenderer.gameObject.SetActive(false);
		backgroundNext.SetActiveExt(false);
		background.SetActiveExt(false);
		if(StorySceneController.transactionId > 0)
		{
			loadingItem.SetLoading(true);
            StorySceneController.DailyEndQuest();
			StorySceneController.transactionId = 0;
			return;
		}
		bool update = false;
		// A stored parentCache means the user is returning from a stage started here. It is moved
		// into loadedCache and cleared so it is applied only once.
		if(parentCache != null)
		{
			loadedCache = parentCache;
			overrideCharPos = loadedCache.Value.charaLocQuestId;
			parentCache = null;
			// A return without a result still restores the cached page state but takes the normal
			// loading path.
			update = DataStore.StoryResultData != null;
			if(update)
            {
				StorySceneController.OnReturnFromBattle();
            }
		}
		long questId = StorySceneController.SelectedStageId;
		loadingItem.SetLoading(true);
		if(update)
		{
			Debug.Log(DataStore.StoryResultData);
			// After a battle, the chapter is found through the result's chapter id instead of
			// SelectedStageId.
			currentChapter = DataStore.StoryData.Chapters[DataStore.StoryResultData.chapter.master_id];
			CheckResult();
		}
		else
		{
			currentChapter = DataStore.StoryData.Chapters[questId];
			// When the cached story data belongs to an earlier day, the page shows a notice and
			// goes back instead of building from stale data. CheckResult and LoadQuests repeat the
			// same check.
			if(DataStore.StoryData.CheckIfNextDay())
			{
				ModalObject.Popup(
					"Layouts/Prefabs/Modal/GenericMsgBoxOk",
					"告知",
					"データが古いのため、再ロードします",
					"Ok",
					null, null, null,
					true);

				SceneTransfer.Back();
				return;
			}
			StorySceneController.LoadChapters(LoadQuests, currentChapter.Data.master_id);
		}
		// These panels start hidden. SetupPanels shows the ones the chapter type needs once
		// loading completes. The transaction path above returns before reaching this.
		difficultyBase.SetActive(false);
		pointBase.SetActive(false);
		eventDetailButton.gameObject.SetActive(false);
		staminaDisplayButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// For event chapters, it hides the sub-scenario button and shows panels by event type.
	/// DailyDungeon shows the stamina bar, Drop shows the detail button, Raid shows detail and
	/// hides difficulty, and Collect shows detail and points; other event types change nothing
	/// more. For normal chapters, the detail button appears only when the current episode has a
	/// detail_url, which needs a valid currentPage.
	/// </summary>
	private void SetupPanels()
	{
		var data = currentChapter.Data;
		if(data.MasterData().is_event)
		{
			openSubScenarioButton.gameObject.SetActive(false);
			eventDetailButton.GetComponentInChildren<Text>(true).text = "イベント詳細";
			switch((StoryEventType)data.MasterData().event_type)
			{
				case StoryEventType.DailyDungeon:
					openSubScenarioButton.gameObject.SetActive(false);
					staminaDisplayButton.gameObject.SetActive(true);
					staminaBar.Setup(data);
					difficultyBase.SetActive(false);
					break;
				case StoryEventType.DropEvent:
					eventDetailButton.gameObject.SetActive(true);
					break;
				case StoryEventType.RaidEvent:
					difficultyBase.SetActive(false);
					eventDetailButton.gameObject.SetActive(true);
					break;
				case StoryEventType.CollectEvent:
					eventDetailButton.gameObject.SetActive(true);
					pointBase.SetActive(true);
					break;
			}
		}
		else
		{
			var episodeNode = episodeList.ElementAt(currentPage).Value;
			if(string.IsNullOrEmpty(episodeNode.Data.detail_url))
				eventDetailButton.gameObject.SetActive(false);
			else
			{
				eventDetailButton.gameObject.SetActive(true);
				eventDetailButton.GetComponentInChildren<Text>().text = "ひなたの神託";
			}
			openSubScenarioButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Merges the battle result into the cached chapter, episode and stage nodes and chooses which
	/// dialogs to show. It then refreshes through RefreshStagesAndChapters, passing lastChapter and
	/// showClear and calling LoadQuests afterwards. lastQuest is a clone of the stage as it was
	/// before the battle, so comparing finish and StarCount detects what changed.
	/// </summary>
	private void CheckResult()
	{
		long? lastChapter = null;
		bool showClear = false;
		if(DataStore.StoryResultData != null)
		{
			// The character moves to the played stage unless a restored cache already chose its
			// position.
			if(overrideCharPos < 0)
				overrideCharPos = DataStore.StoryResultData.stage.master_id;
			var lastQuest = DataStore.TheBattleData.quest.Clone();
			var quest = DataStore.StoryResultData.stage;
			var oldEvent = lastQuest.clientEventFlag;
			currentChapter.Data = DataStore.StoryResultData.chapter;
			var episode = currentChapter.Episodes[DataStore.StoryResultData.episode.master_id];
			episode.Data = DataStore.StoryResultData.episode;
			episode.Stages[DataStore.StoryResultData.stage.master_id].Data = quest;
			// Each result object gets id set to its master_id, matching the master-id keys used
			// for the lookups above.
			currentChapter.Data.id = currentChapter.Data.master_id;
			episode.Data.id = episode.Data.master_id;
			quest.id = quest.master_id;
			// Runs only on the first clear. When a successor exists in the same episode and
			// difficulty, nothing is shown here. Otherwise the clear dialog appears, an unlock
			// dialog follows for any successor at difficulty 0, and, for difficulty-0 episodes,
			// chapter and episode release conditions met by this episode are checked.
			if(quest.finish && !lastQuest.finish)
			{
				var next = FindNextQuestInLinkFirstOrDefault(lastQuest.MasterData(), lastQuest.MasterData().episode_id, lastQuest.MasterData().difficulty);
				if(next == null)
				{
					if(lastQuest.MasterData().QuestType == StoryConstants.StoryType.Scene)
					{
						// For a trailing scene, walk back to the last non-scene stage so the clear
						// dialog shows a battle's data. If no such stage exists, the played stage
						// itself is shown.
						var prev = lastQuest.MasterData().PrevQuest();
						while(prev != null)
						{
							if(prev.QuestType == StoryConstants.StoryType.Scene)
							{
								prev = prev.PrevQuest();
							}
							else
							{
								break;
							}
						}
						ShowClearDialog(prev != null ? DataStore.StoryData.FindStage(prev.id).Data : quest,
							StageClearDialog.ClearType.StageClear);
					}
					else
					{
						ShowClearDialog(quest);
					}
					// No episode filter, so this finds a link into another episode at difficulty
					// 0.
					next = FindNextQuestInLinkFirstOrDefault(quest.MasterData(), null, 0);
					if(next != null)
					{
						ShowStageDialog(quest.MasterData(), next, StageClearDialog.ClearType.StageClear, oldEvent);
						lastChapter = DataStore.StoryResultData.chapter.master_id;
					}

					long epid = lastQuest.MasterData().episode_id;
					if(epid > 0 && lastQuest.MasterData().difficulty == 0)
					{
						var chapters = MasterDataStore.GetAllChapterReleaseCondition(oldEvent);
						// For the first chapter release condition satisfied by this episode, this
						// shows the unlock of that chapter's first episode header stage. A header
						// equal to the successor already announced is skipped with continue, so
						// later conditions are still checked.
						foreach(var c in chapters)
						{
							if(c.finish_episode_id != null && c.finish_episode_id == epid)
							{
								var chapter = MasterDataStore.GetChapterData(c.chapter_id.Value, oldEvent);
								if(chapter == null)
									break;
								var nextEpisode = MasterDataStore.GetEpisodeDataByChapter(chapter.id, oldEvent);
								if(nextEpisode == null)
									break;
								var header = nextEpisode.Header;
								if(header == null)
									break;
								if(next != null && next.id == header.id)
									continue;
								if(header.chapter_id == quest.MasterData().chapter_id)
									lastChapter = DataStore.StoryResultData.chapter.master_id;
								Debug.Log("show");
								ShowStageDialog(quest.MasterData(), header, StageClearDialog.ClearType.StageClear, oldEvent);
								showClear = true;
								break;
							}
						}
						// Same lookup for episode release conditions. The first matching condition
						// that names a different stage shows its unlock dialog and stops the loop.
						var releases = MasterDataStore.GetAllEpisodeReleaseCondition(oldEvent);
						foreach(var c in releases)
						{
							if(c.finish_episode_id != null && c.finish_episode_id == epid)
							{
								var nextEpisode = MasterDataStore.GetEpisodeData(c.episode_id.Value, oldEvent);
								if(nextEpisode == null)
									break;
								var chapter = MasterDataStore.GetChapterData(nextEpisode.chapter_id.Value, oldEvent);
								if(chapter == null)
									break;
								var header = nextEpisode.Header;
								if(header == null)
									break;
								if(next != null && next.id == header.id)
									continue;
								Debug.Log("show");
								if(header.chapter_id == quest.MasterData().chapter_id)
									lastChapter = DataStore.StoryResultData.chapter.master_id;
								ShowStageDialog(quest.MasterData(), header, StageClearDialog.ClearType.StageClear, oldEvent);
								showClear = true;
								break;
							}
						}
					}
				}
			}
			// Max-star check, run when a scene stage is first finished or the star count changed.
			// It walks the episode's chain at the played difficulty, summing earned stars and the
			// possible maximum, and cleared stays true only while every visited stage is finished.
			if(((lastQuest.MasterData().QuestType == StoryConstants.StoryType.Scene && quest.finish && !lastQuest.finish) ||
				lastQuest.StarCount() != quest.StarCount()))
			{
				StageNode dataStage = null;
				int maxVal = 0;
				int totalCurrentStar = 0;
				int loop = 0;

				bool cleared = true;
				var firstQuest = DataStore.StoryResultData.episode.MasterData().Header;
				int difficulty = quest.MasterData().difficulty;
				long epid = DataStore.StoryResultData.episode.master_id;
                if(firstQuest.difficulty != difficulty)
                {
					// When the episode header is at another difficulty, crawling the links finds
					// the first stage of the played difficulty.
					firstQuest = FindNextQuestInLinkFirstOrDefault(firstQuest, epid, difficulty, null, true);
                }
				// The counter allows at most 99 iterations, which ends the walk if the links form
				// a cycle.
				while(firstQuest != null && ++loop < 100)
				{
					// Without crawling, the walk stops at the first link that leaves this episode
					// or difficulty.
					var lastNode = FindNextQuestInLinkFirstOrDefault(firstQuest, epid, difficulty, null, false);
					if(firstQuest.difficulty != difficulty)
					{
						firstQuest = lastNode;
						if(firstQuest == null)
							continue;
					}
					dataStage = null;
					// Stages missing from this episode's node map are skipped, but the walk still
					// advances past them.
					if(!episode.Stages.TryGetValue(firstQuest.id, out dataStage))
					{
						firstQuest = lastNode;
						continue;
					}
					totalCurrentStar += dataStage.Data.StarCount();

					// Only battle-like types add 3 possible stars. The range test depends on the
					// enum order from SupportEventQuestEasy to ArenaLeagueBattle001. Example: two
					// battles and one scene give maxVal 6; earning 3 and 3 with every stage
					// finished meets the condition below.
					if(firstQuest.QuestType == StoryConstants.StoryType.Boss ||
					   firstQuest.QuestType == StoryConstants.StoryType.Battle ||
					   (firstQuest.QuestType >= StoryConstants.StoryType.SupportEventQuestEasy &&
						firstQuest.QuestType <= StoryConstants.StoryType.ArenaLeagueBattle001))
					{
						maxVal += 3;
					}
					if(!dataStage.Data.finish)
						cleared = false;

					firstQuest = lastNode;
				}
				if(totalCurrentStar >= maxVal)
				{
					if(cleared)
					{
						ShowClearDialog(quest, StageClearDialog.ClearType.MaxStarClear);
						// Looks for the linked stage one difficulty higher in the same episode.
						// When found, it is unlocked locally and announced with the max-star
						// unlock dialog.
						var next = FindNextQuestInLinkFirstOrDefault(quest.MasterData(), epid, difficulty + 1, null, true);
						if(next != null)
						{
							StageNode stageNode;
							if(episode.Stages.TryGetValue(next.id, out stageNode))
							{
								stageNode.Data.locked = false;
							}
							ShowStageDialog(quest.MasterData(), next, StageClearDialog.ClearType.MaxStarClear, oldEvent);
							// After the assignments above this equals the chapter's master_id,
							// because currentChapter.Data is this result chapter object.
							lastChapter = DataStore.StoryResultData.chapter.id;
						}
					}
				}
			}
			// The result is consumed so a later appearance does not process it again.
			DataStore.StoryResultData = null;
		}
		if(DataStore.StoryData.CheckIfNextDay())
		{
			ModalObject.Popup(
				"Layouts/Prefabs/Modal/GenericMsgBoxOk",
				"告知",
				"データが古いのため、再ロードします",
				"Ok",
				null, null, null,
				true);

			SceneTransfer.Back();
			return;
		}
		StorySceneController.RefreshStagesAndChapters(lastChapter, showClear, LoadQuests);
	}

	/// <summary>
	/// Plain stage clears of listed episodes also queue the rating popup for the next frame. The
	/// clear dialog's SetupData returns (id, category) entries. BraveSystem entries put a badge on
	/// the strategy button, and adventure-book entries each open a popup with the entry's name.
	/// </summary>
	void ShowClearDialog(StageData d, StageClearDialog.ClearType type = StageClearDialog.ClearType.StageClear)
	{
		if(type == StageClearDialog.ClearType.StageClear && episodeIdToOpen.Contains(d.MasterData().episode_id))
			Observable.NextFrame().Subscribe(_ =>
			{
				ModalObject rating = new ModalObject(ratingDialog);
				rating.OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn)
					.OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut)
					.OnSuccess(component =>
				{
					Debug.Log("open");
					var appId = Y3.Config.AppConfig.androidAppId;
					// On confirm, opens the store page for the configured Android app id.
					Application.OpenURL("market://details?id=" + appId);
				}).ShowPopup();
			});
		var dialog = new ModalObject(stageClearDialog);
		dialog.OnInit((component, OnSuccess, OnFailure) =>
		{
			var obj = component["base"].FetchComponent<StageClearDialog>();
			var list = obj.SetupData(d, type);
			if(list != null)
			{
				foreach(var l in list)
                {
					if(l.Item2 == ItemCategory.BraveSystem)
					{
						openStrategyButton.ShowBadge();
                    }
					else
					{
						if(l.Item2 == ItemCategory.BundleAdventureBook)
						{
							var id = l.Item1;
							var m = MasterDataStore.GetBundleAdventureData(id);
							ModalObject newMemoryPopup = new ModalObject(storyAlbumDialog);
							newMemoryPopup.OnInit((c, s, f) =>
							{
								var cast = c["base"].FetchComponent<NewMemoryDialog>();
								cast.SetName(m.name);
							}).OnSuccess((c) =>
							{
								SceneTransfer.LoadSceneSingle("App/Scenes/StoryAlbum/StoryAlbumScene", null, null, false, false);
							}).OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn).OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut).ShowPopup();
						}
						else if(l.Item2 == ItemCategory.AdventureBook)
                        {
							var id = l.Item1;
							var m = MasterDataStore.GetAdventureData(id);
							ModalObject newMemoryPopup2 = new ModalObject(storyAlbumDialog);
							newMemoryPopup2.OnInit((c, s, f) =>
							{
								var cast = c["base"].FetchComponent<NewMemoryDialog>();
								cast.SetName(m.name);
							}).OnSuccess((c) =>
							{
								// Confirming opens the scenario viewer only when the entry has a
								// non-blank file_id. The viewer returns to the sub story scene.
								if(m != null)
								{
									string scenarioId = m.file_id;
									if(!ConvertUtil.IsNullEmptyOrWhiteSpace(scenarioId))
									{
										DownloadSetting setting = new DownloadSetting();
										setting.ScenarioID = scenarioId;
										setting.PrevScene = "App/Scenes/Story/StoryScene_Sub";
										setting.NextScene = "App/Scenes/Story/StoryScene_Sub";
										SceneTransfer.LoadSceneSingle("App/Scenes/Scenario/ScenarioViewScene", null, setting, false, false);
									}
								}
							}).OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn).OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut).ShowPopup();
						}
                    }
                }
			}
		}).OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn)
			.OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut)
			.ShowPopup();
	}

	/// <summary>
	/// The previous stage passed to ShowStageDialog. A second unlock dialog for the same previous
	/// stage is suppressed unless it is a max-star dialog; the field keeps its value for the
	/// component's lifetime.
	/// </summary>
	AbstractMasterStageData last = null;
	void ShowStageDialog(AbstractMasterStageData prev, AbstractMasterStageData d, StageClearDialog.ClearType type = StageClearDialog.ClearType.StageClear, bool isEvent = false)
	{
		if(last == prev && type != StageClearDialog.ClearType.MaxStarClear)
			return;
		last = prev;
		Debug.Log("clear");
		var dialog = new ModalObject(stageClearDialog);
		dialog.OnInit((component, OnSuccess, OnFailure) =>
		{
			var obj = component["base"].FetchComponent<StageClearDialog>();
			obj.SetupDataStage(prev, d, type, isEvent);
		}).OnModalAppear(ModalControllerAnimation.ModalAnimFadeInUnlock)
			.OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut)
			.ShowPopup();
	}

	/// <summary>
	/// Confirm is disabled when the billing points minus the recovery cost go below zero (for
	/// example 50 - 100 = -50) or when stamina is already at max. On confirm, a create transaction
	/// is POSTed, then updated by PUT with the returned id. On success the stamina values are
	/// copied, the cost is deducted locally and the panels are refreshed.
	/// </summary>
	public void ShowRefillStaminaDialog()
	{
		var stage = currentChapter.Data;
		ModalObject dialog = new ModalObject(staminaRecoverDialog);
		dialog.OnInit((component,OnSuccess,OnFailure) =>
		{
			var obj = component["base"].FetchComponent<StaminaRecoveryDialog>();
			obj.Setup(stage);
			if(UserManager.IData.BillingPoint.Value-DataStore.WeekdayStaminaRecoveryPoint < 0)
			{
				component["ok"].FetchComponent<Button>().interactable = false;
			}
			if(UserManager.IData.WeekdayStamina.CurrentWeekdayStamina.Value>=UserManager.IData.WeekdayStamina.MaxWeekdayStamina.Value)
			{
				component["ok"].FetchComponent<Button>().interactable = false;
			}
		}).OnSuccess((component) =>
		{
			loadingItem.SetLoading(true);
			BaseEntity<WeekdayStaminaRecoveryTransactionCreate>.ProcessAPIRx(new EntityRequest(), APIType.POST).Subscribe(res =>
			{
				if(!res.hasError && res.result != null)
				{
					long id = res.result.transaction.id;
					BaseEntity<WeekdayStaminaRecoveryTransactionUpdate>.ProcessAPIRx(new WeekdayStaminaRecoveryTransactionUpdate.Request() { id = id }, APIType.PUT).Subscribe(res2 =>
					{
						if(!res2.hasError && res2.result != null)
						{
							var data = res2.result.weekday_stamina;
							UserManager.IData.WeekdayStamina.CurrentWeekdayStamina.Value=data.current;
							UserManager.IData.WeekdayStamina.MaxWeekdayStamina.Value=data.max;
							UserManager.IData.WeekdayStamina.UpdateRecoveryTime(data.full_recover_at);
							UserManager.IData.BillingPoint.Value -= DataStore.WeekdayStaminaRecoveryPoint;
							loadingItem.SetLoading(false);
							SetupPanels();
						}
					});
				}
			});
		}).OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn).OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut).ShowPopup();
	}

	/// <summary>
	/// Rebuilds the episode list, then waits for RefreshStage before restoring state and building
	/// the pages. The point text and stamina bar are updated at once, without waiting.
	/// </summary>
	public void LoadQuests()
	{
		if(DataStore.StoryData.CheckIfNextDay())
		{
			ModalObject.Popup(
				"Layouts/Prefabs/Modal/GenericMsgBoxOk",
				"告知",
				"データが古いのため、再ロードします",
				"Ok",
				null, null, null,
				true);

			SceneTransfer.Back();
			return;
		}
		episodeList.Clear();
		foreach(var episode in currentChapter.Episodes.Values)
		{
			// Keyed by episode number, so the page order follows the master numbering. A duplicate
			// number would make Add throw.
			episodeList.Add(episode.Data.MasterData().number, episode);
		}
		DataStore.StoryData.RefreshStage(() =>
		{
			difficulty = loadedCache == null ? cache.difficulty : loadedCache.Value.difficulty;
			currentPage = loadedCache == null ? cache.page : loadedCache.Value.page;

			loadingItem.SetLoading(false);
			SetupPanels();

			// Without a restored cache, the user's saved last position for this chapter overrides
			// the page, difficulty and character stage. Its chapterId field is used as the episode
			// key. A failed lookup throws, is logged, and happens before any assignment, so the
			// earlier values remain.
			if(loadedCache == null)
			{
				var result = SingletonMonoBehaviour<UserManager>.Instance.Cache.GetLastPosition(currentChapter.Data.master_id);
				if(result != null)
				{
					if(result.HasValue)
					{
						try
						{
							var episode = currentChapter.Episodes[result.Value.chapterId];
							var quest = episode.Stages[result.Value.questId];
							currentPage = episodeList.IndexOfKey(episode.Data.MasterData().number);
							difficulty = result.Value.difficulty;
							overrideCharPos = result.Value.questId;
						}
						catch(Exception e)
						{
							Debug.Log("pref error " + e);
						}
					}
				}
			}
			// difficulty was just assigned, so this only moves the button highlight. The rebuild
			// itself is the ChangeStory call below.
			SetDifficulty(difficulty);
			ChangeStory();

			// This page is applied immediately. ChangeStory's deferred step sets it again from
			// newestPage.
			pageScroll.SetPage(currentPage, true);
			// Waiting one frame keeps scroll attempts caused by this setup from raising the
			// locked-episode alert.
			Observable.NextFrame().Subscribe(_ =>
			{
				doneLoading = true;
			});
		}, currentChapter);
		// N0 formats with group separators and no decimals, for example 12345 becomes "12,345"
		// under a comma-grouping culture.
		pointText.SetText(currentChapter.Data.stack_point.ToString("N0"));
		if(staminaDisplayButton.gameObject.activeSelf)
		{
			staminaBar.Setup(currentChapter.Data);
		}
		BaseEntity<EnhancementItemsEntity>.Get(DataStore.UpdateEnhancementItems, APICallBack.Error, APICallBack.Timeout);
	}
    /// <summary>
    /// Restores the footer, destroys the map pages and stops the fade. Here the background sprite
    /// reference is only cleared, while OnDestroy also unloads it.
    /// </summary>
    public void OnDissapearWindow()
	{
		FooterManager.Instance.DoAnimation(true);
		foreach(var stage in stagePage)
		{
			Destroy(stage.Value.gameObject);
		}
		stagePage.Clear();
		background.sprite = null;
		if(transitAnimation != null)
		{
			transitAnimation.Kill();
			transitAnimation = null;
		}
    }

	#region LineDrawing

	/// <summary>
	/// For each link from item to a stage on the map, appends a start and end point, then recurses
	/// into that stage. Example: A linked to B and B linked to C gives [A, B, B, C]. Stages
	/// reachable from several starts are appended once per path.
	/// </summary>
	private void DrawQuestLine(ref List<Vector2> line, QuestComponent item)
	{
		if(item.NextId == null || line == null)
			return;
		var start = item.Position(true);
		foreach(var _nextQuestId in item.NextId)
		{
			int nextQuestId = (int)_nextQuestId;
			if(!stageComponentDic.ContainsKey(nextQuestId))
			{
				continue;
			}
			var end = stageComponentDic[nextQuestId].Position(true);

			line.Add(start);
			line.Add(end);
			if(stageComponentDic.ContainsKey(nextQuestId))
				DrawQuestLine(ref line, stageComponentDic[nextQuestId]);
		}
	}

	/// <summary>
	/// Value-type snapshot of page, character stage and difficulty. Copy returns this by value,
	/// giving an independent copy.
	/// </summary>
	public struct SelectQuestCache
	{
		public int page;
		public long charaLocQuestId;
		public int difficulty;
		public SelectQuestCache Copy() { return this; }
	}
	#endregion
	#region MoveChara

	/// <summary>
	/// Depth-first search from node to target that pushes positions while unwinding, so the stack
	/// top is node's position and the bottom is target's. When target is unreachable it returns
	/// false and pushes nothing.
	/// </summary>
	private bool PositionCrawler(ref Stack<Vector2> line, MapNode node, long target, long from)
	{
		if(node.item.Id == target)
		{
			line.Push(node.item.Position(false));
			return true;
		}
		foreach(var next in node.nextNode)
		{
			if(next.item.Id == from)
				continue;

			if(PositionCrawler(ref line, next, target, node.item.Id))
			{
				line.Push(node.item.Position(false));
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Snaps the character to the target stage's position without animation and records target in
	/// cache. If no component has that id, the character stays where it is, but charaPos still
	/// changes.
	/// </summary>
	private Sequence MoveChara(long target, bool forced = false)
	{
		foreach(var item in stageComponentDic.Values)
		{
			if(item.Id == target)
			{
				characterObject.anchoredPosition = item.Position(false);
				break;
			}
		}
		charaPos = target;
		cache.charaLocQuestId = charaPos;
		return null;
	}
	#endregion
	#region LoadStage

	/// <summary>
	/// Builds a MapNode tree from item along its NextId links, using only stages present on the
	/// map. Each child also gets its parent as its first neighbour. A stage reached by two paths
	/// gets a separate node for each path.
	/// </summary>
	private MapNode ConstructNode(QuestComponent item, MapNode parents)
	{
		var result = new MapNode();
		result.item = item;
		if(parents != null)
		{
			result.nextNode.Add(parents);
		}
		if(item.NextId == null)
			return result;
		foreach(long _nextId in item.NextId)
		{
			int nextQuestId = (int)_nextId;
			if(!stageComponentDic.ContainsKey(nextQuestId))
				continue;
			result.nextNode.Add(ConstructNode(stageComponentDic[nextQuestId], result));
		}
		return result;
	}

	/// <summary>
	/// Rebuilds the map pages of every episode for the current difficulty
	/// </summary>
	private void ChangeStory()
	{
		// These are reset so ChangeStory(int) can record which page last advanced lastPoint.
		// MinValue marks that no stage has set startPoint or lastPoint yet.
		newestPage = 0;
		stageComponentDic.Clear();
		foreach(var stage in stagePage)
		{
			Destroy(stage.Value.gameObject);
		}
		stagePage.Clear();
		startPoint = long.MinValue;
		lastPoint = long.MinValue;
		// One page per episode in episode-number order. Each call adds that page's stages to
		// stageComponentDic and may advance startPoint and lastPoint.
		for(int i = 0; i < episodeList.Count; i++)
		{
			ChangeStory(i);
		}
		bool hasStages = stageComponentDic.Count > 0;
		characterObject.gameObject.SetActive(hasStages);
		lineRenderer.gameObject.SetActive(hasStages);
		// The graph, lines and character placement wait one frame, so stage Position values are
		// read after the new pages have been through a frame.
		Observable.NextFrame().Subscribe(_ =>
		{
			if(stageComponentDic.Count > 0)
			{
				var line = new List<Vector2>();
				nodeHead.Clear();
				foreach(var pair in stageComponentDic)
				{
					if(pair.Value.IsStartingPoint)
					{
						nodeHead.Add(ConstructNode(pair.Value, null));
						DrawQuestLine(ref line, pair.Value);
					}
				}
				lineRenderer.gameObject.SetActive(true);
				lineRenderer.Points = line.ToArray();
				lineRenderer.SetAllDirty();
				// Page choice in order of priority: a difficulty-switch override wins. Otherwise a
				// saved character stage at this difficulty picks overridePage. Otherwise the
				// newest-progress page from ChangeStory(int) is used. The character goes to the
				// saved stage if valid, else to lastPoint.
				if(overrideCharPos > 0)
				{
					var target = DataStore.StoryData.FindStage(overrideCharPos);
					if(target != null && target.Data.MasterData().difficulty == difficulty)
					{
						lastPoint = overrideCharPos;
						newestPage = overridePage;
					}
				}
				if(difficultyChangePageOverride >= 0)
				{
					newestPage = difficultyChangePageOverride;
					difficultyChangePageOverride = -1;
				}
				MoveChara(lastPoint);
				DataStore.TheBattleData.quest = null;
				currentPage = newestPage;
				pageScroll.SetPage(currentPage, true);
			}
		});
		characterObject.SetAsLastSibling();
		// The restored cache applies to one rebuild only. Later rebuilds use the live cache.
		loadedCache = null;
	}

	/// <summary>
	/// This loads the quest and instantiates the stage components
	/// </summary>
	/// <param name="page">Index of the episode in the episode list</param>
	private void ChangeStory(int page)
	{
		var chapter = episodeList.ElementAt(page).Value;
		var select = GameObject.Instantiate(mapContentPrefab, Vector3.zero, Quaternion.identity, scrollableContent) as MapContentItem;
		var localPos = select.transform.localPosition;
		localPos.z = 0;
		select.transform.localPosition = localPos;
		select.gameObject.SetActive(true);

		// When Setup changes lastPoint, this page becomes newestPage. Later episodes overwrite
		// earlier ones, so the last episode that advanced lastPoint wins.
		long last = lastPoint;

		// Stage tap handler. A scene stage saves the cache and starts directly. Any other stage
		// opens the detail board, whose confirm leads to BattleConfirmation.
		select.Setup(chapter, difficulty, ref stageComponentDic, ref startPoint, ref lastPoint, (obj) =>
		{
			var data = obj.MasterData();
			if(data.QuestType == StoryConstants.StoryType.Scene)
			{
				cache.charaLocQuestId = obj.master_id;
				parentCache = cache.Copy();
				StorySceneController.BattleData = new object[] { obj, chapter.Data, currentChapter.Data, cache.Copy() };
				loadingItem.SetLoading(true);
                StorySceneController.DailyQuestStart();
			}
			else
			{
				new ModalObject("Layouts/Prefabs/Modal/StageDetailBoard").OnInit((component,OnSuccess, OnFailure) =>
					{
						// When enhancement items are full, a warning is pushed over the detail
						// board. Choice 0 closes the board and opens card enhancement. Choice 1
						// closes it and opens the capacity purchase in the shop.
						if(DataStore.IsFullEnhancementItem)
						{
							ModalObject.PopupExtra(
							"Layouts/Prefabs/Modal/GenericMsgBoxCancel",
							ConvertUtil.ConvertToString(TextData.IDs.Stage_Alert_FullUdonTitle),
							ConvertUtil.ConvertToString(TextData.IDs.Stage_Alert_FullUdonMessage),
							ConvertUtil.ConvertToString(TextData.IDs.Stage_Alert_FullUdonGo),
							(num) =>
							{
								if(num == 0)
								{
									OnFailure.Invoke();
									SceneTransfer.LoadSceneAdditive("App/Scenes/Card/CardEnhancementScene", null, null, true, false, true);
									return;
								}
								if(num == 1)
								{
									OnFailure.Invoke();
									SceneTransfer.LoadSceneAdditive("App/Scenes/Shop/ShopScene", null, "App/Scenes/Shop/ShopAccountingItemScene:BuyBoxCapacity", false, true, true);
								}
							}, null, false, new string[]
							{
								ConvertUtil.ConvertToString(
									TextData.IDs.Stage_Alert_FullUdonEnhance),
								ConvertUtil.ConvertToString(
									TextData.IDs.Stage_Alert_FullUdonExpand),
							}
							).SetPreferedSize(new Vector2(1120, 420))
							.PushPopup();
						}
						var dlg = component["base"].FetchComponent<StageDetailDialog>();
						dlg.SetupDialog(obj, chapter.Data.MasterData().number, currentChapter.Data.MasterData());
					}).OnSuccess((component) =>
					{
						BattleConfirmation(obj, chapter.Data);
					}).OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn)
				.OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut)
				.ShowPopup();
			}
		});
		// Records which page holds the saved character stage at the current difficulty, for
		// ChangeStory's deferred step.
		if(overrideCharPos > 0)
		{
			var target = chapter.Stages.ContainsKey(overrideCharPos) ? chapter.Stages[overrideCharPos] : null;
			if(target != null && target.Data.MasterData().difficulty == this.difficulty)
			{
				overridePage = page;
			}
		}

		if(lastPoint != last)
        {
			newestPage = page;
        }
		stagePage[page] = select;
	}

	/// <summary>
	/// Passed by reference to each MapContentItem.Setup call. The final lastPoint is the default
	/// character position.
	/// </summary>
	long startPoint;
	long lastPoint;
	/// <summary>
	/// Page whose Setup last advanced lastPoint; the deferred step scrolls there by default.
	/// </summary>
	int newestPage = 0;
	/// <summary>
	/// Page holding overrideCharPos at the current difficulty, or -1.
	/// </summary>
	int overridePage = -1;
	#endregion

	#region Data

	/// <summary>
	/// Disaptch the Find Next Quest this is first or default 
	/// </summary>
	/// <param name="questLink">the data that needs to compared</param>
	/// <param name="chapterId">the chapter id filter</param>
	/// <param name="diff">the difficulty filter</param>
	/// <param name="stageId">the stage id filter</param>
	/// <param name="crawl">the flag to turn on deep crawl when no data found in the first line</param>
	/// <returns></returns>
	public static AbstractMasterStageData FindNextQuestInLinkFirstOrDefault(AbstractMasterStageData questLink,
		long? chapterId = null, int? diff = null, long? stageId = null, bool crawl = false)
	{
		// Returns the first match in link order, depth first, or null when nothing matches.
		var temp = FindNextQuestInLink(questLink, chapterId, diff, stageId, crawl);
		return temp?.FirstOrDefault();
	}

	/// <summary>
	/// Find the next quest by linking the quest id in the next_scene_id list
	/// </summary>
	/// <param name="questLink">the data that needs to compared</param>
	/// <param name="chapterId">the chapter id filter</param>
	/// <param name="diff">the difficulty filter</param>
	/// <param name="stageId">the stage id filter</param>
	/// <param name="crawl">the flag to turn on deep crawl when no data found in the first line</param>
	/// <returns></returns>
	public static AbstractMasterStageData[] FindNextQuestInLink(AbstractMasterStageData questLink,
		long? chapterId = null, int? diff = null, long? stageId = null, bool crawl = false)
	{
		//parse a master info to another stage
		List<AbstractMasterStageData> result = new List<AbstractMasterStageData>();

		// Example: A linked to B (difficulty 0), B linked to C (difficulty 1). With diff 1 and
		// crawl, B fails the filter, recursion from B finds C, and the result is [C]. Without
		// crawl the result is null. A matching successor is not searched any further. Filters
		// apply as named: chapterId is compared with episode_id, and stageId with chapter_id.
		var temp = questLink.NextQuest();

		if(temp == null)
		{
			return null;
		}

		foreach(var item in temp)
		{
			if(item != null)
			{
				if((!chapterId.HasValue || (item.episode_id == chapterId.GetValueOrDefault() && chapterId.HasValue)) &&
					(!stageId.HasValue || (item.chapter_id == stageId.GetValueOrDefault() && stageId.HasValue)) &&
					(!diff.HasValue || (item.difficulty == diff.GetValueOrDefault() && diff.HasValue)))
				{
					result.Add(item);
				}
				else
				{
					if(crawl)
					{
						var tempData = FindNextQuestInLink(item, chapterId, diff, stageId, true);
						if(tempData != null)
							result.AddRange(tempData);
					}
				}
			}
		}
		// An empty result comes back as null rather than an empty array, which the caller's ?.
		// relies on.
		return result.Count > 0 ? result.ToArray() : null;
	}
	#endregion

	/// <summary>
	/// Shows the current episode's detail_url in a web view inside the event details modal, sized
	/// 1580 by 600.
	/// </summary>
	public void OpenNews()
	{
		var episode = episodeList.ElementAt(currentPage).Value;
		var url = episode.Data.detail_url;
		Debug.Log(url);
		new ModalObject("Layouts/Prefabs/Modal/Story/EventDetails").OnInit((component, OnSuccess, OnFailure) =>
				{
					EventDetailsDialog dlg = component["base"].FetchComponent<EventDetailsDialog>();
					dlg.SetUpWebview(url,new Rect(0,0,1580,600));
				}).ShowPopup();
	}

	/// <summary>
	/// Without pages, clears the title and hides the navigator. Otherwise it stores page and
	/// difficulty in cache and shows the star count padded to two digits, for example 7 of 24
	/// becomes "07/24". A difficulty button is usable when it is current or the page's flag allows
	/// it, so the flag array needs one entry per button.
	/// </summary>
	private void UpdateViewOnPageChange(int page)
	{
		currentPage = page;
		if(page < 0 || episodeList.Count == 0 || stagePage.Count == 0)
		{
			episodeTitle.text = string.Empty;
			naviChara.SetActive(false);
			return;
        }
		naviChara.SetActive(true);
		var item = episodeList.ElementAt(page).Value;
		var data = item.Data.MasterData();
		cache.page = page;
		cache.difficulty = difficulty;
		episodeTitle.text = string.Format(ConvertUtil.ConvertToString(TextData.IDs.STORY_CHAPTER_FORMAT), currentChapter.Data.MasterData().name, data.name);
		var stage = stagePage[page];
		var starCount = stage.StaCounter;
		this.starCount.text = starCount.Item1.ToString("D2") + "/" + starCount.Item2.ToString("D2");
		for(int i = 0; i < difficultyButton.Length; i++)
		{
			difficultyButton[i].interactable = difficulty == i || stage.GetDifficultyFlag()[i];
		}
		var tex = SingletonMonoBehaviour<GameResourceManager>.Instance.GetStoryBackgroundImage(data.background_id);
		// Kill(true) completes a running fade, so its OnComplete swaps the sprites before a new
		// fade starts.
		if(transitAnimation != null)
			transitAnimation.Kill(true);
		background.SetActiveExt(on: true);
		backgroundNext.SetActiveExt(on: background.sprite != null);
		// The first sprite is assigned directly. Later, the new sprite goes on backgroundNext
		// underneath, the front fades to transparent over 0.5s, and then the old sprite is
		// unloaded, the new one is moved to the front and full color is restored.
		if(background.sprite != tex)
		{
			if(background.sprite == null)
			{
				background.sprite = tex;
			}
			else
			{
				backgroundNext.sprite = tex;
				transitAnimation = background.DOColor(new Color(1, 1, 1, 0), 0.5f).OnComplete(() =>
				{
					Resources.UnloadAsset(background.sprite);
					background.sprite = backgroundNext.sprite;
					background.color = Color.white;
					backgroundNext.SetActiveExt(false);
					backgroundNext.sprite = null;
					transitAnimation = null;
				});
			}
		}
		// set character navigator
		if(data.episode_navi_id > 0)
		{
			var navi = (NavigatorTextureContainer.NAVI_ID)data.episode_navi_id;
            naviChara.SetChara(navi);
        }
		string naviText = data.navi_message;
		if(!ConvertUtil.IsNullEmptyOrWhiteSpace(naviText))
		{
			naviChara.SetMessageText(naviText);

		}
		else
		{
			naviChara.SetMessageShow(false);
		}
		// A negative element means the enemies have no element: the icon and slot are hidden and
		// the label is grayed.
		if(data.element >= 0)
		{
			enemyElement.gameObject.SetActive(true);
			enemyElement.SetIndex(data.element);
			enemyElementSlot.gameObject.SetActive(true);
			enemyElementBackground.color = Color.white;
			enemyElementText.color = Color.white;
		}
		else
		{
			enemyElement.gameObject.SetActive(false);
			enemyElementSlot.gameObject.SetActive(false);
			enemyElementBackground.color = ColorPreset.GrayPink;
			enemyElementText.color = ColorPreset.GrayPink;
		}
	}

	/// <summary>
	/// Unloads the background sprite still held when the component is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if(background.sprite != null)
		{
			Resources.UnloadAsset(background.sprite);
			background.sprite = null;
		}
	}

	/// <summary>
	/// Saves the cache in the static parentCache so OnAppearWindow can restore this page after the
	/// battle. BattleData carries the stage, its episode, the chapter and a cache copy. The friend
	/// selection scene is then loaded additively.
	/// </summary>
	private void BattleConfirmation(StageData qitem, EpisodeData chap)
	{
		cache.charaLocQuestId = qitem.master_id;
		parentCache = cache.Copy();
		StorySceneController.BattleData = new object[] { qitem, chap, currentChapter.Data, cache.Copy() };
		BattlePrepareController.QuestID = qitem.ID();
		ExternalDataLoader.ServerTestNumber = qitem.ID().ToString();
		SelectFriendPage.returnToDeck = false;
		SceneTransfer.LoadSceneAdditive("App/Scenes/Story/StoryScene_Friend", null, null, true, false, true);
	}
}
