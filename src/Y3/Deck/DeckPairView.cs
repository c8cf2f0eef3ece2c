using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Deck;
using Y3.Data;
using Y3.Utils;
using static Y3.Deck.DeckConstants;

namespace Y3.Deck
{
	/// <summary>
	/// One pair of a deck on screen: the main card, its supporter and two accessories, each slot
	/// holding the id it shows. SetId is the pair's deck card id. The bottom button opens the main
	/// card's editor and the supporter button the supporter's. A change made to the pair marks it
	/// dirty until new data is set.
	/// </summary>
	public class DeckPairView : MonoBehaviour
	{
		[SerializeField] private DeckSlot mainSlot;
		[SerializeField] private DeckSlot supporterSlot;
		[SerializeField] private DeckSlot accessorySlot1;
		[SerializeField] private DeckSlot accessorySlot2;
		[SerializeField] private Button bottomButton;
		[SerializeField] private Button supporterButton;
		[SerializeField] private GameObject leaderMark;
		[SerializeField] private GameObject friendMark;

		private DeckSlot[] accessorySlots;
		private long setId;
		private bool isLeader;
		private bool isDirty;
		private Subject<bool> onChangeDirty = new Subject<bool>();

		/// <summary>
		/// Called when the pair's main card is selected.
		/// </summary>
		public Action OnSelected;

		public long SetId { get { return setId; } }
		public DeckSlot MainSlot { get { return mainSlot; } }
		public DeckSlot SupporterSlot { get { return supporterSlot; } }
		public DeckSlot[] AccessorySlot { get { return accessorySlots ?? (accessorySlots = new[] { accessorySlot1, accessorySlot2 }); } }
		/// <summary>
		/// The button under the pair that the deck list's tutorial points at: the supporter's, as
		/// the tutorial's next page sets a supporter.
		/// </summary>
		public Button BottomButton { get { return supporterButton; } }

		public IObservable<Unit> AsDeckButtonObservable()
		{
			return bottomButton.OnClickAsObservable();
		}

		public IObservable<Unit> AsSupporterButtonObservable()
		{
			return supporterButton.OnClickAsObservable();
		}

		public IObservable<bool> OnChangeDirtyAsObservable()
		{
			return onChangeDirty.AsObservable();
		}

		public bool IsDirty()
		{
			return isDirty;
		}

		public bool IsLeader()
		{
			return isLeader;
		}

		public void SetLeaderFlag(bool leader)
		{
			isLeader = leader;
			leaderMark.SetActive(leader);
		}

		/// <summary>
		/// Marks a guest's pair: the mark shows when the guest is a friend.
		/// </summary>
		public void SetIsFriend(bool isFriend)
		{
			friendMark.SetActive(isFriend);
		}

		/// <summary>
		/// Shows one pair of the player's deck from the cards and accessories held. The pair's
		/// place in the deck and whether the leader may change are the deck screen's to show; this
		/// view keeps neither.
		/// </summary>
		public void SetData(CardDataWithSupport card, int position, bool enableChangeLeader = true)
		{
			setId = card.id;
			Show(card.user_card_id, card.support == null ? null : card.support.user_card_id,
				card.accessories == null ? null : card.accessories.Select(a => (long?)a.id).ToArray());
			SetDirty(false);
		}

		/// <summary>
		/// Shows a guest's leader pair from the guest's own card data, which the player does not
		/// hold.
		/// </summary>
		public void SetData(FriendPropertyData friend)
		{
			var card = friend.leader_card;
			setId = card.id;
			Fill(mainSlot, card.user_card_id, card, true);
			Fill(supporterSlot, card.support == null ? null : card.support.user_card_id, card.support, true);
			for (int i = 0; i < AccessorySize; i++)
			{
				var accessory = card.accessories != null && i < card.accessories.Length ? card.accessories[i] : null;
				AccessorySlot[i].Setup(accessory, true, true);
				AccessorySlot[i].SetId(accessory == null ? (long?)null : accessory.id);
			}
			Lock(card);
			SetDirty(false);
		}

