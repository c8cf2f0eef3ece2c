/*
 * Response shape for evolution items, held as a map with string keys.
 */
using System.Collections.Generic;
using Y3.Data;

namespace Y3.Entities {
/// <summary>進化アイテム一覧レスポンス.</summary>
public class EvolutionItemsEntity : BaseEntity<EvolutionItemsEntity> {
	public Dictionary<string, EvolutionItemData> evolution_items;
}
}
