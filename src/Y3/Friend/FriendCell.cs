/*
 * List cell for one user. Awake hides all three action buttons and the hit area and sets their
 * labels. SetData fills the texts and rebuilds the leader and support card thumbnails. SetMenuType
 * reveals the hit area plus either the approve and reject buttons or the request button. Once the
 * cell's scene is loaded, SetData also decides whether approval is allowed, using friend counts
 * read through the scene's FriendRootController.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using static DRAVILOR.UI.RecycleScrollView;
using Y3.Scene;
using Y3.Utils;
using UniRx;
using UnityEngine.SceneManagement;
using DRAVILOR.Friend;

namespace Y3.Friend
{
	public class FriendCell : BaseItem<UserInfoData>
	{
		[SerializeField]
		private Text nickname;

		[SerializeField]
		private Text comment;

		[SerializeField]
		private Text accessed;

		[SerializeField]
		private Text level;

		[SerializeField]
		private RectTransform mainCardContainer;

		[SerializeField]
		private RectTransform subCardContainer;

		#region Button

		[SerializeField]
		private Button hitArea;
		public Button HitArea
		{
			get { return hitArea; }
		}

		/// <summary>
		/// 承認ボタン
		/// </summary>
		[SerializeField]
		private Button approvalButton;
		/// <summary>
		/// 承認ボタン
		/// </summary>
		public Button ApprovalButton
		{
			get { return approvalButton; }
		}

		/// <summary>
		/// 却下ボタン
		/// </summary>
		[SerializeField]
		private Button rejectButton;
		/// <summary>
		/// 却下ボタン
		/// </summary>
		public Button RejectButton
		{
			get { return rejectButton; }
		}

		/// <summary>
		/// リクエストボタン
		/// </summary>
		[SerializeField]
		private Button requestButton;
		/// <summary>
		/// リクエストボタン
		/// </summary>
		public Button RequestButton
		{
			get { return requestButton; }
		}
		#endregion

		private Button[] buttons;

		private void Awake()
		{
			// Grouped so that Awake can hide all three; SetMenuType later shows the ones its menu
			// needs.
			buttons = new[] { approvalButton, rejectButton, requestButton };
			foreach (Button b in buttons)
			{
				b.gameObject.SetActive(false);
			}

			var approval = ConvertUtil.ConvertToString(Y3.Utils.TextData.IDs.Fr_UI_Approval);
			// Splits the localized approval label into its first four characters and the next two
			// on a second line, with a smaller font and tighter spacing; the text needs at least
			// six characters or Substring throws.
			var stringA = approval.Substring(0, 4);
			var stringB = approval.Substring(4, 2);

			var text = approvalButton.GetComponentInChildren<Text>(true);
			text.fontSize = 32;
			text.lineSpacing = 0.5f;
			text.text = string.Format("{0}\n{1}", stringA, stringB);

			hitArea.gameObject.SetActive(false);

			rejectButton.GetComponentInChildren<Text>(true).text = ConvertUtil.ConvertToString(Y3.Utils.TextData.IDs.Fr_UI_Reject);
			requestButton.GetComponentInChildren<Text>(true).text = ConvertUtil.ConvertToString(Y3.Utils.TextData.IDs.Fr_UI_Send);
		}

		public override void SetData(UserInfoData d)
		{
			nickname.text = d.nickname;
			// A null comment becomes empty before it is limited to 15 characters.
			comment.text = StringUtil.LimitString(d.comment == null ? string.Empty : d.comment, 15);
			accessed.text = TimeUtil.ConvertLastLoginUnixTime(d.accessed_at);
			level.text = d.level.ToString();

			// Destroys thumbnails left by an earlier SetData so a reused cell doesn't stack cards;
			// Destroy completes later in the frame.
			var mains = mainCardContainer.GetComponentsInChildren<CardThumbnail>();
			foreach (var main in mains)
			{
				Destroy(main.gameObject);
			}

			var subs = subCardContainer.GetComponentsInChildren<CardThumbnail>();
			foreach (var main in subs)
			{
				Destroy(main.gameObject);
			}

			var mainCardTemplate = CardThumbnail.Create(mainCardContainer, false);
			var subCardTemplate = CardThumbnail.Create(subCardContainer, false);

			mainCardTemplate.Reset();
			subCardTemplate.Reset();

			// Each thumbnail is reset, then filled only when its card exists with a master id
			// above zero.
			if (d.leader_card != null)
			{
				if (d.leader_card.master_id > 0)
				{
					mainCardTemplate.SetData(d.leader_card);
				}
				if (d.leader_card.support != null && d.leader_card.support.master_id > 0)
				{
					subCardTemplate.SetData(d.leader_card.support);
				}
			}

			// Polls every frame until the cell's scene is valid and loaded, then updates the
			// approval button once; Take(1) ends the polling after that.
			Observable.NextFrame().RepeatSafe().SkipWhile(_ =>
			{
				var scene = gameObject.scene;
				return !scene.isLoaded || gameObject.scene.IsValid() == false;
			}).Take(1)
			  .Subscribe(_ =>
			  {
				  UpdateRequstButton(d);
			  });
		}

		public void UpdateRequstButton(UserInfoData d)
		{
			// Approval needs the other user below their MaxFriend and the local friend count below
			// FriendCapacity. For example, 30 friends against a capacity of 30 disables it even if
			// the other user has room.
			approvalButton.interactable = d.fellowship_count < d.MaxFriend;

			var root = SceneTransfer.GetSceneRootController<FriendRootController>(gameObject.scene);
			if (root.CurrentFriend >= root.FriendCapacity)
			{
				var b = approvalButton;
				if (b.interactable)
					b.interactable = false;
			}
		}

		public void SetMenuType(FriendConstants.Menu menuType)
		{
			hitArea.gameObject.SetActive(true);

			// Menus other than these two leave the three buttons as they were, and only the hit
			// area is shown.
			switch (menuType)
			{
				case FriendConstants.Menu.FellowRequestList: FellowRequestList(); break;
				case FriendConstants.Menu.SendFellowRequest: SendFellowRequest(); break;
			}
		}

		private void FellowRequestList()
		{
			approvalButton.gameObject.SetActive(true);
			rejectButton.gameObject.SetActive(true);
			requestButton.gameObject.SetActive(false);
		}

		private void SendFellowRequest()
		{
			approvalButton.gameObject.SetActive(false);
			rejectButton.gameObject.SetActive(false);
			requestButton.gameObject.SetActive(true);
		}
	}
}
