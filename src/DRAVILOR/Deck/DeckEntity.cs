/*
 * Entity types for deck data and for the requests that address one deck by id; each request builds
 * its URL as the entity's configured apiPath followed by "/" and the deck id, so deck id 7 gives
 * apiPath + "/7".
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVILOR.Data;
using Y3.Entities;
using Y3.Data;

namespace DRAVILOR.Deck
{
    [System.Serializable]
    public class DeckEntity : BaseEntity<DeckEntity>
    {
        public DeckData[] decks;
        public DeckData deck;


        public class Request : EntityRequest
        {
            /// <summary>
            /// Request body carrying the leader deck card id.
            /// </summary>
            public LeaderSet deck;

            public long deck_id { get; set; }

            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(DeckEntity)].apiPath + "/{0}", deck_id);
            }
        }

        public struct LeaderSet
        {
            public long leader_deck_card_id;
        }
    }

    [System.Serializable]
    public class DeckUpdateEntity : BaseEntity<DeckUpdateEntity>
	{
		public DeckData deck;

		public class Request : EntityRequest
		{
            public Body deck;

            /// <summary>
            /// Body is a struct held in a field, so these assignments change the request's own copy
            /// in place.
            /// </summary>
            public Request(long deckId, List<DeckCardData> cards)
			{
                deck.cards = cards;
                deck.id = deckId;
			}

			public override string ApiFullURL()
			{
                return string.Format(configs[typeof(DeckUpdateEntity)].apiPath + "/{0}", deck.id);
			}
		}

        public struct Body
        {
            public long id;
            public List<DeckCardData> cards { get; set; }
        }
	}
}
