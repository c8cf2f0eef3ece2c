/*
 * Represents an owned evolution item with display cap DisplayMaxCount.EvolutionItem and a master
 * row fetched by master_id. CategoryName formats that row's labels, and IDType names three
 * specific ids.
 */
namespace Y3.Data
{
    using SQLite4Unity3d;
    using UnityEngine;

    public class EvolutionItemData : BaseItemData, IMasterDataLinkable<EvolutionItemData, MasterEvolutionItemData, long>
    {
        public EvolutionItemData()
        {
            base.displayMaxquantity = DisplayMaxCount.EvolutionItem;
        }

		/// <summary>ストーリーからしか所持していないIDが始まる大元ID</summary>
		public static int StoryStartID = 20110;

        public long ID()
        {
            return base.id;
        }
        
        public MasterEvolutionItemData MasterData()
        {
            return MasterDataStore.GetEvolutionItemData(base.master_id);
        }

        /// <summary>
        /// The master row is dereferenced without a check, so an unknown master_id throws here. For
        /// example, type_name "X" and category "Y" give "X[Y]".
        /// </summary>
        public string CategoryName()
        {
            MasterEvolutionItemData data = this.MasterData();
            return string.Format("{0}[{1}]", data.type_name, data.category);
        }

        public EvolutionItemData Clone()
        {
            return this.MemberwiseClone() as EvolutionItemData;
        }

        public override string ToString()
        {
            return string.Format("[EvolutionItemData]{0},{1}", this.id, this.master_id);
        }

        public enum IDType
        {
            None                    = 0,
            Brave_Resource_1        = 20120,    //ブレイブの資質1
            Brave_Resource_2        = 20220,    //ブレイブの資質2
            Brave_Resource_3        = 20320,    //ブレイブの資質3
        }
    }
}
