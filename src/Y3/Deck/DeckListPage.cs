/*
 * Loads the player's decks and shows each one as a page of a paged scroll, with the current deck's
 * leader skill name above it. Start subscribes to page changes and then calls LoadAPI. LoadAPI
 * chains card, accessory, familiarity and deck requests, skips the first two when DataStore
 * already holds that data, and then builds the view through SetupView. OnAppearWindow rebuilds the
 * view when the page is shown again. SetFormation ranks the user's cards and accessories, fills
 * three slots and sends them in a PUT. In tutorial mode, deck contents are overwritten and most
 * controls are locked.
 */
using biscuit.Network;
using biscuit.Utils;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Card;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.UI;
using Y3.Utils;
using DRAVILOR.Deck;

namespace Y3.Deck
{
	public class DeckListPage : BasePage
	{
		[SerializeField] private UILoading loadingObject;
		[SerializeField] private PartyListView partyPrefab;
		[SerializeField] private Button autoButton;

		[SerializeField] private PageScroll pageScroll;
		[SerializeField] private Text leaderSkillName;
		[SerializeField] private Text leaderSkillDesc;

		/// <summary>
		/// Set only when LoadAPI finishes. Until then SetupView returns at once, so an
		/// OnAppearWindow call that arrives earlier builds nothing.
		/// </summary>
		private bool isLoaded = false;

		/// <summary>
		/// Non-null while a leader-change PUT is pending. ChangeLeader returns early in that state,
		/// so only one such request runs at a time.
		/// </summary>
		private IObservable<BaseEntity<DeckEntity>.RxResult> changeLeaderOperation;
		/// <summary>
		/// Makes onCompleteSetup run its tutorial setup once, even though SetupView calls it on
		/// every rebuild.
		/// </summary>
		private bool isSetup;
		/// <summary>
		/// Holds decks in dictionary enumeration order, which is also the order of the views under
		/// the scroll content. SetFormation can therefore use the current page index to find the
		/// matching deck.
		/// </summary>
		private List<DeckData> deckDataList = new List<DeckData>();

		public DeckListPage()
		{
		}

		public void Start()
		{
			// The child-count guard skips page indexes that have no built view yet. The page is
			// stored in DeckSelectPreparePage.LastPage so a later load can return to it.
			this.pageScroll.CurrentPage.Subscribe(delegate(int x)
			{
				if (x < this.pageScroll.GetContent().childCount)
				{
					DeckSelectPreparePage.LastPage = x;
					PartyListView component = this.pageScroll.GetContent().GetChild(x).GetComponent<PartyListView>();
					this.SetLeaderSkill(component.GetLeader());
				}
			});
			this.LoadAPI();
		}

