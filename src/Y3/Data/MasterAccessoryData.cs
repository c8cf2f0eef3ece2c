/*
 * Maps a row of the accessories table in accessories.db. It holds the accessory's rarity, element,
 * level cap, and minimum and maximum cost, hit points and attack, plus the linked passive skill
 * id. AccessoryData seeds level-1 values from the min_ columns. IndexRarity and IndexElement hand
 * the enums to ConstsSettings to get texture indices.
 */
using SQLite4Unity3d;
using Y3.Utils;
using DRAVILOR.Data;

namespace Y3.Data
{
    [Table("accessories")]
	[SQLRegisteryAttribute("accessories.db")]
	public class MasterAccessoryData : BaseMasterData
	{
        public string name { get; set; }

        public AccessoryRarity rarity { get; set; }

        public Element element { get; set; }

        public int max_level { get; set; }

        public int min_cost { get; set; }

        public int max_cost { get; set; }

        public int min_hit_point { get; set; }

        public int max_hit_point { get; set; }

        public int min_attack { get; set; }

        public int max_attack { get; set; }

        /// <summary>
        /// Passed to the passive skill store by AccessoryData.MasterSkillData.
        /// </summary>
        public int skill_id { get; set; }

        public long unique_id { get; set; }

		public override string ToString ()
		{
			// unique_id is not included in this dump.
			return string.Format("[MasterAccessoryData: id={0}, name={1}, rarity={2}, element={3}, max_level={4}, min_cost={5}, max_cost={6}, min_hit_point={7}, max_hit_point={8}, min_attack={9}, max_attack={10}, skill_id={11}]", id, name, rarity, element, max_level, min_cost, max_cost, min_hit_point, max_hit_point, min_attack, max_attack, skill_id);
		}

        /// <summary>
        /// テクスチャ用単体レアリティ取得(1~)
        /// </summary>
        public int IndexRarity()
        {
            return ConstsSettings.Rarity2Index(rarity);
        }

        /// <summary>
        /// テクスチャ用単体属性取得(1~)
        /// </summary>
        public int IndexElement()
        {
            return ConstsSettings.Element2Index(element);
        }
	}
}
