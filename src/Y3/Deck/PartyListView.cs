/*
 * Shows one deck as a row of pair views and edits it. SetData lays the deck's cards into the
 * slots. Start and SetupMainSlotSelection turn slot button clicks into page selections and into
 * streams that callers get from AsClickObservable. UpdateSelection applies a tapped card after
 * checking the removal and support-cost rules. A dirty flag, raised by slot changes and cleared by
 * SetData, lets GetData return only the pairs that changed. SetupMainSlotSelection stores the page
 * that later selections write to, so it must run first.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;
using Y3.Entities;
using Y3.Sound;
using Y3.Utils;
using Y3.View.Thumb;
using static Y3.Deck.DeckConstants;
using DRAVILOR.Deck;
using DRAVILOR.Sound;

namespace Y3.Deck
{
	public class PartyListView : MonoBehaviour
	{
		[SerializeField]
		private DeckPairView[] slots;

		private DeckData deckData = null;
		private bool isDirty = false;
		private long deckId = 0;

		private Subject<DeckPairView> OnClickDeckObservable = new Subject<DeckPairView>();
		private Subject<DeckPairView> OnClickSupporterObservable = new Subject<DeckPairView>();
		private Subject<Tuple<long, DeckPairView>> OnLeaderChangeObservable = new Subject<Tuple<long, DeckPairView>>();

		private SelectPairPage parent;

		public DeckPairView[] GetSlots()
		{
			return slots;
		}

		public long DeckId
		{
			get{ return deckId; }
		}

		public long FirstSetId
		{
			get{ return slots == null || slots.Length <= 0 ? -1 : slots[0].SetId; }
		}

		public void Start()
		{
			foreach (var s in slots)
			{
				s.OnChangeDirtyAsObservable().Where(arg => arg).Subscribe(obj =>
				{
					isDirty = obj;
				}
				).AddTo(this);

				var slot = s;
				s.AsDeckButtonObservable()
				.Subscribe
				(
					obj =>
					{
						Conductor.PlaySE(SEList.system_se_common_button);
						OnClickDeckObservable.OnNext(slot);
					}
				).AddTo(this);

				s.AsSupporterButtonObservable()
				.Subscribe(obj =>
				{
					Conductor.PlaySE(SEList.system_se_common_button);
					OnClickSupporterObservable.OnNext(slot);
				}
				).AddTo(this);
			}
		}

		private void FindLeader()
		{
			for (int i = 0; i < 3; ++i)
			{
				if (deckData.cards[i].user_card_id != null)
					break;
			}
		}

		public IObservable<Tuple<long, DeckPairView>> LeaderChangeAsObservable()
		{
			return OnLeaderChangeObservable.AsObservable();
		}

		public void TriggerLeaderChange()
		{
			foreach (var s in slots)
			{
				if (s.IsLeader())
				{
					break;
				}
			}
		}


		public IObservable<DeckPairView> AsClickObservable(bool deck)
		{
			if (deck)
				return OnClickDeckObservable.AsObservable();

			return OnClickSupporterObservable.AsObservable();
		}

		/// <summary>
		/// Clears the dirty flag and lays out the cards so the leader sits in slot 1 and the other
		/// cards fill slots 0, 2 and onward in card order. Each slot also gets the card's one-based
		/// position. For example, with three cards and the leader at index 0, card 0 goes to slot
		/// 1, card 1 to slot 0 and card 2 to slot 2.
		/// </summary>
		public void SetData(DeckData item, bool enableChangeLeader = true)
		{
			deckId = item.id;
			isDirty = false;
			deckData = item;


			int currentPosition = 0;

			for (int i = 0; i < deckData.cards.Length; ++i)
			{
				bool isLeader = false;

				var card = deckData.cards[i];

				slots[i].OnSelected = null;

				isDirty = false;

				if (
					item.leader_deck_card_id != null
					&& item.leader_deck_card_id.Value == card.id //確定Card的Id是屬於哪個slot位置
					&& card.user_card_id != null //如果出現Null表示slot是空的
				)
					isLeader = true;

				if (isLeader)
				{
					slots[1].SetData(card, i + 1, enableChangeLeader);
					slots[1].SetLeaderFlag(true);
				}
				else
				{
					slots[currentPosition].SetData(card, i + 1, enableChangeLeader);
					slots[currentPosition].SetLeaderFlag(false);
					currentPosition += 2;
				}
			}
		}

		/// <summary>
		/// Looks up each slot's new data by its set id, so the dictionary must hold every slot's
		/// set id or the indexer throws. The flag is OR-ed so an earlier change is not lost.
		/// </summary>
		public void UpdateWithData(Dictionary<long, DeckCardData> decks)
		{
			//僅供內部更新leader用
			foreach (var s in slots)
			{
				var data = decks[s.SetId];
				//儲存leader後更新leader狀態
				isDirty |= s.UpdateData(data);
			}
		}

		public void SetupMainSlotSelection(SelectPairPage p)
		{
			parent = p;
			foreach (var s in slots)
			{
				var mslot = s;

				s.MainSlot.AsClickObservable().Subscribe(
					obj =>
					{
						p.SelectedSetId = mslot.SetId;
						p.SelectedDeckId = deckId;
						OnSelectedMainSlot(mslot.MainSlot);
						p.RefreshSelection();
					}
				);
			}
		}

		/// <summary>
		/// Marks the pair that owns the given main slot as selected and every other main slot as in
		/// use, then copies that slot's card id to the page. A null slot deselects every pair and
		/// leaves the page untouched.
		/// </summary>
		public void OnSelectedMainSlot(DeckSlot slot)
		{
			foreach (var s in slots)
			{
				s.SetSelected(s.MainSlot == slot);
				s.MainSlot.SetInUse(s.MainSlot != slot);
			}

			if (slot != null)
			{
				parent.SelectedCardId = slot.Id.Value;
			}
		}

		public DeckMessageType UpdateSelection(BaseThumbnailListController<CardData>.TapObject tap, long _deckId, long _setId, SlotType type, bool overwrite = false)
		{
			var t = (tap.thumb as CardThumbnail);
			// Cards already in use, and taps meant for another deck, are ignored but still report
			// SUCCESS.
			if (t.GetCurrentlyInUsed())
				return DeckMessageType.SUCCESS;

			if (deckId != _deckId)
				return DeckMessageType.SUCCESS;

			long? selectedSetId = null;
			DeckPairView pair = null;
			int count = 0;

			foreach (var s in slots)
			{
				if (s.SetId == _setId)
				{
					selectedSetId = tap.data != null ? (long?)tap.data.ID() : null;
					

					// A null selection clears the slot. Clearing a main card while its pair still
					// holds a supporter or any accessory is refused unless overwrite is set.
					if (type == SlotType.MAIN && !selectedSetId.HasValue && !overwrite)
					{
						if (s.SupporterSlot.Id.Value != null || s.AccessorySlot[0].Id.Value != null || s.AccessorySlot[1].Id.Value != null)
							return DeckMessageType.REMOVE_ALL_SUPPORTER;
					}
					else if (type == SlotType.MAIN && selectedSetId.HasValue)
					{
						// When the pair has a supporter or an accessory, a new main card's support
						// points must reach the first value that CalcSupportPoint returns for the
						// pair's current data.
						if (s.SupporterSlot.Id.Value != null || s.AccessorySlot[0].Id.Value != null || s.AccessorySlot[1].Id.Value != null)
						{
							var data = DataStore.GetCardData(selectedSetId);
							var cost = CalcSupportPoint(s.GetData(0));
							if (data.support_point < cost.Item1)
								return DeckMessageType.COST_ERROR;
						}
					}

					pair = s;
				}

				if (s.MainSlot.Id.Value != null)
					++count;
			}

			// Refuses to remove a main card when only one main slot in the whole deck is filled.
			if (type == SlotType.MAIN && count == 1 && pair != null && selectedSetId == null)
				return DeckMessageType.ONLY_ONE_CARD_LEFT;

			if (pair != null)
			{
				if (type == SlotType.MAIN)
					parent.SelectedCardId = selectedSetId;

				pair.ChangeSelectedCardData(selectedSetId, type);
			}

			return DeckMessageType.SUCCESS;
		}

		/// <summary>
		/// True when the card shares a character with the main or supporter card of the matching
		/// pair. Returns false first when the selected card is a different card of the same
		/// character, and false when no pair matches.
		/// </summary>
		public bool CheckSameCharacter(long id, long selectedSetId, long? selectedCardId)
		{
			foreach (var s in slots)
			{
				if (s.SetId == selectedSetId)
				{
					var data = DataStore.GetCardData(id);
					var mainData = DataStore.GetCardData(s.MainSlot.Id.Value);
					var supportData = DataStore.GetCardData(s.SupporterSlot.Id.Value);
					var seletedCardData = DataStore.GetCardData(selectedCardId);

					if ( data != null )
					{
						if (seletedCardData != null && seletedCardData.id != id)
						{
							if (seletedCardData.MasterData().character_id.Equals(data.MasterData().character_id))
								return false;
						}

						if (mainData != null && mainData.MasterData().character_id == data.MasterData().character_id)
							return true;

						if (supportData != null && supportData.MasterData().character_id == data.MasterData().character_id)
							return true;
					}

					break;
				}
			}
			return false;
		}

		//每次開列表都要check一次
		public bool CheckIfUsed(long id, bool checkSupport = false, bool isAccessory = false)
		{
			// Accessory mode checks only the two accessory slots. Otherwise it checks the main
			// slot, and also the supporter slot when checkSupport is set.
			foreach (var d in slots)
			{
				if (isAccessory)
				{
					if (d.AccessorySlot[0].Id.Value == id && d.AccessorySlot[0].Id.Value != null)
						return true;

					if (d.AccessorySlot[1].Id.Value == id && d.AccessorySlot[1].Id.Value != null)
						return true;
				}
				else
				{
					if (d.MainSlot.Id.Value == id && d.MainSlot.Id.Value != null)
						return true;

					if (checkSupport && d.SupporterSlot.Id.Value == id && d.SupporterSlot.Id.Value != null)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the leader pair's data, built with -1 as the deck id, or null when no pair is
		/// the leader.
		/// </summary>
		public DeckCardData GetLeader()
		{
			foreach (var s in slots)
			{
				if (s.IsLeader())
				{
					return s.GetData(-1);
				}
			}

			return null;
		}

		/// <summary>
		/// With getoOnlyDirty set, returns null when nothing changed and otherwise only the changed
		/// pairs. Without it, returns the data of every pair, tagged with this deck id.
		/// </summary>
		public DeckCardData[] GetData(bool getoOnlyDirty)
		{
			//非dirty沒資料要更新
			if (!isDirty)
			{
				if (getoOnlyDirty)
					return null;
			}

			List<DeckCardData> ret = new List<DeckCardData>(3);

			foreach (var s in slots)
			{
				if (getoOnlyDirty && !s.IsDirty())
					continue;

				ret.Add(s.GetData(deckId));
			}

			return ret.ToArray();
		}
	}
}