		private void LoadAPI()
		{
			// Each ContinueWith starts the next request only after the previous one emits.
			// Return(null) yields a null result, and the null checks then skip the DataStore
			// update so cached data is kept.
			this.loadingObject.SetLoading(true);
			((DataStore.CardData != null) ? BaseEntity<CardsEntity>.Return(null) : BaseEntity<CardsEntity>.ProcessAPIRx(new EntityRequest(), APIType.GET, null, null, false)).ContinueWith(delegate(BaseEntity<CardsEntity>.RxResult arg)
			 {
				 if (arg != null)
				 {
					 DataStore.UpdateCardData(arg.result);
				 }
				 return (DataStore.AccessoryData != null) ? BaseEntity<AccessoryListEntity>.Return(null) : BaseEntity<AccessoryListEntity>.ProcessAPIRx(new EntityRequest(), APIType.GET, null, null, false);
			 }).ContinueWith(delegate(BaseEntity<AccessoryListEntity>.RxResult arg)
			 {
				 if (arg != null)
				 {
					 DataStore.UpdateAccessoryData(arg.result);
				 }
				 // Familiarity and deck data are requested on every load, with no cache check.
				 return BaseEntity<CharacterFamiliarityEntity>.ProcessAPIRx(new EntityRequest(), APIType.GET, null, null, false);
			 }).ContinueWith(delegate(BaseEntity<CharacterFamiliarityEntity>.RxResult arg)
			 {
				 if (arg != null)
				 {
					 DataStore.UpdateFamiliarData(arg.result);
				 }
				 return BaseEntity<DeckEntity>.ProcessAPIRx(new EntityRequest(), APIType.GET, null, null, false);
			 }).Subscribe(delegate(BaseEntity<DeckEntity>.RxResult obj)
			 {
				 if (obj != null)
				 {
					 if (Y3.Tutorial.TutorialRootController.Tutee)
					 {
						 // In tutorial mode the fetched decks are rewritten before they are
						 // stored.
						 obj = this.GetTutorialDeck(obj);
					 }
					 // Keys are deck ids, which the click handlers and SetFormation use to look
					 // decks up. ToDictionary throws if two decks share an id.
					 DataStore.DeckData = obj.result.decks.ToDictionary((DeckData arg) => arg.id, (DeckData arg) => arg);
				 }
				 // The current page is the default. A saved LastPage of 0 or more wins once and is
				 // then reset to -1, so it is used only one time. SetupView may still override it
				 // with the last battle deck.
				 int page = this.pageScroll.CurrentPage.Value;
				 if (DeckSelectPreparePage.LastPage >= 0)
				 {
					 page = DeckSelectPreparePage.LastPage;
					 DeckSelectPreparePage.LastPage = -1;
				 }
				 this.isLoaded = true;
				 this.pageScroll.playSE = false;
				 this.SetupView(page);
				 this.loadingObject.SetLoading(false);
			 });
		}

		public override void OnAppearWindow(object data)
		{
			// If data is not loaded yet, SetupView returns early and only the tutorial step runs.
			int page = this.pageScroll.CurrentPage.Value;
			this.pageScroll.playSE = false;
			this.SetupView(page);
			if (Y3.Tutorial.TutorialRootController.Tutee)
			{
				this.SetupTutorial(data);
			}
		}

		/// <summary>
		/// Matches the views under the scroll content to the decks, reusing existing views by
		/// position, creating missing ones and destroying extras, then moves to the chosen page.
		/// </summary>
		private void SetupView(int page)
		{
			if (DataStore.DeckData == null || DataStore.CardData == null || DataStore.AccessoryData == null)
			{
				return;
			}
			if (!this.isLoaded)
			{
				return;
			}
			this.deckDataList.Clear();
			PartyListView[] componentsInChildren = this.pageScroll.GetContent().GetComponentsInChildren<PartyListView>();
			int index = 0;
			// If a deck with this id is enumerated, its index replaces the requested page. For
			// example, if it is the second deck, page becomes 1 whatever was passed in.
			long lastBattleDeck = SingletonMonoBehaviour<UserManager>.Instance.Cache.LastBattleDeck;
			using (Dictionary<long, DeckData>.Enumerator enumerator = DataStore.DeckData.GetEnumerator())
			{
				KeyValuePair<long, DeckData> item;
				while (enumerator.MoveNext())
				{
					item = enumerator.Current;
					this.deckDataList.Add(item.Value);
					// Existing views are reused by position. With 2 views and 3 decks, index 2
					// instantiates a new view from the prefab.
					bool reuse = index < componentsInChildren.Length;
					PartyListView partyListView = (PartyListView)((!reuse) ? Instantiate(this.partyPrefab, this.pageScroll.GetContent(), false) : componentsInChildren[index]);
					partyListView.gameObject.SetActive(true);
					partyListView.SetData(item.Value, true);
					if (item.Value.id == lastBattleDeck)
					{
						page = index;
					}
					// Click handlers are subscribed only on freshly created views. Reused views
					// keep the handlers from their first setup, which read the view's current deck
					// id and leader at click time.
					if (!reuse)
					{
						partyListView.AsClickObservable(true).Subscribe(delegate(DeckPairView arg)
						{
							// The deck is looked up by the view's DeckId at click time, so a
							// reused view now showing a different deck sends that deck's data.
							DeckData data = DataStore.DeckData[partyListView.DeckId];
							// The first array element, 0 or 1, records which of the two click
							// observables fired.
							GotoNextPage(new object[]
							{
								0,
								arg,
								data.id,
								data.leader_deck_card_id.Value
							});
						});
						partyListView.AsClickObservable(false).Subscribe(delegate(DeckPairView arg)
						{
							DeckData data = DataStore.DeckData[partyListView.DeckId];
							GotoNextPage(new object[]
							{
								1,
								arg,
								data.id,
								data.leader_deck_card_id.Value
							});
						});
					}
					partyListView.TriggerLeaderChange();
					index++;
				}
			}
			// DestroyImmediate, unlike Destroy, removes the extra views within this frame. That
			// keeps childCount and the GetChild indices used elsewhere equal to the deck count
			// straight away.
			for (; index < componentsInChildren.Length; index++)
			{
				UnityEngine.Object.DestroyImmediate(componentsInChildren[index].gameObject);
			}
			this.pageScroll.SetPage(page, true);
			if (Y3.Tutorial.TutorialRootController.Tutee)
			{
				this.onCompleteSetup();
			}
		}

