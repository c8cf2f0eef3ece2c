/*
 * DeckData holds a deck id, an optional leader and full card objects. DeckCardData is the per-slot
 * form built only from ids. Its constructor flattens a CardDataWithSupport into the card, user
 * card, support card and accessory ids. The NonSerialized setId and deckId stay out of the
 * serialized form.
 */
using SQLite4Unity3d;
using System.Linq;
using Y3.Utils;

namespace Y3.Data
{
    [System.Serializable]
    public class DeckData
    {
        public long id;
        public long? leader_deck_card_id;
        public CardDataWithSupport[] cards;

        /// <summary>
        /// The copy is shallow, so the clone shares the same cards array.
        /// </summary>
        public DeckData Clone()
        {
            return this.MemberwiseClone() as DeckData;
        }

        public override string ToString()
        {
            return string.Format("[DeckData] id {0}", id);
        }
    }

    [System.Serializable]
    public class DeckCardData
    {
        /// <summary>セットID[送信用には不要で、送らない]</summary>
        [System.NonSerialized]
        public long setId;
        /// <summary>デッキID[送信用には不要で、送らない]</summary>
        [System.NonSerialized]
        public long deckId;
        public long? deck_card_id;
        public long? user_card_id;
        public long? support_user_card_id;
        public long?[] accessory_ids;

        public DeckCardData() { }

        public DeckCardData(CardDataWithSupport cardWithSupport)
        {
            this.deck_card_id = cardWithSupport.id;
            this.user_card_id = cardWithSupport.user_card_id;
            // The constructor requires support and accessories to be non-null; a card without a
            // support throws NullReferenceException here.
            this.support_user_card_id = cardWithSupport.support.user_card_id;
            // Each accessory contributes its ID(), in the array's order.
            this.accessory_ids = cardWithSupport.accessories.Select(i => new long?(i.ID())).ToArray();
        }

        public override string ToString()
        {
            return Y3.Utils.ConvertUtil.DumpObject(this);
        }
    }
}