		/// <summary>
		/// Takes the pair's cards from data; true (and dirty) when anything changed.
		/// </summary>
		public bool UpdateData(DeckCardData data)
		{
			var old = GetData(data.deckId);
			var accessories = Accessories(data.accessory_ids);
			if (old.user_card_id == data.user_card_id && old.support_user_card_id == data.support_user_card_id
				&& old.accessory_ids.SequenceEqual(accessories))
				return false;
			Show(data.user_card_id, data.support_user_card_id, accessories);
			SetDirty(true);
			return true;
		}

		/// <summary>
		/// Puts a card or accessory (or nothing, for null) into one slot of the pair.
		/// </summary>
		public void ChangeSelectedCardData(long? id, SlotType type)
		{
			var data = GetData(0);
			switch (type)
			{
				case SlotType.MAIN: data.user_card_id = id; break;
				case SlotType.SUPPORTER: data.support_user_card_id = id; break;
				case SlotType.ACC_1: data.accessory_ids[0] = id; break;
				case SlotType.ACC_2: data.accessory_ids[1] = id; break;
			}
			Show(data.user_card_id, data.support_user_card_id, data.accessory_ids);
			SetDirty(true);
		}

		/// <summary>
		/// The pair as the deck update sends it, for the given deck.
		/// </summary>
		public DeckCardData GetData(long deckId)
		{
			return new DeckCardData
			{
				setId = setId,
				deckId = deckId,
				deck_card_id = setId,
				user_card_id = mainSlot.Id.Value,
				support_user_card_id = supporterSlot.Id.Value,
				accessory_ids = AccessorySlot.Select(s => s.Id.Value).ToArray(),
			};
		}

		/// <summary>
		/// Highlights the main slot of the selected pair.
		/// </summary>
		public void SetSelected(bool selected)
		{
			mainSlot.SetActive(selected);
			if (selected && OnSelected != null) OnSelected();
		}

		/// <summary>
		/// Turns every control of the pair off; the tutorial turns on the one it points at.
		/// </summary>
		public void SetUpTutorial()
		{
			foreach (var selectable in GetComponentsInChildren<Selectable>(true))
				selectable.enabled = false;
		}

		private void SetDirty(bool dirty)
		{
			isDirty = dirty;
			onChangeDirty.OnNext(dirty);
		}

		private static long?[] Accessories(long?[] ids)
		{
			return Enumerable.Range(0, AccessorySize).Select(i => ids != null && i < ids.Length ? ids[i] : null).ToArray();
		}

		private void Show(long? main, long? supporter, long?[] accessoryIds)
		{
			var mainCard = DataStore.GetCardData(main);
			Fill(mainSlot, main, mainCard, false);
			Fill(supporterSlot, supporter, DataStore.GetCardData(supporter), false);
			var ids = Accessories(accessoryIds);
			for (int i = 0; i < AccessorySize; i++)
			{
				AccessorySlot[i].Setup(DataStore.GetAccessoryData(ids[i]), true, false);
				AccessorySlot[i].SetId(ids[i]);
			}
			Lock(mainCard);
		}

		private static void Fill(DeckSlot slot, long? id, CardData card, bool isFriend)
		{
			slot.Setup(card, true, isFriend);
			slot.SetId(id);
		}

		/// <summary>
		/// The supporter and accessory slots open with the main card's evolution.
		/// </summary>
		private void Lock(CardData main)
		{
			int open = LogicUtil.CheckOpenSlotByEvolution(main);
			mainSlot.SetLockType(DeckSlot.Status.UNUSED);
			supporterSlot.SetLockType(Status(SlotType.SUPPORTER, open));
			AccessorySlot[0].SetLockType(Status(SlotType.ACC_1, open));
			AccessorySlot[1].SetLockType(Status(SlotType.ACC_2, open));
		}

		private static DeckSlot.Status Status(SlotType slot, int open)
		{
			return LogicUtil.CheckIsSlotOpen(slot, open) ? DeckSlot.Status.UNUSED : DeckSlot.Status.LOCKED;
		}
	}
}