		/// <summary>
		/// Shows the leader card's passive skill name, cut to 12 via LimitString. The name's parent
		/// object is hidden when there is no leader or no matching passive skill.
		/// </summary>
		private void SetLeaderSkill(DeckCardData c)
		{
			string content = null;
			if (c != null)
			{
				CardData cardData = DataStore.GetCardData(c.user_card_id);
				MasterPassiveSkillData passiveSkillData = MasterDataStore.GetPassiveSkillData(cardData.MasterData().leader_skill_id);
				if (passiveSkillData != null)
				{
					content = StringUtil.LimitString(passiveSkillData.name, 12);
				}
			}
			if (content == null)
			{
				this.leaderSkillName.transform.parent.gameObject.SetActiveExt(false);
			}
			else
			{
				this.leaderSkillName.transform.parent.gameObject.SetActiveExt(true);
				this.leaderSkillName.text = content;
			}
		}

		/// <summary>
		/// Sends a PUT that sets the deck's leader. On success the returned deck replaces its
		/// DataStore entry; on error the response body is logged. Either way the pending guard and
		/// loading state are cleared. AddTo ties the subscription to this component's lifetime.
		/// </summary>
		private void ChangeLeader(long deckid, long setid)
		{
			if (this.changeLeaderOperation != null)
			{
				return;
			}
			this.loadingObject.SetLoading(true);
			DeckEntity.Request request = new DeckEntity.Request();
			request.deck_id = deckid;
			request.deck.leader_deck_card_id = setid;
			this.changeLeaderOperation = BaseEntity<DeckEntity>.ProcessAPIRx(request, APIType.PUT, null, null, false);
			this.changeLeaderOperation.Subscribe(delegate(BaseEntity<DeckEntity>.RxResult obj)
			{
				if (obj.error != null)
				{
					UnityEngine.Debug.LogError(obj.error.Value.bodyText);
				}
				else
				{
					DataStore.DeckData[obj.result.deck.id] = obj.result.deck;
				}
				this.changeLeaderOperation = null;
				this.loadingObject.SetLoading(false);
			}).AddTo(this);
		}

		/// <summary>
		/// Ids 0 to 5 select a coloured label; any other id leaves the label empty, and only the
		/// suffix is shown. Ok calls SetFormation with the same id, and Back reopens the
		/// AutoFormation picker.
		/// </summary>
		private void ConfirmAutoFormation(int id)
		{
			string str = string.Empty;
			switch (id)
			{
			case 1:
				str = "<color=red><size=40>赤属性</size></color>";
				break;
			case 2:
				str = "<color=blue><size=40>青属性</size></color>";
				break;
			case 3:
				str = "<color=green><size=40>緑属性</size></color>";
				break;
			case 4:
				str = "<color=yellow><size=40>黄属性</size></color>";
				break;
			case 5:
				str = "<color=magenta><size=40>紫属性</size></color>";
				break;
			case 0:
				str = "<color=white><size=40>パラメーター</size></color>";
				break;
			}
			str += "優先で編成します？";
			ModalObject.Popup("Layouts/Prefabs/Modal/BlackAutoTextBox", string.Empty, str, "Ok", "Back", delegate
			{
				this.SetFormation(id);
			}, new Action(this.AutoFormation), true, new ModalObject.ExtraButtonData[0]);
		}

