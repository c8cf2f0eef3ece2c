/*
 * Lets the player pick the card or accessory for one pair of a deck, either the main unit or its
 * supporter, and then sends the changed pairs to the server. OnAppearWindow activates one of two
 * editors (mainUnit or supporterChangeScript) and points cardList and accList at the matching
 * thumbnail lists; many checks below branch on which editor's GameObject is active. Taps go to
 * OnChangeCard, which hands the choice to the active editor; the editor's callback runs
 * CheckOtherDeck, which records in dataToChange how the other pairs of the same deck must change
 * so that a card or accessory is not used twice. Submit merges the editor's data, those pending
 * changes and the untouched pairs into one update request. Thumbnails are marked in use or grayed
 * out by CheckIfInUseVisual and CheckCharacterCollision, both when a list creates them and on
 * RefreshSelection.
 */
using DRAVILOR.Deck;
namespace Y3.Deck {
	using System;
	using biscuit;
	using DG.Tweening;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using View;
	using Y3.Card;
	using Y3.Data;
	using Y3.Entities;
	using Y3.Scene;
	using Y3.Sound;
	using Y3.Utils;
	using static Y3.Utils.TextData;
	using Y3.View;
	using Y3.View.Thumb;
	using Y3.Tutorial;
	using static Y3.View.Thumb.BaseThumbnailListController<Y3.Data.CardData>;
	using static Y3.View.CharacterIconAttributeDetailView;

	public class SelectPairPage : BasePage 
	{
		[SerializeField]
		private UILoading loadingObject;

		[SerializeField]
		private EditMainUnit mainUnit;

		[SerializeField]
		private DeckChangeSupporter supporterChangeScript;
		/// <summary>
		/// Point at either the main or the supporter lists, chosen in OnAppearWindow by the slot
		/// index; they are null until then, so SwitchThumbnailListType and RefreshSelection need
		/// OnAppearWindow to have run first.
		/// </summary>
		private CardThumbListController cardList = null;
		private DeckAccessoryThumbnailListController accList = null;

		[SerializeField]
		private CardThumbListController cardListMain;

		[SerializeField]
		private DeckAccessoryThumbnailListController accListMain;

		[SerializeField]
		private CardThumbListController cardListSupporter;

		[SerializeField]
		private DeckAccessoryThumbnailListController accListSupporter;

		/// <summary>
		/// NONE means no list data is loaded yet; OnAppearWindow resets to it so that the switch to
		/// CARD in InitThumb is not skipped by the early return.
		/// </summary>
		public enum ThumbnailListType {
			NONE,
			CARD,
			ACCESSORY,
		}
		private ThumbnailListType currentThumbnailType = ThumbnailListType.NONE;

		/// <summary>
		/// Holds the tapped thumbnail together with its party view, or null; OnSelectCard toggles
		/// it.
		/// </summary>
		private SelectedCardObject selectedCard = new SelectedCardObject ();

		private DeckPairSmallView currentPair;

		private List<DeckData> deckDataList;

		[SerializeField]
		private Y3.Utils.TextData.IDs detailButtonTitle;

		private int currentPage = 0;

		private long? oldCardId = null;

		/// <summary>
		/// The last batch of created card thumbnails; both card lists write here, so it holds
		/// whichever list created thumbnails most recently.
		/// </summary>
		private IEnumerable<CardThumbnail> listOfCardThumbnail = null;

		private IEnumerable<AccessoryThumbnail> listOfAccThumbnail = null;

		public long SelectedDeckId { get; set; }

		public long SelectedSetId { get; set; }

		public long? SelectedCardId { get; set; }

		private DeckPairView selectedDeck;

		/// <summary>
		/// Pending pair contents keyed by the pair's id in DeckData cards. An entry with setId 0
		/// means the pair is unchanged and Submit leaves it out; CheckOtherDeck sets setId to the
		/// pair's id when it alters the entry.
		/// </summary>
		private Dictionary<long, DeckCardData> dataToChange = new Dictionary<long, DeckCardData> ();
		/// <summary>
		/// Kept so that SetupTutorial can dispose the long-hold detail popup on the supporter list.
		/// </summary>
		private System.IDisposable supportLongTap;
		/// <summary>
		/// Id of the leader pair, from the window data; CheckOtherDeck refills that pair with a
		/// replacement card instead of leaving it empty.
		/// </summary>
		private long leaderId;
		private long deckId;

