/*
 * Response shape for stamina items, held as a map with string keys.
 */
using System.Collections.Generic;
using Y3.Data;

namespace Y3.Entities {
/// <summary>スタミナアイテム一覧レスポンス.</summary>
public class StaminaItemsEntity : BaseEntity<StaminaItemsEntity> {
	public Dictionary<string, StaminaItemData> stamina_items;
}
}
