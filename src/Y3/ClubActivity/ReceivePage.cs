/*
 * Lists club activity work the user can take on: their own slots already in use and requests
 * posted by friends, merged into one scrolling list. Tapping a cell dispatches on its state. An
 * idle request is locked on the server and opens a card picker where two cards are chosen before a
 * challenge is sent. A running slot offers a paid quick finish, and an ended one collects its
 * result. Server replies end in LoadAndCreate, which refetches both lists and rebuilds every cell,
 * while a one-second looping DOTween sequence ticks running cells.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;
using Y3.UI;
using Y3.Utils;
using Y3.View.Thumb;
using DRAVILOR.ClubActivity;

namespace Y3.ClubActivity
{
	public class ReceivePage : BasePage
	{
		[SerializeField]
		CardList cardList;
		[SerializeField]
		ReceiveCell cellPrefab;
		[SerializeField]
		QuickFinishConfirmView quickConfPrefab;
		[SerializeField]
		Button selectBtn;
		[SerializeField]
		Button cancelBtn;
		[SerializeField]
		UILoading loading;
		[SerializeField]
		RectTransform common;

		/// <summary>
		/// Cell most recently tapped; the card picker, challenge request and quick finish all act
		/// on it, so TapCellHandler must set it before any of them run.
		/// </summary>
		ReceiveCell tapedCell = null;
		/// <summary>
		/// The two picked cards, where null marks an empty place; index 0 is sent as the primary
		/// card and index 1 as the secondary.
		/// </summary>
		List<BaseThumbnailListController<CardData>.TapObject> selectedCard;
		/// <summary>
		/// Place in selectedCard the next accepted tap writes to; it alternates 0, 1, 0, so a third
		/// pick replaces the oldest one.
		/// </summary>
		int selectIndex;
		/// <summary>
		/// Own slots with nothing running; the first one receives the next challenge.
		/// </summary>
		ClubActivityData[] emptySlots;
		ClubActivityData[] busySlots;
		ClubActivityRequestData[] friendRequests;

		protected override void Awake()
		{
			base.Awake();
			SetupScrollRect();
			SetupCardList();
		}

		void SetupCardList()
		{
			// Pre-filled with two nulls so both places can be read and written by index.
			selectedCard = new List<BaseThumbnailListController<CardData>.TapObject>(2) { null, null };
			cardList
				.AsTapThumbnailObservable()
				.Subscribe(x =>
				{
					// Cards already placed in any of the user's own slots can't be picked.
					if (cardList.busyIds.Contains(x.data.id))
						return;
					foreach (var c in selectedCard)
					{
						if (c == null)
							continue;
						if (c.data.id == x.data.id)
							return;
						// Rejects a card whose character matches either current pick, including
						// the one about to be replaced, and explains why in a message box.
						if (c.data.MasterData().character_id == x.data.MasterData().character_id)
						{
							ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOk",
								TextData.IDs.Confirm.ConvertToString(), "同じキャラクターは選択できません", TextData.IDs.Ok.ConvertToString());
							return;
						}
					}
					// Unhighlights the pick being replaced; the thumb check skips thumbnails that
					// no longer exist.
					if (selectedCard[selectIndex] != null && selectedCard[selectIndex].thumb)
						selectedCard[selectIndex].thumb.GetComponentInChildren<CardHighlight>().SetSelect(false);
					x.thumb.GetComponentInChildren<CardHighlight>().SetSelect(true);
					selectedCard[selectIndex] = x;
					// Example: picking A then B fills places 0 and 1 and leaves selectIndex at 0,
					// so a third card C replaces A.
					selectIndex = (selectIndex += 1) % 2;
					// Confirm is enabled only while both places hold a card.
					selectBtn.interactable = selectedCard[0] != null && selectedCard[1] != null;
				});

			selectBtn.onClick.AddListener(OnSelectCard);
			cancelBtn.onClick.AddListener(OnCancelCard);
		}

		void OnSelectCard()
		{
			if (selectedCard[0] == null || selectedCard[1] == null)
				return;
			// Marks the cell as running and shows both cards on it before the server replies.
			tapedCell.SetChallengeState(ClubActivityConstants.ChallengeState.Run);
			tapedCell.SetCardData(selectedCard[0].data, selectedCard[1].data);
			DissmissCardList();

			var data = (ClubActivityRequestData)tapedCell.Data;
			var reqData = new ChallengeEntity.ChallengeBody();
			reqData.activity_request_id = data.id;
			reqData.activity_slot = new ChallengeEntity.ActivityPairData();
			reqData.activity_slot.primary_user_card_id = (int)selectedCard[0].data.id;
			reqData.activity_slot.secondary_user_card_id = (int)selectedCard[1].data.id;
			// LockRequest opens the picker only when at least one empty slot exists, so the first
			// one is used here.
			reqData.activity_slot.id = emptySlots.FirstOrDefault().id;
			Controller.ProcessChallenge(reqData, x => LoadAndCreate());
		}

		void OnCancelCard()
		{
			DissmissCardList();
			// Cancelling returns the cell from Wait to Idle.
			tapedCell.SetChallengeState(ClubActivityConstants.ChallengeState.Idle);
		}

		void SetupScrollRect()
		{
			var setting = new LayoutGroupData(LayoutGroupType.Vertical, 20);
			setting.Setpadding(20, 20);
			scrollRect.Setup(setting);
			scrollRect.GetComponent<ScrollRect>().SetupPlaceHolder();
		}

		public override void OnAppearWindow(object data)
		{
			base.OnAppearWindow(data);
			cardList.gameObject.SetActive(false);
			charSerif.text = string.Empty;
			MotionUtil.InputTextById(charSerif, "他のユーザーが出した依頼書にチャレンジできます");
			// Data is fetched only when the list is empty, so coming back to the page keeps the
			// existing cells.
			if (scrollRect.Cells.Count() < 1)
				LoadAndCreate();
		}

		public override void OnDissapearWindow()
		{
			cardList.gameObject.SetActive(false);
		}

		public void AppearMotion()
		{
		}

		void LoadAndCreate()
		{
			loading.SetLoading(true);
			Controller.LoadReceivableData((mySlots, friendRequest) =>
			{
				loading.SetLoading(false);
				// Own slots are split into unused ones, kept for new challenges, and ones in use,
				// which are listed.
				emptySlots = ClubActivityData.GetUnusedSlots(mySlots);
				busySlots = ClubActivityData.GetInusingSlots(mySlots);
				friendRequests = friendRequest.ToArray();
				requestData = new List<object>();
				// Own in-use slots come first in the list, followed by friends' requests.
				requestData.AddRange(busySlots);
				requestData.AddRange(friendRequests);
				cardList.busyIds = new List<long>();
				// Both card ids of every own slot are marked busy for the card picker.
				mySlots.ForEach(arg =>
				{
					cardList.busyIds.Add(arg.primary_user_card_id);
					cardList.busyIds.Add(arg.secondary_user_card_id);
				});
				SetCell(requestData);
			});
		}

		/// <summary>
		/// Returns requestData for All. Complete keeps in-use slots whose state is End, UnComplete
		/// lists all in-use slots and then all friend requests, and any other filter gives an empty
		/// list.
		/// </summary>
		List<object> Filtering(List<object> original)
		{
			if (filterType == FilterType.All)
				return requestData;
			var list = new List<object>();
			if (filterType == FilterType.Complete)
			{
				list.AddRange(busySlots.Where(i => i.GetState() == ClubActivityConstants.ChallengeState.End).Cast<object>());
			}
			if (filterType == FilterType.UnComplete)
			{
				list.AddRange(busySlots);
				list.AddRange(friendRequests);
			}
			return list;
		}

		protected override void SetCell(List<object> list)
		{
			// Drops the tap subscription on the old cells before they are cleared, so each tap is
			// handled once.
			if (tap != null)
				tap.Dispose();
			scrollRect.ResetAll();
			scrollRect.SetCell(list, cellPrefab);
			tap = scrollRect.OnTapCellObservable().Cast<BaseCell, ReceiveCell>()
			                .Subscribe(x => TapCellHandler(x));

			Filtering(scrollRect);
			// Kills the previous ticker so only one per-second loop runs after each rebuild.
			if (ticker != null)
				ticker.Kill();
			ticker = DOTween.Sequence();
			// SetLoops(-1) repeats the callback and its one-second wait until the sequence is
			// killed.
			ticker.AppendCallback(() => { CountDown(); }).AppendInterval(1.0f).SetLoops(-1);
		}

		void CountDown()
		{
			// Ticks are skipped while the page is hidden, but the sequence keeps running.
			if (!gameObject.activeInHierarchy)
				return;
			// All with a predicate that always returns true visits every running cell, serving as
			// a loop.
			scrollRect.Cells.Cast<ReceiveCell>()
			          .Where(c => c.State == ClubActivityConstants.ChallengeState.Run)
			          .All(c =>
			          {
				c.CountDown();
				return true;
			});
		}

		void TapCellHandler(ReceiveCell d)
		{
			tapedCell = d;
			// Cells in Wait are in the card picker, and their taps are ignored.
			switch(tapedCell.State)
			{
				case ClubActivityConstants.ChallengeState.Idle:
					LockRequest(tapedCell.Data as ClubActivityRequestData);
					break;
				case ClubActivityConstants.ChallengeState.Run:
					ShowQuickFinishDialog(tapedCell.Data as ClubActivityData);
					break;
				case ClubActivityConstants.ChallengeState.End:
					ShowCompleteDialog(tapedCell);
					break;
			}
		}

		void ShowCompleteDialog(ReceiveCell cell)
		{
			var data = cell.Data as ClubActivityData;
			// Cards are looked up before the request so their character ids are at hand in the
			// callback, after the reload has started.
			var cardA = DataStore.GetCardData(data.primary_user_card_id);
			var cardB = DataStore.GetCardData(data.secondary_user_card_id);
			Controller.ProcessChallengeResult(data, x =>
			{
				Destroy(cell.gameObject);
				var completeCell = Instantiate(cellPrefab);
				completeCell.SetReward(data);
				LoadAndCreate();
				ShowCompleteDialog(data.owner_name, UserManager.IData.Username.Value, x, cardA.MasterData().character_id, cardB.MasterData().character_id);
			});
		}

		void LockRequest(ClubActivityRequestData d)
		{
			// Without a free slot no challenge can start; the warning includes the total slot
			// count.
			if (emptySlots == null || emptySlots.Length < 1)
			{
				ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOk",
					TextData.IDs.Cl_Warning_Recieve_Title.ConvertToString(),
					TextData.Format(TextData.IDs.Cl_Warning_Recieve_MSG, Controller.TotalSlots),
					TextData.IDs.Ok.ConvertToString());
				return;
			}
			// The server lock must succeed before cards can be picked; otherwise a locked-request
			// message is shown.
			Controller.ProcessRequestLock(d, successLock =>
			{
				if (successLock)
					ShowCardList(d);
				else
				{
					ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOk",
						TextData.IDs.Fail.ConvertToString(), TextData.IDs.Cl_Warning_Locked.ConvertToString(), TextData.IDs.Ok.ConvertToString());
				}
			});
		}

		void ScrollToTapedcell(Transform tapedCell)
		{
			var scroll = scrollRect.GetComponent<ScrollRect>();
			if (tapedCell)
			{
				// Unrestricted lets the content move past its bounds, and the tween moves it to
				// 200 above the cell's negated local y after a 0.3 second delay.
				scroll.movementType = ScrollRect.MovementType.Unrestricted;
				scroll.content.DOLocalMoveY(-tapedCell.localPosition.y+200, 0.3f).SetDelay(0.3f);
			}
			else
				scroll.movementType = ScrollRect.MovementType.Elastic;
		}

		/// <summary>
		/// Undoes ShowCardList by restoring scrolling, hiding the picker, showing filter, order and
		/// both tabs, and moving the page back to y 15.
		/// </summary>
		void DissmissCardList()
		{
			ScrollToTapedcell(null);
			cardList.gameObject.SetActive(false);
			filterBtn.gameObject.SetActive(true);
			orderBtn.gameObject.SetActive(true);
			tab1.gameObject.SetActive(true);
			tab2.gameObject.SetActive(true);
			GetComponent<RectTransform>().DOLocalMoveY(15, 0.3f);
		}

		void ShowCardList(ClubActivityRequestData d)
		{
			// Resets the picks so every opened picker starts empty at place 0.
			selectIndex = 0;
			selectedCard[0] = selectedCard[1] = null;
			filterBtn.gameObject.SetActive(false);
			orderBtn.gameObject.SetActive(false);
			tab1.gameObject.SetActive(false);
			tab2.gameObject.SetActive(false);
			GetComponent<RectTransform>().DOLocalMoveY(60, 0.3f);
			ScrollToTapedcell(tapedCell.transform);
			tapedCell.SetChallengeState(ClubActivityConstants.ChallengeState.Wait);
			cardList.gameObject.SetActive(true);
			// All owned cards are offered; busy ones are refused only when tapped.
			cardList.SetData(new List<CardData>(DataStore.CardData.Values));
			selectBtn.interactable = false;
		}

		void ShowQuickFinishDialog(ClubActivityData data)
		{
			var model = new ContentsDialogData()
			{
				Title = TextData.IDs.Cl_QuickFinish_Title.ConvertToString(),
				TopText = string.Empty,
				BottomText = string.Empty
			};
			var view = Instantiate(quickConfPrefab);
			// The message names the billing item with a count of 1, and the user's current billing
			// points are shown with thousands separators.
			view.msgTxt.text = TextData.Format(TextData.IDs.Cl_QuickFinish_MSG, TextData.IDs.BillingItem.ConvertToString(), 1);
			view.numItemTxt.text = UserManager.IData.GetDisplayBillingPoint().ToString("N0");
			// A copy of the tapped cell is shown in the dialog 100 units above center, with its
			// quick complete button hidden.
			var cell = (ReceiveCell)Instantiate(cellPrefab, view.transform, false);
			cell.quickCompleteButton.gameObject.SetActive(false);
			cell.SetData(data);
			cell.transform.localPosition = Vector3.up*100;
			var dialog = new ModalObject("Layouts/Prefabs/Modal/ConfirmContents");
			dialog.OnInit((component, OnSuccess, OnFailure) =>
			{
				var confirmDlg = component["base"].FetchComponent<ConfirmContentsDialog>();
				confirmDlg.IsBlackMode = true;
				confirmDlg.SetData(model);
				// The view is moved into the dialog only once the modal's components exist.
				view.transform.SetParent(confirmDlg.transform);
				view.transform.localPosition = Vector3.zero;
				view.transform.localScale = Vector3.one;
				confirmDlg.GreenButton.GetComponentInChildren<Text>().text = TextData.IDs.Cl_QuickFinish_OK.ConvertToString();
				confirmDlg.GetComponent<RectTransform>().sizeDelta = new Vector2(1200, 760);
			})
			          .OnSuccess(_ =>
			          {
				          // After the quick finish succeeds, the result is collected as for an
				          // ended cell.
				          Controller.ProcessQuickFinish(data, ()=>ShowCompleteDialog(tapedCell));
			          })
			          .ShowPopup();
		}

	}
}