		/// <summary>
		/// Wires all four lists the same way: a tap goes to OnChangeCard, a long hold opens the
		/// detail modal with the list's sorted data (ignored for thumbnails without data), and
		/// newly created thumbnails get their in-use and gray-out state.
		/// </summary>
		protected void Awake () {

			cardListMain.AsTapThumbnailObservable ().Subscribe (obj => {
				OnChangeCard(obj);
			}).AddTo(this);
			
			cardListMain.AsLongHoldObserver ().Subscribe (obj => {
				if (obj.data == null) {
					return;
				}
				ModalUtil.CardOpne(obj.data, cardListMain.SortedData);
			}).AddTo(this);

			cardListMain.AsNewThumbnailObserver ().Subscribe (obj => {
				listOfCardThumbnail = obj.Cast<CardThumbnail> ();
				foreach (CardThumbnail cardPiece in listOfCardThumbnail) {
					var thumb = cardPiece;
					// Gray-out is decided only when SetCurrentyInUsed returns false, so the in-use
					// mark takes precedence over the character check. Passing true for
					// checkSupport makes a card count as used when it is some pair's supporter,
					// too.
					if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (thumb.CardId, true))) {
						thumb.SetGrayOut (CheckCharacterCollision(thumb.CardId,SelectedCardId));
					}

					// The same state is recomputed on every OnSetData event, so it follows
					// whatever data the thumbnail shows later, not only its data at creation.
					thumb.OnSetData ().Subscribe (obj2 => {
						if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (thumb.CardId, true))) {
							thumb.SetGrayOut (CheckCharacterCollision(thumb.CardId,SelectedCardId));
						}
					}).AddTo(thumb);
				}
			});

			accListMain.AsTapThumbnailObservable ().Subscribe (obj => {
				OnChangeCard (obj);
			}).AddTo (this);

			accListMain.AsLongHoldObserver ().Subscribe (obj => {
				if (obj.data == null) {
					return;
				}
				ModalUtil.AccessoryOpen(obj.data, false, AccessoryThumbnail.DisplayMode.Gacha, accListMain.SortedData);
			}).AddTo(this);

			accListMain.AsNewThumbnailObserver ().Subscribe (obj => {
				listOfAccThumbnail = obj.Cast<AccessoryThumbnail> ();
				foreach (AccessoryThumbnail accPiece in listOfAccThumbnail) {
					var thumb = accPiece;
					// Accessories on the main list only get the in-use mark; the display mode is
					// set again in OnSetData.
					thumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.HideBarAndAnimation);
					thumb.SetCurrentyInUsed (CheckIfInUseVisual (accPiece.AccessoryId, false, true));

					thumb.OnSetData ().Subscribe (obj2 => {
						thumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.HideBarAndAnimation);
						thumb.SetCurrentyInUsed (CheckIfInUseVisual (obj2.id, false, true));
					}).AddTo(thumb);
				}
			});

			cardListSupporter.AsTapThumbnailObservable ().Subscribe (obj => {
				OnChangeCard (obj);
			}).AddTo (this);

			// Stored as well as tied to this object, so that SetupTutorial can dispose it early.
			supportLongTap = cardListSupporter.AsLongHoldObserver ().Subscribe (obj => {
				if (obj.data == null) {
					return;
				}
				ModalUtil.CardOpne(obj.data, cardListSupporter.SortedData);
			}).AddTo(this);

			cardListSupporter.AsNewThumbnailObserver ().Subscribe (obj => {
				listOfCardThumbnail = obj.Cast<CardThumbnail> ();
				foreach (CardThumbnail cardPiece in listOfCardThumbnail) {
					var thumb = cardPiece;
					if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (thumb.CardId, true))) {
						thumb.SetGrayOut (CheckCharacterCollision(thumb.CardId,SelectedCardId));
					}

					thumb.OnSetData ().Subscribe (obj2 => {
						// Uses the id from the event data rather than the thumbnail's CardId.
						if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (obj2.id, true))) {
							thumb.SetGrayOut (CheckCharacterCollision(obj2.id,SelectedCardId));
						}
					}).AddTo(thumb);
				}
			}).AddTo (this);

			accListSupporter.AsTapThumbnailObservable ().Subscribe (obj => {
				OnChangeCard (obj);
			}).AddTo (this);

			accListSupporter.AsLongHoldObserver ().Subscribe (obj => {
				if (obj.data == null) {
					return;
				}
				ModalUtil.AccessoryOpen(obj.data, false, AccessoryThumbnail.DisplayMode.Gacha, accListSupporter.SortedData);
			}).AddTo(this);

			accListSupporter.AsNewThumbnailObserver ().Subscribe (obj => {
				listOfAccThumbnail = obj.Cast<AccessoryThumbnail> ();
				foreach (AccessoryThumbnail accPiece in listOfAccThumbnail) {
					var thumb = accPiece;
					thumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.HideBarAndAnimation);
					// Element gray-out applies only while the supporter editor is active and
					// enabled, and only to accessories not already marked in use.
					if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (accPiece.AccessoryId, false, true)) && supporterChangeScript.isActiveAndEnabled) {
						thumb.SetGrayOut (supporterChangeScript.CheckIfSameElement (thumb.AccessoryId));
					}
					thumb.OnSetData ().Subscribe (obj2 => {
						thumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.HideBarAndAnimation);
						if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (obj2.id, false, true)) && supporterChangeScript.isActiveAndEnabled) {
							thumb.SetGrayOut (supporterChangeScript.CheckIfSameElement (obj2.id));
						}
					}).AddTo(thumb);
				}
			});

			// Both editors start hidden; OnAppearWindow shows the one for the slot being edited.
			supporterChangeScript.gameObject.SetActive (false);
			mainUnit.gameObject.SetActive (false);
		}

		/// <summary>
		/// Fills cardList or accList with every card or accessory in DataStore, preceded by a null
		/// entry; a tap on that entry reaches OnChangeCard with tap.data null. Asking for the type
		/// already shown does nothing, not even a refresh.
		/// </summary>
		public void SwitchThumbnailListType(ThumbnailListType type) {
			if (type == this.currentThumbnailType) {
				return;
			}
			this.currentThumbnailType = type;
			if (type == ThumbnailListType.CARD) {
				var list = new List<CardData> ();
				list.Add (null);
				list.AddRange (DataStore.CardData.Values);
				cardList.SetData (list);
			} else if (type == ThumbnailListType.ACCESSORY) {
				var list = new List<AccessoryData> ();
				list.Add (null);
				list.AddRange (DataStore.AccessoryData.Values);
				accList.SetData (list);
			}
			RefreshSelection ();

		}

		/// <summary>
		/// data must be an object[] of { int slot index, DeckPairView, long deck id, long leader
		/// pair id }; index 0 edits the main unit, any other value the supporter. The deck id is
		/// also saved to the user cache as LastBattleDeck.
		/// </summary>
		public override void OnAppearWindow (object data) {

			ConvertUtil.SetActiveExt (supporterChangeScript.gameObject, false);
			ConvertUtil.SetActiveExt (mainUnit.gameObject, false);

			this.currentThumbnailType = ThumbnailListType.NONE;

			var listData = (object[])data;

			var idx = (int)listData[0];

			selectedDeck = (DeckPairView)listData [1];
			this.SelectedDeckId = (long)listData [2];
			this.leaderId = (long)listData [3];
			biscuit.Utils.SingletonMonoBehaviour<global::UserManager>.Instance.Cache.LastBattleDeck = this.SelectedDeckId;
			biscuit.Utils.SingletonMonoBehaviour<global::UserManager>.Instance.SaveCache ();

			DataToChangeReset ();

			if (idx == 0) {
				cardList = cardListMain;
				accList = accListMain;
			} else {
				cardList = cardListSupporter;
				accList = accListSupporter;
			}

			// Both lists are emptied before InitThumb loads the card list.
			cardList.SetData (new List<CardData> ());
			accList.SetData (new List<AccessoryData> ());

			dataToChange.Clear ();

			if (idx == 0) {
				// The editor is activated before InitThumb and RefreshSelection because
				// CheckIfInUseVisual and CheckCharacterCollision pick their branch by which editor
				// is active.
				mainUnit.gameObject.SetActive (true);
				InitThumb ();
				mainUnit.Setup (selectedDeck);
				RefreshSelection ();
			} else {
				supporterChangeScript.gameObject.SetActive (true);
				InitThumb ();
				supporterChangeScript.SetupData (selectedDeck.GetData(SelectedDeckId),this);
				RefreshSelection ();
			}

			if (TutorialRootController.Tutee) {
				SetupTutorial ();
			}
		}

		private bool CheckIfInUse (long id, bool checkSupport = false, bool isAccessory = false) {

			if (supporterChangeScript.gameObject.activeSelf && !supporterChangeScript.IsSelected && id <= 0) {
				return true;
			}

			return id <= 0 && mainUnit.CheckIfUsed (id, false);
		}

		/// <summary>
		/// Tells whether the thumbnail for a card or accessory id should show as already used. In
		/// supporter mode, ids of zero or below count as used while nothing is selected; a pair's
		/// main card always matches, its supporter only when checkSupport is true, and accessories
		/// match either of the first two non-zero ids; if nothing matches,
		/// supporterChangeScript.CheckIfUsed decides. Main mode checks the same matches and also
		/// the editor's main id.
		/// </summary>
		private bool CheckIfInUseVisual (long id, bool checkSupport = false, bool isAccessory = false) {

			if (supporterChangeScript.gameObject.activeSelf) {
				if (!supporterChangeScript.IsSelected && id <= 0) {
					return true;
				}

				// The pair whose main card is the editor's MainId is skipped, so the pair being
				// edited does not mark its own cards.
				foreach (var card in DataStore.DeckData [SelectedDeckId].cards) {
					if (card != null && card.user_card_id != null) {
						if (card.user_card_id == supporterChangeScript.MainId) {
							continue;
						}
					}

					if (!isAccessory) {
						if (card.user_card_id != null && card.user_card_id == id) {
							return true;
						}

						if (card.support.user_card_id != null && card.support.user_card_id == id) {
							if (checkSupport) {
								return true;
							}
						}
					} else {
						if (card.accessories != null) {
							if ((card.accessories.Length > 0 && card.accessories [0].id != 0 && card.accessories [0].id == id) || 
								(card.accessories.Length > 1 && card.accessories [1].id != 0 && card.accessories [1].id == id)) {
								return true;
							}
						}
					}
				}

				return supporterChangeScript.CheckIfUsed (id, checkSupport, isAccessory);

			} else {
				foreach (var card in DataStore.DeckData [SelectedDeckId].cards) {
					if (!isAccessory) {
						// An id of zero or below returns mainUnit's answer on the first pass, so
						// the remaining pairs are not checked for it.
						if (id <= 0) {
							return mainUnit.CheckIfUsed (id, true);
						}

						if (mainUnit.GetMainId () == id) {
							return true;
						}

						if (card.user_card_id != null && card.user_card_id == id) {
							return true;
						}

						if (card.support.user_card_id != null && card.support.user_card_id == id) {
							if (checkSupport) {
								return true;
							}
						}
					} else {
						if (card.accessories != null) {
							if ((card.accessories.Length > 0 && card.accessories [0].id != 0 && card.accessories [0].id == id) || 
								(card.accessories.Length > 1 && card.accessories [1].id != 0 && card.accessories [1].id == id)) {
								return true;
							}
						}
					}
				}
			}
			// Reached when no pair matched, and in main mode also when the deck has no pairs.
			return false;
		}

		/// <summary>
		/// Runs after currentThumbnailType was reset to NONE, so the card list is always reloaded
		/// here.
		/// </summary>
		private void InitThumb () {

			SwitchThumbnailListType (ThumbnailListType.CARD);
		}

		/// <summary>
		/// Tapping the selected thumbnail again, or passing null, clears the selection; any other
		/// thumbnail replaces it.
		/// </summary>
		private void OnSelectCard (CardThumbnail card, PartyListView view) {
			if (this.selectedCard.Value != null && this.selectedCard.Value.Item1 == card) {
				this.selectedCard.Value = null;
			} else if (card == null) {
				this.selectedCard.Value = null;
			} else {
				this.selectedCard.Value = Tuple.Create (card, view);
			}
		}

		/// <summary>
		/// Releases the previous pair's highlight only when a different pair is picked.
		/// </summary>
		private void OnSelectPair (DeckPairSmallView pair) {
			if (this.currentPair != null && this.currentPair != pair) {
				this.currentPair.RelaseSelected ();
			}
			this.currentPair = pair;
		}

		/// <summary>
		/// Accessory taps are handled only while the supporter editor is active. An accessory
		/// already in use shows an alert and changes nothing; otherwise the editor takes it, its
		/// callback frees the accessory from the other pairs, and all visible thumbnails are
		/// refreshed.
		/// </summary>
		private void OnChangeCard (BaseThumbnailListController<AccessoryData>.TapObject tap) {
			if (!supporterChangeScript.gameObject.activeSelf)
				return;
			
			if(((AccessoryThumbnail)tap.thumb).GetCurrentlyInUsed()) {
				ModalObject.Popup( "Layouts/Prefabs/Modal/GenericMsgBoxOk", "DeckFormation", "Deck_Alert_DiffElement","Ok" );
				return;
			}

			supporterChangeScript.SelectCard (tap, (arg) => {
				if (tap.data != null) {
					CheckOtherDeck (tap.data.id, true, prevCardID: arg);
				}
			});
			RefreshSelection ();
		}

		/// <summary>
		/// overwrite is true on the retry made after the player confirms the cost-error dialog.
		/// charId is 0 for the empty entry; for the voice key it is formatted with two digits, so
		/// character 7 appends "07" to select_deck.
		/// </summary>
		private void OnChangeCard (BaseThumbnailListController<CardData>.TapObject tap,
		                           bool overwrite = false) {

			long charId = tap.data != null ? tap.data.MasterData ().character_id : 0;
			CardThumbnail cardThumb = tap.thumb as CardThumbnail;

			// A card already in use never changes the selection: tapping the current card again is
			// silent, any other shows an alert.
			if (cardThumb.GetCurrentlyInUsed ()) {
				if (supporterChangeScript.gameObject.activeSelf) { //Support Condition

					if (cardThumb.CardId == supporterChangeScript.SupportId) {
						return;
					}
					ModalObject.Popup( "Layouts/Prefabs/Modal/GenericMsgBoxOk", "DeckFormation", "Deck_Alert_SameChar","Ok" );
				} else {
					if (cardThumb.CardId == mainUnit.GetMainId()) {
						return;
					}
					ModalObject.Popup ("Layouts/Prefabs/Modal/GenericMsgBoxOk", "DeckFormation", "Deck_Alert_SameCharMain", "Ok").SetPreferedSize (new Vector2(1120, 420));
				}

				return;
			}

			// In supporter mode the editor handles the choice itself; there is no message handling
			// or Submit here.
			if (supporterChangeScript.gameObject.activeSelf) {
				
				supporterChangeScript.SelectCard (tap, (arg) => {
					if (tap.data != null) {
						CheckOtherDeck (tap.data.id, false, prevCardID: arg);
					}
				});

				if (tap.data != null) {
					Conductor.PlayVOICE(DRAVILOR.Sound.SEList.select_deck + charId.ToString("d2"));
				}

				return;
			}

			// Set when a pair other than the one being edited already holds this card as its main
			// card; UpdateSelection receives it.
			var isOtherSupporter = false;

			if (tap.data != null) {
				var currentDeck = DataStore.DeckData [SelectedDeckId];
				foreach (var card in currentDeck.cards) {
					if (card.id == this.selectedDeck.SetId) {
						continue;
					}
					if (card != null && card.user_card_id != null && card.user_card_id == tap.data.id) {
						isOtherSupporter = true;
						break;
					}
				}
			}

			var msg = mainUnit.UpdateSelection (tap, overwrite, (arg) => {
				if (tap.data != null) {
					CheckOtherDeck (tap.data.id, false, prevCardID: arg);
				}
			}, isOtherSupporter);

			// COST_ERROR without overwrite asks with an OK/Cancel dialog whose confirm re-enters
			// with overwrite true, while with overwrite it retries at once. WRONG_ACC shows an
			// alert and then forces the selection; REMOVE_ALL_SUPPORTER forces it silently. Any
			// other message leaves msg unchanged.
			switch (msg) {
			case DeckConstants.DeckMessageType.COST_ERROR:
				if (overwrite) {
					msg = mainUnit.UpdateSelection (tap, true, (arg) => {
						CheckOtherDeck (tap.data.id, false, prevCardID: arg);
					});
				} else {
					ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel", "DeckFormation", "Deck_Alert_CostError", null, null,
						() => {
							OnChangeCard (tap, true);
						});
				}
				break;
			case DeckConstants.DeckMessageType.WRONG_ACC:
				ModalObject.Popup ("Layouts/Prefabs/Modal/GenericMsgBoxOk", "DeckFormation", "Deck_Alert_WrongElement");

				msg = mainUnit.UpdateSelection (tap, true, (arg) => {
					if (tap.data != null) {
						CheckOtherDeck (tap.data.id, false, prevCardID: arg);
					}
				});
				break;
			case DeckConstants.DeckMessageType.REMOVE_ALL_SUPPORTER:
				msg = mainUnit.UpdateSelection (tap, true, (arg) => {
					if (tap.data != null) {
						CheckOtherDeck (tap.data.id, false, prevCardID: arg);
					}
				});
				break;
			}

			// Only SUCCESS, possibly from a retry, plays the voice and submits, so a main-unit
			// change is saved immediately.
			if (msg != DeckConstants.DeckMessageType.SUCCESS) {
				return;
			}

			Debug.Log("DeckConstants.DeckMessageType.SUCCESS");

			if (tap.data != null) {
				Conductor.PlayVOICE(DRAVILOR.Sound.SEList.select_deck + charId.ToString("d2"));
			}
			Submit ();
		}

		/// <summary>
		/// Rebuilds pending entries from the stored deck: the edited pair every time, other pairs
		/// only when they have no entry yet, so their pending changes survive. Rebuilt entries have
		/// setId 0 and copy the main and support ids plus up to two accessory ids; a pair with
		/// accessory id 5 only gets {5}, a pair without accessories gets null.
		/// </summary>
		private void DataToChangeReset () {

			var deckData = DataStore.DeckData [SelectedDeckId];

			foreach (var data in deckData.cards) {
				if (data.id != selectedDeck.SetId && dataToChange.ContainsKey(data.id)) {
					continue;
				}

				dataToChange.Remove (data.id);

				var accOne = data.accessories != null && data.accessories.Length > 0 ? (long?)data.accessories [0].id : null;
				var accTwo = data.accessories != null && data.accessories.Length > 1 ? (long?)data.accessories [1].id : null;

				var tempAccIds = new List<long?> ();

				if (accOne != null) {
					tempAccIds.Add (accOne);
				}

				if (accTwo != null) {
					tempAccIds.Add (accTwo);
				}

				var newData  = new DeckCardData {
					setId = 0,
					deckId = deckId,
					user_card_id = data.user_card_id,
					support_user_card_id = data.support != null ? data.support.user_card_id : null,
					accessory_ids = tempAccIds.Count > 0 ? tempAccIds.ToArray() : null
				};

				dataToChange [data.id] = newData;
			}
		}

		/// <summary>
		/// Frees the id just chosen (card or accessory) from every other pair of the deck, working
		/// on dataToChange. prevCardID is the value the editor passes to its callback; 0 means no
		/// card was displaced. The reset first makes sure every pair has an entry, so the lookup
		/// below finds one.
		/// </summary>
		private void CheckOtherDeck (long id, bool isAccessory, long prevCardID = 0) {
			DataToChangeReset ();

			var deckData = DataStore.DeckData [SelectedDeckId];

			foreach (var data in deckData.cards) {
				if (data.id == selectedDeck.SetId) {
					continue;
				}

				var testData = dataToChange[data.id];

				if (!isAccessory) {
					// The other pair's current contents are captured before any branch overwrites
					// testData; the accessory ids go into a separate array.
					var userCardId = testData.user_card_id;
					var supportUserCardId = testData.support_user_card_id;
					var accIds = testData.accessory_ids == null ? null : (new List<long?> (testData.accessory_ids)).ToArray ();

					if (testData.user_card_id != null && testData.user_card_id == id) {
						// The other pair held the chosen card as its main and nothing was
						// displaced: the leader pair gets a replacement card so it is not left
						// empty, any other pair is emptied.
						if (prevCardID == 0) {
							if (data.id == leaderId) {
								// Picks, in list order, the first card that is not the empty
								// entry, not the chosen id and not a main or support card of any
								// stored pair; a card equal to prevCardID qualifies regardless.
								// With no such card the leader pair's main card becomes null.
								var cardObj = cardList.Data.FirstOrDefault (obj => {
									if (obj == null) {
										return false;
									}

									if (prevCardID == obj.id)
										return true;

									if (id == obj.id) {
										return false;
									}

									var flag = false;

									foreach (var card in deckData.cards) {
										if (card.user_card_id != null && card.user_card_id == obj.id) {
											flag = true;
										} else if (card.support.user_card_id != null && card.support.user_card_id == obj.id) {
											flag = true;
										}
									}


									if (!flag) {
										return true;
									}

									return false;
								});
								testData.setId = data.id;
								testData.user_card_id = cardObj != null ? (long?)cardObj.id : null;
								testData.support_user_card_id = null;
								testData.accessory_ids = null;
							} else {
								testData.setId = data.id;
								testData.user_card_id = null;
								testData.support_user_card_id = null;
								testData.accessory_ids = null;
							}
						} else if (supporterChangeScript.gameObject.activeSelf) {
							testData.setId = data.id;
							testData.user_card_id = null;
							testData.support_user_card_id = null;
							testData.accessory_ids = null;

							if (data.id == leaderId) {
								var cardObj = cardList.Data.FirstOrDefault (obj => {
									if (obj == null) {
										return false;
									}

									if (prevCardID == obj.id)
										return true;

									if (id == obj.id) {
										return false;
									}

									var flag = false;

									foreach (var card in deckData.cards) {
										if (card.user_card_id != null && card.user_card_id == obj.id) {
											flag = true;
										} else if (card.support.user_card_id != null && card.support.user_card_id == obj.id) {
											flag = true;
										}
									}


									if (!flag) {
										return true;
									}

									return false;
								});
								testData.setId = data.id;
								testData.user_card_id = cardObj.id;
								testData.support_user_card_id = null;
								testData.accessory_ids =  null;
							}
						} else {
							// Main mode with a displaced card swaps contents. If the edited pair P
							// holds card 10 and pair Q holds 20, choosing 20 for P gives Q's entry
							// P's pending content and P's entry Q's earlier content (card 20 with
							// Q's support and accessories); both entries get a setId so Submit
							// sends them.
							testData.setId = data.id;
							testData.user_card_id = dataToChange [selectedDeck.SetId].user_card_id;
							testData.support_user_card_id = dataToChange [selectedDeck.SetId].support_user_card_id;
							testData.accessory_ids =  dataToChange [selectedDeck.SetId].accessory_ids;

							dataToChange [selectedDeck.SetId].setId = selectedDeck.SetId;
							dataToChange [selectedDeck.SetId].user_card_id = userCardId;
							dataToChange [selectedDeck.SetId].support_user_card_id = supportUserCardId;
							dataToChange [selectedDeck.SetId].accessory_ids =  accIds;
						}
					} else if (testData.support_user_card_id != null && testData.support_user_card_id == id) {
						testData.setId = data.id;
						testData.support_user_card_id = null;
					}
				} else {
					// Removes the accessory from the other pair: {5, 8} minus 8 gives {5}, and {8}
					// becomes null. The entry is marked changed whenever its list was non-empty,
					// even if the id was not in it.
					if (testData.accessory_ids != null && testData.accessory_ids.Length > 0) {
						var tempList = testData.accessory_ids.ToList();
						tempList.Remove (id);

						testData.setId = data.id;
						testData.accessory_ids = tempList.Count != 0 ? tempList.ToArray() : null;
					}
				}
			}
		}

		/// <summary>
		/// True means the thumbnail is grayed out. In supporter mode everything is gray until the
		/// editor has a selection, the current supporter is gray, and otherwise the editor compares
		/// characters. In main mode the current main card is gray; the loop then returns at the
		/// first pair that holds id as its main card (false, so the card stays tappable and can be
		/// moved) or holds another card of the same character (true); if none does,
		/// mainUnit.CheckSameCharacter decides.
		/// </summary>
		public bool CheckCharacterCollision (long id, long? selectedCardId) {

			if (supporterChangeScript.gameObject.activeSelf) {
				if (!supporterChangeScript.IsSelected) {
					return true;
				}

				if (id == supporterChangeScript.SupportId) {
					return true;
				}

				return supporterChangeScript.CheckSameCharacter (id);
			} else {
				if (DataStore.CardData.ContainsKey (id)) {
					if (id == mainUnit.GetMainId ()) {
						return true;
					}
				}

				var deckData = DataStore.DeckData [SelectedDeckId];

				foreach (var data in deckData.cards) {
					if (data.user_card_id != null && data.user_card_id == id) {
						return false;
					}

					if (DataStore.CardData.ContainsKey (id)) {
						if (data.user_card_id != null && data.user_card_id != mainUnit.GetMainId ()) {
							if (data.MasterData ().character_id == DataStore.CardData [id].MasterData ().character_id) {
								return true;
							}
						}
					}
				}

				return mainUnit.CheckSameCharacter (id);
			}
		}

		/// <summary>
		/// Applies the same in-use and gray-out rules as the handlers in Awake to the thumbnails
		/// the active lists have created; needed after any change to the selection or to pending
		/// data.
		/// </summary>
		public void RefreshSelection () {
				cardList.GetThumblist(obj => {
					foreach(var cardPiece in obj) {
						var thumb = cardPiece as CardThumbnail;
						if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (thumb.CardId, true))) {
							thumb.SetGrayOut (CheckCharacterCollision(thumb.CardId,SelectedCardId));
						}
					}
				});
				accList.GetThumblist(obj => {
					foreach(var cardPiece in obj) {
						var thumb = cardPiece as AccessoryThumbnail;
						if(!thumb.SetCurrentyInUsed (CheckIfInUseVisual (thumb.AccessoryId, false, true)) && supporterChangeScript.isActiveAndEnabled) {
							thumb.SetGrayOut (supporterChangeScript.CheckIfSameElement (thumb.AccessoryId));
						}
					}
				});
		}

		/// <summary>
		/// Takes the DeckCardData of the active editor and stamps it with the deck id before
		/// building the request.
		/// </summary>
		public void Submit () {
			DeckCardData newDeckData = null;

			var isMain = false;

			if (supporterChangeScript.gameObject.activeSelf) {
				newDeckData = supporterChangeScript.DeckData;
				newDeckData.deckId = SelectedDeckId;
			} else {
				newDeckData = mainUnit.DeckData;
				newDeckData.deckId = SelectedDeckId;
				isMain = true;
			}

			loadingObject.SetLoading (true);

			if (!TutorialRootController.Tutee) {
				var deckCardDict = new Dictionary<long, DeckCardData> ();
				// The editor's data is sent except in main mode when a swap has already been
				// written into the edited pair's pending entry; that entry then carries the pair's
				// new content and is sent in the loop below instead.
				if (!isMain || !dataToChange.ContainsKey(selectedDeck.SetId) || dataToChange[selectedDeck.SetId].setId == 0) {
					newDeckData.deck_card_id = newDeckData.setId;
					deckCardDict.Add (newDeckData.setId, newDeckData);
				}

				if (dataToChange != null && dataToChange.Count > 0) {
					foreach (var obj in dataToChange.Values) {
						if (obj.setId == 0) {
							continue;
						}
						obj.deck_card_id = obj.setId;
						deckCardDict.Add (obj.setId, obj);
					}
				}

				var currentDeck = DataStore.DeckData [SelectedDeckId];
				// Adds each of the first three pairs not yet in the request from its stored data,
				// so the request covers those three pairs; the deck needs at least three entries
				// in cards.
				for (int i = 0; i < 3; i++) {
					var card = currentDeck.cards [i];
					if (!deckCardDict.ContainsKey (card.ID())) {
						deckCardDict.Add (card.ID (), new DeckCardData (card));
					}
				}

				// On success the deck from the response replaces the DataStore entry, loading is
				// hidden and the window pops; errors and timeouts go to the APICallBack handlers.
				DeckUpdateEntity.Put (new DeckUpdateEntity.Request (SelectedDeckId, deckCardDict.Values.ToList ()), (obj) => {
					DataStore.DeckData [obj.deck.id] = obj.deck;
					this.loadingObject.SetLoading (false);					
					SceneTransfer.GetSceneRootController<Y3.Scene.SceneRootController> (this.gameObject.scene).PopWindow ();
				}, APICallBack.Error, APICallBack.Timeout);
			} else {

				// The tutorial sends no request: it writes fixed ids into the stored deck in place
				// and pops to "SupportSet".
				var currentDeck = DataStore.DeckData [SelectedDeckId];
				var currentCard = currentDeck.cards.First (arg => {
					return arg.user_card_id == 1L && arg.user_card_id != null;
				});

				currentCard.support.user_card_id = 2;
				loadingObject.SetLoading (false);
				SceneTransfer.GetSceneRootController<SceneRootController> (this.gameObject.scene).PopWindow ("SupportSet");
			}
		}

		/// <summary>
		/// Puts the editor and the supporter list into tutorial mode and disposes the supporter
		/// long-hold popup. Each time the editor reports a data set, the tutorial step, the SP bar
		/// and the card list are updated. Finally the thumbnail whose card has the tutorial master
		/// id is highlighted through DeckRootController.ShowUI.
		/// </summary>
		private void SetupTutorial () {
			supporterChangeScript.SetupTutorial ();
			
			supporterChangeScript.AsDataSetObservable ().Subscribe (id => {
				supporterChangeScript.SetupTutorial (id);
				supporterChangeScript.UpdateSPBar ();
				cardList.SetData (DataStore.CardData.Values.ToList ());
			});
			var cardData = DataStore.CardData.Values.ToList ();

			cardListSupporter.TutorialSelectId  = 100020;
			cardListSupporter.DisplayMode = CardThumbnail.DisplayMode.Tutorial;
			cardList.SetData (cardData);
			cardListSupporter.View.SetTutorial ();
			supportLongTap.Dispose ();

			cardListSupporter.GetThumblist (obj => {

				// DataIndex is looked up in cardData, the list just given to cardList, which
				// matches only while cardList is the supporter list.
				var thumb = obj.Where (arg => {
					return cardData[arg.DataIndex].master_id == 100020;
				}).FirstOrDefault ();

				if (thumb != null) {
					SceneTransfer.GetSceneRootController<DeckRootController> (this.gameObject.scene).ShowUI (thumb.gameObject);
				}
			});

		}

		/// <summary>
		/// Leaving the page is blocked while the tutorial runs.
		/// </summary>
		public void Back () {
			if (!TutorialRootController.Tutee) {
				PageView.Controller.PopWindow ();
			}
		}
	}
}