		/// <summary>
		/// Opens slot 0 of the current page's deck for editing. A negative FirstSetId means there
		/// is nothing to edit, so it returns.
		/// </summary>
		public void EditFormation()
		{
			int value = this.pageScroll.CurrentPage.Value;
			if (value < this.pageScroll.GetContent().childCount)
			{
				PartyListView component = this.pageScroll.GetContent().GetChild(value).GetComponent<PartyListView>();
				long firstSetId = component.FirstSetId;
				if (firstSetId < 0L)
				{
					return;
				}
				this.GotoNextPage(new object[]
				{
					0,
					component.GetSlots()[0],
					component.DeckId,
					firstSetId
				});
			}
		}

		public void SetFormation(int id)
		{
			int value = this.pageScroll.CurrentPage.Value;
			DeckData deckData = this.deckDataList.ElementAt(value);
			// The cards and accessories are copied into lists, so the Remove calls below leave
			// DataStore untouched.
			List<CardData> cards = DataStore.CardData.Values.ToList<CardData>();
			List<AccessoryData> accessories = DataStore.AccessoryData.Values.ToList<AccessoryData>();
			// Sorts descending by (hit_point + attack), times 1000 when the element equals id,
			// times evolution_level. For example, 100+50 with a matching element at evolution 2
			// scores 300000, while 2000+1000 with no match at evolution 3 scores 9000.
			cards.Sort(delegate(CardData x, CardData y)
			{
				long scoreX = x.hit_point + x.attack;
				long scoreY = y.hit_point + y.attack;
				scoreX *= ((x.MasterData().element != id) ? 1L : 1000L);
				scoreY *= ((y.MasterData().element != id) ? 1L : 1000L);
				scoreX *= x.evolution_level;
				scoreY *= y.evolution_level;
				return scoreY.CompareTo(scoreX);
			});
			// Sorts accessories descending by the larger of hit_point and attack.
			accessories.Sort(delegate(AccessoryData x, AccessoryData y)
			{
				int scoreX = Mathf.Max(x.hit_point, x.attack);
				return Mathf.Max(y.hit_point, y.attack).CompareTo(scoreX);
			});
			// The three deck_card_id values below come from the deck's existing cards, so at least
			// three are required.
			if (deckData.cards.Length < 3)
			{
				UnityEngine.Debug.LogError("cards need to be 3");
				return;
			}
			DeckCardData[] slots = new DeckCardData[]
			{
				new DeckCardData
				{
					setId = 0L
				},
				new DeckCardData
				{
					setId = 1L
				},
				new DeckCardData
				{
					setId = 2L
				}
			};
			int[] openSlots = new int[3];
			// Each slot takes the highest-ranked card whose character_id differs from the cards in
			// earlier slots. For example, with A and B sharing a character and C after them, slot
			// 0 gets A and slot 1 gets C. Slot 2 then finds only B, which is rejected, so it stays
			// empty.
			for (int i = 0; i < 3; i++)
			{
				DeckCardData slot = slots[i];
				if (cards.Count<CardData>() == 0)
				{
					break;
				}
				CardData cardData = cards.First<CardData>();
				int index = 0;
				bool isNewCharacter;
				for (;;)
				{
					isNewCharacter = true;
					for (int j = 0; j < i; j++)
					{
						long? user_card_id = slots[j].user_card_id;
						if (user_card_id != null && slots[j].user_card_id != null)
						{
							CardData slotCard = DataStore.GetCardData(slots[j].user_card_id);
							MasterCardData masterData = slotCard.MasterData();
							if (cardData.MasterData().character_id == masterData.character_id)
							{
								isNewCharacter = false;
								break;
							}
						}
					}
					if (isNewCharacter)
					{
						break;
					}
					if (index + 1 >= cards.Count)
					{
						cardData = null;
						break;
					}
					cardData = cards.ElementAt(++index);
				}
				if (cardData != null)
				{
					slot.user_card_id = new long?(cardData.id);
					// Removing the chosen card keeps it from being picked again as a supporter.
					cards.Remove(cardData);
					// Records which sub-slots this card's evolution opens; the supporter and
					// accessory loops below read this.
					openSlots[i] = LogicUtil.CheckOpenSlotByEvolution(cardData);
				}
			}
			// Supporters are drawn from the cards left over after the main picks. The loop stops
			// once none remain.
			for (int k = 0; k < 3; k++)
			{
				DeckCardData slot = slots[k];
				if (cards.Count<CardData>() == 0)
				{
					break;
				}
				// A supporter is assigned only when the main card's evolution unlocks that slot. A
				// slot whose main card was never filled keeps 0 in openSlots.
				if (LogicUtil.CheckIsSlotOpen(DeckConstants.SlotType.SUPPORTER, openSlots[k]))
				{
					slot.support_user_card_id = DeckListPageExtension.FindAvailable<CardData>(cards, slot);
				}
			}
			for (int l = 0; l < 3; l++)
			{
				DeckCardData slot = slots[l];
				if (accessories.Count<AccessoryData>() == 0)
				{
					break;
				}
				// Slot 0 checks OPT_1 and every later slot checks OPT_2.
				slot.accessory_ids = new long?[DeckConstants.AccessorySize];
				for (int m = 0; m < DeckConstants.AccessorySize; m++)
				{
					if (accessories.Count<AccessoryData>() == 0)
					{
						break;
					}
					DeckConstants.SlotType slotType = (m != 0) ? DeckConstants.SlotType.OPT_2 : DeckConstants.SlotType.OPT_1;
					if (LogicUtil.CheckIsSlotOpen(slotType, openSlots[l]))
					{
						slot.accessory_ids[m] = DeckListPageExtension.FindAvailable<AccessoryData>(accessories, slot);
					}
				}
			}
			// The leader's deck card id is queued first, followed by the deck's other card ids
			// without repeats. For example, leader 12 with cards 10, 11 and 12 gives 12, 10, 11,
			// so slot 0 always receives the leader's id.
			Queue<long> queue = new Queue<long>();
			queue.Enqueue(deckData.leader_deck_card_id.Value);
			foreach (CardDataWithSupport cardDataWithSupport in deckData.cards)
			{
				if (!queue.Contains(cardDataWithSupport.id))
				{
					queue.Enqueue(cardDataWithSupport.id);
				}
			}
			List<DeckCardData> requestSlots = new List<DeckCardData>();
			for (int i = 0; i < slots.Length; i++)
			{
				long deckCardId = queue.Dequeue();
				DeckCardData slot = slots[i];
				slot.deck_card_id = new long?(deckCardId);
				requestSlots.Add(slot);
			}
			this.loadingObject.SetLoading(true);
			// On success the returned deck replaces its DataStore entry and the view is rebuilt at
			// the current page. Errors and timeouts go to APICallBack.
			BaseEntity<DeckUpdateEntity>.Put(new DeckUpdateEntity.Request(deckData.id, requestSlots), delegate(DeckUpdateEntity obj)
			{
				DataStore.DeckData[obj.deck.id] = obj.deck;
				this.loadingObject.SetLoading(false);
				this.SetupView(this.pageScroll.CurrentPage.Value);
			}, new Action<APIClient.ErrorInfo>(APICallBack.Error), new Action<Action>(APICallBack.Timeout));
			// Saved as soon as the request is sent, before the reply arrives. SetupView uses this
			// value to jump to this deck.
			SingletonMonoBehaviour<UserManager>.Instance.Cache.LastBattleDeck = deckData.id;
			SingletonMonoBehaviour<UserManager>.Instance.SaveCache();
		}

