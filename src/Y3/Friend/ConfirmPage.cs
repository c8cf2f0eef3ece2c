/*
 * Shows one searched user as a FriendCell and reports taps: a tap on the cell body emits on the
 * inherited profile stream, and a tap on the request button emits on the request stream. Each time
 * the page appears it replaces the previous cell. The request button is enabled only when the user
 * has friend room, the local player has friend room, and the user isn't already a friend.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Scene;
using DRAVILOR.Friend;

namespace Y3.Friend
{
	public class ConfirmPage : BasePage
	{
		private Subject<UserInfoData> onRequestObserver = new Subject<UserInfoData>();

		[SerializeField]
		private RectTransform viewContainer;

		public IObservable<UserInfoData> AsRequestObserver()
		{
			return onRequestObserver.AsObservable();
		}

		public override void OnAppearWindow(object data)
		{
			SetData((ConfirmPageData)data);
		}

		private void SetData(ConfirmPageData d)
		{
			//前回ページ表示分を破棄する
			FriendCell[] oldInstance = this.viewContainer.GetComponentsInChildren<FriendCell>();
			foreach (FriendCell old in oldInstance)
			{
				GameObject.Destroy(old.gameObject);
			}

			//プロファイルセットアップ
			FriendCell c = UnityEngine.Object.Instantiate(d.Prefab, this.viewContainer, false) as FriendCell;
			c.SetData(d.UserData);
			c.SetMenuType(SceneTransfer.GetSceneRootController<FriendRootController>(gameObject.scene).CurrentMenuType);

			c.HitArea.OnClickAsObservable().Subscribe(
				_ =>
				{
					onProfileObserver.OnNext(d.UserData);
				});

			c.RequestButton.interactable = d.UserData.fellowship_count < d.UserData.MaxFriend;
			
			var root = SceneTransfer.GetSceneRootController<FriendRootController>(gameObject.scene);
			if(root.CurrentFriend >= root.FriendCapacity)
			{
				var b = c.RequestButton;
				if (b.interactable)
					b.interactable = false;
			}

			c.RequestButton.interactable = c.RequestButton.interactable && !d.IsFriend;
			// A disabled button gets no click handler, so nothing is emitted on the request stream
			// for it.
			if(!c.RequestButton.interactable)
			{
				return;
			}

			c.RequestButton
			.OnClickAsObservable()
			.Subscribe(_ =>
			{
				onRequestObserver.OnNext(d.UserData);
			})
			.AddTo(this);
		}
	}
}
