/*
 * Scene root for the friend screens. It keeps friends, keyed by user id, and pending requests,
 * keyed by request id, in memory, and wraps the server calls that load and change them. The load
 * methods return the cache when asked to and when it is present; otherwise they fetch and replace
 * it. Accept and delete update the caches after the server succeeds, then call back. Errors and
 * timeouts go to the inherited handlers, except in user search, which shows its own dialog for one
 * error code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Y3.Data;
using Y3.Scene;
using DRAVILOR.Friend;

namespace Y3.Friend
{
	public class FriendRootController : GlobalNavSceneRootController
	{
		private Dictionary<string, UserInfoData> friendCache;
		/// <summary>
		/// Filled by LoadFellowRequests and keyed by the request id as a string.
		/// </summary>
		private Dictionary<string, FellowRequestData> requestCahce;

		/// <summary>
		/// 対象のメニューを決定する
		/// </summary>
		private FriendConstants.Menu currentMenuType;
		public FriendConstants.Menu CurrentMenuType
		{
			set { currentMenuType = value; }
			get { return currentMenuType; }
		}

		private int friendCapacity = 0;

		public int FriendCapacity
		{
			get
			{
				// Re-reads the player's MaxFriend on every access and stores it in friendCapacity
				// as it goes.
				return friendCapacity = UserManager.IData.MaxFriend.Value;
			}
		}

		public int CurrentFriend
		{
			// Counts the cached friends, so LoadMyFriends must have filled the cache first.
			get { return friendCache.Count; }
		}

		private void Start()
		{
			// In any scene other than FriendScene, StartScene is loaded additively.
			if (gameObject.scene.name == "App/Scenes/Friend/FriendScene") return;

			SceneTransfer.LoadSceneAdditive("App/Scenes/StartScene", null, null, true, false, true);
		}

		internal void LoadMyFriends(Action<Dictionary<string, UserInfoData>> onSuccess, bool useCache = true)
		{
			// Passing useCache false forces a fetch, which replaces the cache, so later calls see
			// fresh data.
			if (useCache && friendCache != null)
			{
				onSuccess(friendCache);
				return;
			}

			FriendEntity.Get(obj =>
			{
				friendCache = obj.fellowships;
				onSuccess(friendCache = obj.fellowships);
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void SearchUser(string userId, Action<UserInfoData> onSuccess)
		{
			UserInfoEntity.Request request = new UserInfoEntity.Request(userId);

			// Only the found user is passed on; failures go to SearchUserError.
			UserInfoEntity.Get(request, data =>
			{
				onSuccess(data.user);
			}, SearchUserError);
		}

		internal void SendFelloeRequest(string id, Action onSuccess)
		{
			SendFellowRequestEntity.Request param = new SendFellowRequestEntity.Request(id);
			// The response body is ignored and neither cache changes; onSuccess runs only when the
			// post succeeds.
			SendFellowRequestEntity.Post(param, obj =>
			{
				onSuccess();
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void LoadFellowRequests(Action<Dictionary<string, FellowRequestData>> onSuccess, bool useCache = true)
		{
			if (useCache && requestCahce != null)
			{
				onSuccess(requestCahce);
				return;
			}

			FellowRequestEntity.Get(res =>
			{
				requestCahce = res.fellow_requests;
				onSuccess(requestCahce);
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void AcceptFellowRequest(long id, Action<FellowRequestData> onSuccess)
		{
			var req = new UpdateFellowRequestEntity.Request(id, FellowRequestStatus.ACCEPTED);
			UpdateFellowRequestEntity.Put(req, res =>
			{
				// Both caches must be loaded. Friends are keyed by user id (Dictionary.Add throws if
				// that user is already present), requests by request id.
				friendCache.Add(res.fellow_request.from_user.ToString(), res.fellow_request.from_user);
				requestCahce.Remove(res.fellow_request.id.ToString());
				onSuccess(res.fellow_request);
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void RejectFellowRequest(long id, Action<FellowRequestData> onSuccess)
		{
			var req = new UpdateFellowRequestEntity.Request(id, FellowRequestStatus.REJECTED);
			UpdateFellowRequestEntity.Put(req, res =>
			{
				// The caller takes the request out of the cached requests (RemoveFellowRequest).
				onSuccess(res.fellow_request);
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void DeleteFriend(string userId, Action onSuccess)
		{
			var req = new DeleteFriendEntity.Request(userId);
			DeleteFriendEntity.Delete(req, obj =>
			{
				// Removes by user id; Dictionary.Remove ignores a key that is missing.
				friendCache.Remove(userId);
				onSuccess();
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		/// <summary>
		/// ユーザ検索時にエラーが出た時の処理を行う
		/// </summary>
		/// <param name="error"></param>
		private void SearchUserError(biscuit.Network.APIClient.ErrorInfo error)
		{
			switch (error.errorCode)
			{
				// Error code "A0201" gets an OK dialog with the invite title and the not-found
				// message; every other code falls back to the common handler.
				case "A0201":
					ModalObject.Popup(
						"Layouts/Prefabs/Modal/GenericMsgBoxOk",
						Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Fr_Title_Invite),
						Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Fr_ID_Not_Found),
						Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Close));
					break;

				default:
					ApiErrorCallback(error);
					break;
			}
		}

		internal bool IsFriend(string userId)
		{
			// Needs the friend cache loaded; ids must match the string keys LoadMyFriends stored.
			return friendCache.ContainsKey(userId);
		}
	}
}