		public void AutoFormation()
		{
			ModalObject modalObject = new ModalObject("Layouts/Prefabs/Modal/Card/ConfirmAutoFormation");
			modalObject.OnSuccess(delegate(Dictionary<string, ModalComponent> component)
			{
				ModalComponent modalComponent = component["__SPECIALPRESSED"];
				if (modalComponent != null)
				{
					// The id is the pressed component's name parsed as an int; int.Parse throws if
					// the name is not numeric.
					int id = int.Parse(modalComponent.ComponentName);
					this.ConfirmAutoFormation(id);
				}
			}).ShowPopup(0f);
		}

		private void SetupTutorial(object data)
		{
			// The as-cast yields null for non-string data, so any value other than the string
			// "SupportSet" takes the locking branch.
			if (data as string != "SupportSet")
			{
				SceneTransfer.GetSceneRootController<DeckRootController>(base.gameObject.scene).UpdateStateLoaded();
				this.autoButton.interactable = false;
				this.pageScroll.GetComponent<ScrollRect>().enabled = false;
				this.pageScroll.IsInteractableNextPrev = false;
				this.pageScroll.OnAutoCreateResult += delegate(Toggle[] toggles)
				{
					// All with a predicate that always returns true is used to visit every
					// element, because All stops at the first false.
					toggles.All(delegate(Toggle arg)
					{
						arg.targetGraphic.enabled = arg.isOn;
						arg.enabled = false;
						return true;
					});
				};
			}
			else
			{
				SceneTransfer.GetSceneRootController<DeckRootController>(base.gameObject.scene).UpdateStateSupportSetting();
			}
		}

