using System.Collections.Generic;
using System.Linq;
using Y3.Data;

namespace Y3.Deck
{
	public static class DeckListPageExtension
	{
		/// <summary>
		/// For the automatic formation: takes from the list the first card (as supporter) or
		/// accessory (into the first free accessory slot) that the pair can hold, and returns its
		/// id, or null when none fits. A supporter must be another character than the main card, and
		/// the pair's support points must stay within the main card's.
		/// </summary>
		public static long? FindAvailable<T>(List<T> list, DeckCardData data)
		{
			var main = DataStore.GetCardData(data.user_card_id);
			foreach (var item in list)
			{
				var trial = new DeckCardData
				{
					user_card_id = data.user_card_id,
					support_user_card_id = data.support_user_card_id,
					accessory_ids = data.accessory_ids == null ? new long?[DeckConstants.AccessorySize] : (long?[])data.accessory_ids.Clone(),
				};
				long id;
				var card = item as CardData;
				if (card != null)
				{
					if (main != null && main.MasterData().character_id == card.MasterData().character_id) continue;
					id = card.id;
					trial.support_user_card_id = id;
				}
				else
				{
					id = ((AccessoryData)(object)item).ID();
					int free = System.Array.IndexOf(trial.accessory_ids, null);
					if (free < 0) return null;
					trial.accessory_ids[free] = id;
				}
				var points = DeckConstants.CalcSupportPoint(trial);
				if (points.Item1 > points.Item2) continue;
				list.Remove(item);
				return id;
			}
			return null;
		}
	}
}
