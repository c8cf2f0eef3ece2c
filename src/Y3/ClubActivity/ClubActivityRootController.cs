/*
 * Scene root for club activity that holds API results, keeps the sent and received tab count
 * strings the pages subscribe to, and wraps each club activity API call. Requests that need two
 * calls chain them: the second starts only from the first's success callback, and the caller's
 * callback runs after both. Every call passes ApiErrorCallback and ApiTimeoutCallback as its
 * failure handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Y3.Data;
using Y3.Scene;
using biscuit.Utils;
using System;
using UniRx;
using DRAVILOR.ClubActivity;
using static biscuit.Network.APIClient;

namespace Y3.ClubActivity
{
	public class ClubActivityRootController : GlobalNavSceneRootController
	{

		[SerializeField]
		SendPage sendPage;

		[SerializeField]
		ReceivePage receivePage;

		#region APIResult

		[SerializeField]
		private Dictionary<string, ClubActivityData> activity_slots;
		[SerializeField]
		private Dictionary<string, ClubActivityRequestData> club_activity_requests;

		public Dictionary<string, ClubActivityData> ActivitySlots
		{
			get
			{
				return activity_slots;
			}
		}

		/// <summary>
		/// Slot keys are id strings, so the int is converted; an id with no entry throws
		/// KeyNotFoundException.
		/// </summary>
		public ClubActivityData GetClubActivityData(int id)
		{
			return activity_slots[id.ToString()];
		}

		public Dictionary<string, ClubActivityRequestData> ClubActivityRequests
		{
			get
			{
				return club_activity_requests;
			}
		}

		public ClubActivityRequestData GetActivityRequestyData(int id)
		{
			return club_activity_requests[id.ToString()];
		}

		#endregion

		#region ViewData

		int sendedCount = 0;

		public ReactiveProperty<string> SendedTabCount = new ReactiveProperty<string>(string.Empty);

		/// <summary>
		/// The setter writes the tab string before the backing field; with TotalSlots 3, setting 2
		/// gives "2/3".
		/// </summary>
		public int SendedCount
		{
			get
			{
				return sendedCount;
			}
			private set
			{
				SendedTabCount.Value = value + "/" + TotalSlots;
				sendedCount = value;
			}
		}

		int recievedCount = 0;

		public ReactiveProperty<string> RecievedTabCount = new ReactiveProperty<string>(string.Empty);

		public int RecievedCount
		{
			get
			{
				return recievedCount;
			}
			private set
			{
				RecievedTabCount.Value = value + "/" + TotalSlots;
				recievedCount = value;
			}
		}

		public int TotalSlots { get; private set; }

		#endregion

		/// <summary>
		/// TotalSlots is fixed at 3 here; when the scene name differs from the home scene path, the
		/// start scene is loaded instead.
		/// </summary>
		void Start()
		{
			TotalSlots = 3;
			if (gameObject.scene.name != "App/Scenes/HomeScene")
			{
				SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
            }
		}

		internal override void OnLoaded(object data = null)
		{
			base.OnLoaded(data);

			// Send is the default when data is null, and in that case neither page's initial flag
			// is set here.
			var activity = ClubActivityConstants.Activity.Send;
			if (data != null)
			{
				try
				{
					var viewName = data.ToString();
					viewName = viewName.Substring(0, 1).ToUpper() + viewName.Substring(1).ToLower();
					// Data must be a numeric string cast to Activity; an empty or non-numeric
					// value throws, is logged as a warning, and leaves both pages' flags
					// unchanged.
					activity = (ClubActivityConstants.Activity)int.Parse(data.ToString());
					bool isSend = activity == ClubActivityConstants.Activity.Send;
					sendPage.SetIsIntialView(isSend);
					receivePage.SetIsIntialView(!isSend);
				}
				catch (Exception e)
				{
					Debug.LogWarning(e);
				}
			}
		}

		#region Request

		/// <summary>
		/// Fetches sendable sheets, then sent sheets; SendedCount is taken from the latter before
		/// both lists go to onSuccess.
		/// </summary>
		internal void LoadSendableData(Action<List<SendableRequestData>, List<SendedRequestData>> onSuccess)
		{
			SendableRequestEntity.Get(
			sendable =>
			{
				SendedRequestEntity.Get(sended =>
				{
					var sendedRequestData = sended as SendedRequestEntity;
					var sendableData = sendable as SendableRequestEntity;
					SendedCount = sendedRequestData.ordered_activity_request_sheets.Values.Count;


					onSuccess.Invoke(sendableData.activity_request_sheets.Values.ToList(), sendedRequestData.ordered_activity_request_sheets.Values.ToList());
				}, ApiErrorCallback, ApiTimeoutCallback);
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void LoadReceivableData(Action<List<ClubActivityData>, List<ClubActivityRequestData>> onSuccess)
		{
			SlotEntity.Get(
				slot =>
				{
					var slotData = slot as SlotEntity;
					// The shown count is total slots minus unused ones; for example, 3 total and 1
					// unused gives "2/3". It writes RecievedTabCount directly, leaving
					// RecievedCount unchanged.
					var showSlots = TotalSlots - ClubActivityData.GetUnusedSlots(slotData.activity_slots.Values.ToList()).Length;
					RecievedTabCount.Value = showSlots + "/" + TotalSlots;

					ReceivableRequestEntity.Get(order =>
					{
						var receivedRequestData = order as ReceivableRequestEntity;

						onSuccess.Invoke(slotData.activity_slots.Values.ToList(), receivedRequestData.activity_requests.Values.ToList());

					}, ApiErrorCallback, ApiTimeoutCallback);
				}, ApiErrorCallback, ApiTimeoutCallback);
		}

		public void ProcessSendedRequest(Action onSuccess)
		{
			SendedRequestEntity.Get(
				data =>
				{
					onSuccess.Invoke();
				}, ApiErrorCallback, ApiTimeoutCallback);
		}

		public void ProcessSendRequest(long id, Action<SendedRequestData> onSuccess)
		{
			SendRequestEntity.Post(new SendRequestEntity.Request(id),
				data =>
				{
					var sendRequestData = data as SendRequestEntity;
					// Each successful send adds one, which also refreshes the sent tab string.
					SendedCount += 1;
					onSuccess.Invoke(sendRequestData.ordered_activity_request_sheet);
				}, ApiErrorCallback, ApiTimeoutCallback);
		}

		public void ProcessDeleteSendedRequest(long id, Action onSuccess)
		{
			DeleteSendedRequestEntity.Delete(new DeleteSendedRequestEntity.Request(id),
				entity =>
				{
					onSuccess.Invoke();
				}, ApiErrorCallback, ApiTimeoutCallback);
		}

		public void ProcessUpdataSendedRequest(long id, Action<UpdataSendedRequestEntity> onSuccess)
		{
			// The typed response entity is passed straight through to onSuccess.
			UpdataSendedRequestEntity.Put(new UpdataSendedRequestEntity.Request(id), onSuccess, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void ProcessRequestLock(ClubActivityRequestData data, Action<bool> onSuccess)
		{
			var requestData = new ReceivableRequestLockEntity.Request();
			requestData.activity_request_id = data.id;
		    ReceivableRequestLockEntity.Post(requestData,
		        response =>
		        {
		            var result = response as ReceivableRequestLockEntity;
		            // Only the locked flag from the response reaches the caller.
		            onSuccess.Invoke(result.locked);
		        }, ApiErrorCallback, ApiTimeoutCallback
		    );
		}

		internal void ProcessChallenge(ChallengeEntity.ChallengeBody challengeData, Action<ResponceData> onSuccess)
		{
			var requestData = new ChallengeEntity.Request();
			requestData.challenge = challengeData;
			ChallengeEntity.Post(requestData,
				response =>
				{
					var result = response as ChallengeEntity;
					onSuccess.Invoke(result.challenge);
				}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void ProcessChallengeResult(ClubActivityData data, Action<ResultData> onSuccess)
		{
			var requestData = new ChallengeResultEntity.Request();
			// The result is requested by the challenge id stored on the activity data.
			requestData.activity_challenge_id = data.challenge_id;
			ChallengeResultEntity.Post(requestData,
				response =>
				{
					var result = response as ChallengeResultEntity;
					onSuccess.Invoke(result.result);
				}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void ProcessQuickFinish(ClubActivityData data, Action onSuccess)
		{
			ChallengeTransactionCreateEntity.Post(new ChallengeTransactionCreateEntity.Request(data.challenge_id),
				transaction =>
				{
					// The update call needs both ids from the created transaction, so it runs
					// inside the create callback.
					ChallengeTransactionUpdateEntity.Put(new ChallengeTransactionUpdateEntity.Request(transaction.transaction.challenge_id, transaction.transaction.id),
						a =>
						{
							onSuccess.Invoke();
						}, ApiErrorCallback, ApiTimeoutCallback);
				}, ApiErrorCallback, ApiTimeoutCallback);
		}

		#endregion
	}
}
