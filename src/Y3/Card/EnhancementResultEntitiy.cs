using System;
using Y3.Entities;
using Y3.UI;
using Y3.Data;

namespace Y3.Card
{
	[Serializable]
	public class EnhancementResultEntitiy : BaseEntity<EnhancementResultEntitiy>
	{

		/// <summary>
		/// Request body for enhancing one card with a single item type.
		/// </summary>
		public class Request : EntityRequest
		{
			//カードID
			public long card_id;
			//強化に利用するアイテム(連想配列) 
			public Item enhancement_item;

			public Request (long cardId, long itemId, int itemQuantity)
			{
				this.card_id = cardId;
				// Item is a struct field, so these writes go directly into this request's copy.
				enhancement_item.id = itemId;
				enhancement_item.quantity = itemQuantity;
			}

			public override string ApiFullURL ()
			{
				// The card id fills the placeholder in the configured API path.
				return string.Format (configs [typeof(EnhancementResultEntitiy)].apiPath, this.card_id);
			}



			
		}

		/// <summary>
		/// Enhancement result: the conversation lines, the big-hit flag, the familiarity change and
		/// the updated card.
		/// </summary>
		public class ResponceBody
		{
			/// <summary>
			/// 対話発生キャラのマスターID
			/// </summary>
			/// <value>The cooking character master identifier.</value>
			public long cooking_character_master_id { get; set; }

			/// <summary>
			/// 大成功であれば1
			/// </summary>
			/// <value><c>true</c> if big hit; otherwise, <c>false</c>.</value>
			public bool big_hit { get; set; }
			/// <value>The noodle master identifier.</value>
			public long noodle_master_id { get; set; }
			/// <summary>
			/// 強化対象のキャラマスターID
			/// </summary>
			/// <value>The target character master identifier.</value>
			public long target_character_master_id { get; set; }
			/// <summary>
			/// 親密度
			/// </summary>
			public EnhancementResultFamiliarity character_familiarity { get; set; }
			/// <summary>
			/// 対話発生キャラの対話
			/// </summary>
			/// <value>The cooking message.</value>
			public string cooking_message { get; set; }

			public string cooking_message_voice_id { get; set; }

			/// <summary>
			/// 強化対象のキャラの対話
			/// </summary>
			/// <value>The target message.</value>
			public string target_message { get; set; }

			public string target_message_voice_id { get; set; }

			public CardData card;

			public override string ToString ()
			{
				return string.Format ("[ResponceBody: cooking_character_master_id={0}, big_hit={1}, " +
					"noodle_master_id={2}, target_character_master_id={3}, cooking_message={4}, target_message={5}]",
					cooking_character_master_id, big_hit, noodle_master_id, target_character_master_id, 
					cooking_message, target_message);
			}

		}


		/// <summary>
		/// Familiarity and rank after enhancement, with the values from before it for comparison.
		/// </summary>
		public class EnhancementResultFamiliarity{
			/// <summary>
			/// 現パラメータ
			/// </summary>
			public int familiarity;

			/// <summary>
			/// 現ランク
			/// </summary>
			public int rank;

			/// <summary>
			/// 強化前パラメータ
			/// </summary>
			public int before_familiarity;

			/// <summary>
			/// 強化前ランク
			/// </summary>
			public int before_rank;

		}

		public struct Item{
			public long id;
			/// <summary>
			/// 消費アイテム数
			/// </summary>
			public int quantity;
		}


		public override string ToString ()
		{
			return string.Format ("[EnhancementResultEntitiy: card_enhancement={0}]", card_enhancement);
		}

		/// <summary>
		/// Wraps the response under the card_enhancement key.
		/// </summary>
		public EnhancementResultEntitiy.ResponceBody card_enhancement { get; set; }
	}
}
