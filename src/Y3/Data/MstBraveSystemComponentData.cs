/*
 * Maps four brave system tables. These are the components, recipes with a cost and three resource
 * id and amount pairs, skills linking a category and level to a recipe id, and per-level effect
 * text for each component. GetDescription joins a component to its effect row through the store
 * and fills the description template with it.
 */
using SQLite4Unity3d;

namespace Y3.Data
{
	[Table("brave_system_components")]
	public class MasterBraveSystemComponentData : MasterItemData
	{
		public int kind { get; set; }

		public int max_level { get; set; }

		/// <summary>
		/// スキルカテゴリー
		/// </summary>
		/// <value>The skill category.</value>
		public int skill_category { get; set; }

		/// <summary>
		/// 説明文(未整理)
		/// </summary>
		/// <value>The description.</value>
		public string description { get; set; }

		/// <summary>
		/// テクスチャのid
		/// </summary>
		/// <value>The image identifier.</value>
		public long image_id { get; set; }

		/// <summary>
		/// The effect row for this component id and level must exist; otherwise reading
		/// effectData.effect fails on null.
		/// </summary>
		public string GetDescription(int level)
		{
			var effectData = MasterDataStore.GetBraveSystemComponentEffectData(this.id, level);
			// Replaces every "[effect]" token. For example, "Power [effect]" with effect "+10%"
			// becomes "Power +10%". Text without the token is returned unchanged.
			return description.Replace("[effect]", effectData.effect);
		}

		public override string ToString()
		{
			return string.Format("[MasterBraveSystemComponentData: id:{0}, skill_category:{1}]", id, skill_category);
		}
	}

	[Table("brave_system_component_recipes")]
	public class MasterBraveSystemRecipeData : BaseMasterData
	{
		public int cost { get; set; }
		/// <summary>
		/// The recipe holds up to three resources, each as an item id with its required amount.
		/// </summary>
		public long resource_1_id { get; set; }
		public int resource_1_amount { get; set; }
		public long resource_2_id { get; set; }
		public int resource_2_amount { get; set; }
		public long resource_3_id { get; set; }
		public int resource_3_amount { get; set; }

		public override string ToString()
		{
			return string.Format("[MasterBraveSystemReciptData: id={0}, cost={1}, resource_1_id={2}, resource_1_amount={3}, resource_2_id={4}, resource_2_amount={5}, resource_3_id={6}, resource_3_amount={7}]", id, cost, resource_1_id, resource_1_amount, resource_2_id, resource_2_amount, resource_3_id, resource_3_amount);
		}
	}


	[Table("brave_system_component_skills")]
	public class MasterBraveSystemSkillData : BaseMasterData
	{
		public long category { get; set; }
		public int level { get; set; }
		/// <summary>
		/// Refers to a MasterBraveSystemRecipeData row by its id.
		/// </summary>
		public long brave_system_component_recipe_id { get; set; }

		public override string ToString()
		{
			return string.Format("[MasterBraveSystemSkillData: id={0}, category={1}, level={2}, brave_system_component_recipe_id={3}]", id, category, level, brave_system_component_recipe_id);
		}
	}

    /// <summary>
    /// ブレイブ・システムのスキルの種類に応じて、技能欄に
    /// 表示する押しやすさ、押しにくさを定義する
    /// </summary>
    [Table("brave_system_component_effects")]
    public class MasterBraveSystemComponentEffectData : BaseMasterData
    {
        public string effect { get; set; }
        public int level { get; set; }
        /// <summary>
        /// This id and the level above are the two keys GetDescription passes to the store.
        /// </summary>
        public long brave_system_component_id { get; set; }
    }
}
