using System;
using System.Linq;
using Y3.Data;

namespace Y3.Deck
{
	public static class DeckConstants
	{
		/// <summary>
		/// Accessory slots of a pair.
		/// </summary>
		public const int AccessorySize = 2;

		/// <summary>
		/// Slots of a pair, and the bit flags of the slots a main card's evolution opens
		/// (LogicUtil.CheckOpenSlotByEvolution): the main slot is always open, the supporter opens at
		/// evolution 2, the first accessory at 3 and the second at 4. OPT_1 and OPT_2 are the
		/// accessory slots as the automatic formation names them.
		/// </summary>
		public enum SlotType
		{
			First = 1,
			Second = 2,
			Third = 4,
			Fourth = 8,
			MAIN = First,
			SUPPORTER = Second,
			ACC_1 = Third,
			ACC_2 = Fourth,
			OPT_1 = ACC_1,
			OPT_2 = ACC_2,
		}

		/// <summary>
		/// Outcome of a change to a pair; anything but SUCCESS is refused with a message.
		/// </summary>
		public enum DeckMessageType
		{
			SUCCESS,
			IN_USE,
			COST_ERROR,
			WRONG_ACC,
			REMOVE_ALL_SUPPORTER,
			ONLY_ONE_CARD_LEFT,
		}

		/// <summary>
		/// The deck's leader card, or null when the deck names none of its cards.
		/// </summary>
		public static CardDataWithSupport GetLeader(DeckData deck)
		{
			if (deck.cards == null || !deck.leader_deck_card_id.HasValue) return null;
			return deck.cards.FirstOrDefault(c => c != null && c.id == deck.leader_deck_card_id.Value && c.user_card_id != null);
		}

		/// <summary>
		/// Item1 is the support points a pair uses: its supporter's cost less the friendship bonus
		/// with the main card, plus its accessories' costs. Item2 is what the main card allows, its
		/// support_point (0 without a main card).
		/// </summary>
		public static Tuple<int, int> CalcSupportPoint(DeckCardData data)
		{
			var main = DataStore.GetCardData(data.user_card_id);
			var supporter = DataStore.GetCardData(data.support_user_card_id);
			int used = 0;
			if (supporter != null)
			{
				used += supporter.cost;
				if (main != null) used -= main.ApplyFriendshipBonus(supporter.id).additional_support_point;
			}
			if (data.accessory_ids != null)
			{
				foreach (var id in data.accessory_ids)
				{
					var accessory = DataStore.GetAccessoryData(id);
					if (accessory != null) used += accessory.cost;
				}
			}
			return Tuple.Create(used, main == null ? 0 : main.support_point);
		}
	}
}
