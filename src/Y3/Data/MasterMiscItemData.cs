/*
 * Item master row that adds only a description and has no table attribute.
 */
using SQLite4Unity3d;
using UnityEngine;

namespace Y3.Data
{
	public class MasterMiscItemData : MasterItemData 
	{
		public MasterMiscItemData()
			: base()
		{
		}

		public string description { get; set; }
		
	}
}