		/// <summary>
		/// Runs once. It prepares the first deck view's pair views for the tutorial and, in the
		/// Deck tutorial state, leaves only slot 1's bottom button usable.
		/// </summary>
		private void onCompleteSetup()
		{
			if (this.isSetup)
			{
				return;
			}
			this.isSetup = true;
			PartyListView partyListView = this.pageScroll.GetContent().GetComponentsInChildren<PartyListView>()[0];
			foreach (object obj in partyListView.transform)
			{
				Transform transform = (Transform)obj;
				transform.GetComponent<DeckPairView>().SetUpTutorial();
			}
			if (Y3.Tutorial.TutorialRootController.CurrentState == Y3.Tutorial.TutorialState.Deck)
			{
				Button button = partyListView.GetSlots()[1].BottomButton.GetComponent<Button>();
				// GetComponentsInChildren includes the button itself, so the button is disabled
				// here too and turned back on after both loops.
				button.GetComponentsInChildren<Selectable>().All(delegate(Selectable sel)
				{
					sel.enabled = false;
					return true;
				});
				button.GetComponentsInChildren<UniRx.Triggers.ObservableLongPointerDownTrigger>().All(delegate(UniRx.Triggers.ObservableLongPointerDownTrigger e)
				{
					e.enabled = false;
					return true;
				});
				button.enabled = true;
				SceneTransfer.GetSceneRootController<DeckRootController>(base.gameObject.scene).ShowUI(button.gameObject);
			}
		}

		/// <summary>
		/// Overwrites the first three cards of every deck with fixed user card ids and clears their
		/// supporters. The result object is changed in place and returned.
		/// </summary>
		private BaseEntity<DeckEntity>.RxResult GetTutorialDeck(BaseEntity<DeckEntity>.RxResult obj)
		{
			obj.result.decks.All(delegate(DeckData arg)
			{
				arg.cards[0].user_card_id = new long?(1L);
				arg.cards[0].support.user_card_id = null;
				arg.cards[1].user_card_id = new long?(4L);
				arg.cards[1].support.user_card_id = null;
				arg.cards[2].user_card_id = new long?(5L);
				arg.cards[2].support.user_card_id = null;
				return true;
			});
			return obj;
		}
	}
}
