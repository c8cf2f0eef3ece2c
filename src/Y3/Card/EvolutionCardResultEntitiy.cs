/*
 * Card evolution entity: the response holds the evolved card and brave_coin, the card from before
 * evolution can be kept with SaveOldCard and read with GetOldCard, and Request builds the call
 * from the card ID and next level.
 */
using System;
using Y3.Entities;
using Y3.Data;

namespace Y3.Card
{
	[Serializable]
	public class EvolutionCardResultEntitiy : BaseEntity<EvolutionCardResultEntitiy>
	{
		public int brave_coin = 0;
		/// <summary>
		/// 進化したカードのデータ
		/// </summary>
		public CardData card;

		/// <summary>
		/// 進化前のカードデータ
		/// </summary>
		CardData oldCard;

		public CardData GetOldCard(){
			return oldCard;
		}

		public void SaveOldCard(CardData oldCard){
			this.oldCard = oldCard;
		}
		public class Request : EntityRequest
		{
			/// <summary>
			/// カードID
			/// </summary>
			public long id;
			/// <summary>
			/// 進化にされるリソース
			/// </summary>
			public Body card;

			public Request (long id, int evolution_level)
			{
				this.id = id;
				// The request sends the target level, one above the level passed in: current level
				// 2 sends 3.
				this.card.evolution_level = ++evolution_level;
			}

			public override string ToString ()
			{
				return string.Format ("card_id:{0}, evolution_level:{1}", id, card.evolution_level);
			}

			public override string ApiFullURL ()
			{
				// The config's apiPath is a format string whose {0} receives the card ID.
				return string.Format (configs [typeof(EvolutionCardResultEntitiy)].apiPath, id);
			}

			public struct Body
			{
				public int evolution_level;
			}
		}
	}
}
