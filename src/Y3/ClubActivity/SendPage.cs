/*
 * Lists requests the user can post and ones already posted, loaded together and shown as
 * SendCells. A tap dispatches on the cell's state. Idle opens a confirm dialog that posts the
 * request and updates the tapped cell in place, Wait offers withdrawal, and End collects the
 * result. Withdrawal and collection both reload the whole list. Posting is refused once the posted
 * count reaches the total slot count, and running cells are ticked once a second by a looping
 * DOTween sequence that is rebuilt with each list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;
using Y3.UI;
using Y3.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Y3.ClubActivity
{
	public class SendPage : BasePage
	{
		[SerializeField]
		SendCell cellPrefab;
		/// <summary>
		/// Cell last tapped; the send dialog's success callback updates this cell, so it must still
		/// be the cell that opened the dialog.
		/// </summary>
		SendCell tapedCell = null;
		[SerializeField]
		Text maxTxt;
		[SerializeField]
		Text minTxt;
		[SerializeField]
		UILoading loading;

		protected override void Awake()
		{
			base.Awake();
			SetupScrollRect();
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
			charSerif.text = string.Empty;
			MotionUtil.InputTextById(charSerif, "依頼書を出すことができます");
			// Loads only when the list is empty, so returning to the page keeps the cells.
			if (scrollRect.Cells.Count() == 0)
				LoadAndCreate();
		}

		public void AppearMotion()
		{
		}

		void LoadAndCreate()
		{
			loading.SetLoading(true);
			Controller.LoadSendableData((a, b) =>
			{
				loading.SetLoading(false);
				requestData = new List<object>();
				// Postable requests are listed before posted ones.
				requestData.AddRange(a.ToArray());
				requestData.AddRange(b.ToArray());
				SetCell(requestData);
			});
		}

		protected override void SetCell(List<object> list)
		{
			// Drops the subscription on the old cells so each tap is handled once.
			if (tap != null)
				tap.Dispose();
			scrollRect.ResetAll();
			scrollRect.SetCell(list, cellPrefab);
			tap = scrollRect.OnTapCellObservable().Cast<BaseCell, SendCell>()
			                .Subscribe(cell => TapCellHandler(cell));

			Filtering(scrollRect);
			// Only one per-second loop runs after each rebuild.
			if (ticker != null)
				ticker.Kill();
			ticker = DOTween.Sequence();
			ticker.AppendCallback(() => { CountDown(); }).AppendInterval(1.0f).SetLoops(-1);
		}

		void CountDown()
		{
			if (!gameObject.activeInHierarchy)
				return;
			scrollRect.Cells.Cast<SendCell>()
			          .Where(c => c.State == ClubActivityConstants.ChallengeState.Run)
			          .All(c =>
			          {
				          c.CountDown();
				          return true;
			          });
		}

		void TapCellHandler(SendCell c)
		{
			tapedCell = c;
			// Taps on running cells are ignored.
			switch (tapedCell.State)
			{
				case ClubActivityConstants.ChallengeState.Idle:
					ShowSendConfirmDialog(tapedCell.Data as SendableRequestData);
					break;
				case ClubActivityConstants.ChallengeState.Wait:
					ShowCancelDialog(tapedCell.Data as SendedRequestData);
					break;
				case ClubActivityConstants.ChallengeState.End:
					ShowCompleteDialog(tapedCell);
					break;
			}
		}

		void ShowCompleteDialog(SendCell cell)
		{
			var data = cell.Data as SendedRequestData;
			// The result is fetched by the sheet id. The callback destroys the old cell, reloads
			// the list, and shows the result with the user's name and the challenger's name.
			Controller.ProcessUpdataSendedRequest(data.user_activity_request_sheet_id, obj =>
			{
				Destroy(cell.gameObject);
				var completeCell = Instantiate(cellPrefab);
				completeCell.SetReward(obj.ordered_activity_request_sheet);
				LoadAndCreate();
				ShowCompleteDialog(UserManager.IData.Username.Value, data.challenger_name, obj.result);
			});
		}

		void ShowCancelDialog(SendedRequestData data)
		{
			ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel",
			                  TextData.IDs.Confirm.ConvertToString(), TextData.IDs.Cl_Confirm_Delete.ConvertToString(), TextData.IDs.Ok.ConvertToString(),
			                  TextData.IDs.Cancel.ConvertToString(),
			                  () => Controller.ProcessDeleteSendedRequest(data.id, LoadAndCreate));
		}

		void ShowSendConfirmDialog(SendableRequestData data)
		{
			// Example: with 3 total slots and 3 already posted, a warning naming the slot count
			// appears instead of the dialog.
			if (Controller.SendedCount >= Controller.TotalSlots)
			{
				ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOk",
				                  TextData.IDs.Cl_Warning_Send_Title.ConvertToString(),
				                  TextData.Format(TextData.IDs.Cl_Warning_Send_MSG, Controller.TotalSlots),
				                  TextData.IDs.Ok.ConvertToString());
				return;
			}

			var model = new ContentsDialogData()
			{
				Title = TextData.IDs.Cl_Activity_Request.ConvertToString(),
				TopText = string.Empty,
				BottomText = string.Empty,
				Contents = cellPrefab,
			};
			var dialog = new ModalObject("Layouts/Prefabs/Modal/ConfirmContents");
			dialog.OnInit((component, OnSuccess, OnFailure) =>
			{
				var confirmDlg = component["base"].FetchComponent<ConfirmContentsDialog>();
				confirmDlg.SetData(model);
				var cell = confirmDlg.GetComponentInChildren<SendCell>();
				cell.SetData(data);
				// The preview hides its send button, because the dialog's own confirm button does
				// the posting.
				cell.sendButton.gameObject.SetActive(false);
			})
			          .OnSuccess(_ =>
			          {
				          Controller.ProcessSendRequest(data.id, res =>
				          {
					          // The server reply replaces the tapped cell's data, which switches
					          // it to the posted view without a full reload.
					          tapedCell.SetData(res);
				          });
			          })
			          .ShowPopup();
		}

	}
}
