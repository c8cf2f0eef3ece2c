/*
 * Describes the enhancement item disposal call: the request carries an item id and a quantity
 * nested under enhancement_item, and the response carries an enhancement_item.
 */
using LitJson;
using Y3.Data;

namespace Y3.Entities {
/// <summary>強化アイテム破棄レスポンス.</summary>
public class EnhancementItemDisposalEntity : BaseEntity<EnhancementItemDisposalEntity> {
	public EnhancementItemData enhancement_item;

	//----------------------------------------------------------------------
	public class Request : EntityRequest {
		public struct Body {
			public int quantity;
		}

		public Body enhancement_item;
		public long id;
		public Request(long id, int quantity) {
			this.id = id;
			this.enhancement_item.quantity = quantity;
		}

		public override string ApiFullURL() {
			// configs is looked up by entity type, and the {0} placeholder in its apiPath receives
			// the item id.
			return string.Format(configs[typeof (EnhancementItemDisposalEntity)].apiPath, id);
		}
	}
}
}
