/*
 * Page where the player picks two character cards for a club activity. OnAppearWindow stores the
 * activity data, rebuilds one thumbnail per card in DataStore, and resets the selection. TapThumb
 * keeps the chosen cards in thumbDict and enables submit only at two. GetActivitySlotData turns
 * the two keys into a challenge body.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Scene;
using Y3.UI;
using Y3.Utils;
using UniRx;
using System;
using DRAVILOR.ClubActivity;

namespace Y3.ClubActivity
{
	public class CharacterSelectPage : BasePage
	{
		[SerializeField]
		private Button submitButton;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private RectTransform characterContainer;

		[SerializeField]
		private CardThumbnail thumb;

		private Dictionary<long, CardThumbnail> thumbDict;

		private ClubActivityData activityData;

		private void Awake()
		{
			submitButton.OnClickAsObservable()
				.Subscribe(_ =>
					{

						ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel", "title",
							TextData.Get(TextData.IDs.Cl_Activity_Receive_1).text,
							TextData.Get(TextData.IDs.Yes).text,
							TextData.Get(TextData.IDs.No).text,
							() =>
							{
							});
					});

			cancelButton.OnClickAsObservable()
				.Subscribe(_ =>
					{
						GotoBackPage();
					});
		}



		void SetThumbnailContainer()
		{
			// Old thumbnails are destroyed before the new set is instantiated.
			foreach (Transform t in characterContainer.transform)
			{
				Destroy(t.gameObject);
			}

			for (int i = 0; i < DataStore.CardData.Count; i++)
			{
				var data = DataStore.CardData[i];
				var view = (CardThumbnail)CardThumbnail.Instantiate(thumb, characterContainer, false);
				view.SetData(data);
				view.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
					{
						TapThumb(view);
					});
			}
		}

		void TapThumb(CardThumbnail view)
		{
			int maxSelectSlot = 2;
			long id = view.CardId;
			// isChecked is read before any change, so one tap either adds or removes a card. For
			// example, taps on A and B select both and enable submit. A tap on C then does
			// nothing, because the count is not below two and C is unchecked. Tapping A again
			// removes it and disables submit.
			bool isChecked = thumbDict.ContainsKey(id);
			Button btn = view.GetComponent<Button>();
			if (thumbDict.Count < maxSelectSlot)
			{
				if (!isChecked)
				{
					thumbDict.Add(id, view);
					btn.image.color = Color.red;
					if (thumbDict.Count == maxSelectSlot)
					{
						submitButton.interactable = true;
					}
				}
			}

			if (thumbDict.Count <= maxSelectSlot)
			{
				if (isChecked)
				{
					thumbDict.Remove(id);
					btn.image.color = Color.white;
					if (submitButton.IsInteractable())
					{
						submitButton.interactable = false;
					}
				}
			}
		}

		private ChallengeEntity.ChallengeBody GetActivitySlotData()
		{
			var keys = new List<long>(thumbDict.Keys);
			var slot = new ChallengeEntity.ActivityPairData();
			slot.id = 1;
			// Needs two selected cards, taken in the dictionary's enumeration order as primary and
			// secondary; with fewer than two, the index throws.
			slot.primary_user_card_id = keys[0];
			slot.secondary_user_card_id = keys[1];

			var challengeBody = new ChallengeEntity.ChallengeBody();
			challengeBody.activity_request_id = activityData.activity_request_id;
			challengeBody.activity_slot = slot;
			return challengeBody;
		}

		public override void OnAppearWindow(object data)
		{
			base.OnAppearWindow(data);
			SetData((ClubActivityData)data);
		}

		void SetData(ClubActivityData data)
		{
			activityData = data;
			SetThumbnailContainer();
			if (thumbDict != null)
			{
				thumbDict.Clear();
			}
			// Each appearance starts a fresh selection, with submit disabled until two cards are
			// picked.
			thumbDict = new Dictionary<long, CardThumbnail>();
			submitButton.interactable = false;
		}
	}
}
