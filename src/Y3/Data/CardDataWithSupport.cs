/*
 * Extends CardData with an optional user card id, a nested support card and an accessories array.
 */
using Y3.Utils;
using SQLite4Unity3d;

namespace Y3.Data
{
    [System.Serializable]
    public class CardDataWithSupport : CardData
    {
        public long? user_card_id;
        public CardDataWithSupport support;
        public AccessoryData[] accessories;
    }
}
