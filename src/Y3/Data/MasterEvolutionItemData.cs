/*
 * Holds master rows for evolution items in evolution_items, tagged for items.db, adding type and
 * category labels and a description to MasterItemData.
 */
using SQLite4Unity3d;
using UnityEngine;
using DRAVILOR.Data;

namespace Y3.Data
{
	[SQLite4Unity3d.Table ("evolution_items"), SQLRegistery("items.db")]
	public class MasterEvolutionItemData : MasterItemData
	{
		public MasterEvolutionItemData()
			: base()
		{
		}
		
		/// <summary>団結の証A</summary>
		public string type_name { get; set; }
		/// <summary>バトル－用途名</summary>
		public string category { get; set; }

		public string description { get; set; }
	}
}
