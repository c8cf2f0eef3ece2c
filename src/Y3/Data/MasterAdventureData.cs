using SQLite4Unity3d;

namespace Y3.Data
{
    /// <summary>
    /// Adventure book rows; the common item fields come from MasterItemData.
    /// </summary>
    [Table("adventure_books")]
    public class MasterAdventureData : MasterItemData
    {
        public string file_id { get; set; }

        /// <summary>
        /// 図鑑 大項目の名前
        /// </summary>
        /// <value>The category.</value>
        public string category { get; set; }

        /// <summary>
        /// 図鑑 大項目 ID
        /// AdventureCategory
        /// </summary>
        /// <value>The category identifier.</value>
        public long category_id { get; set; }
        /// <summary>
        /// Casts without checking; an id with no matching AdventureCategory keeps its number.
        /// </summary>
        public AdventureCategory GetCategoryId()
        {
            return (AdventureCategory)category_id;
        }

        /// <summary>
        /// 図鑑 中項目の名前
        /// </summary>
        /// <value>The category.</value>
        public string sub_category { get; set; }

        /// <summary>
        /// 中項目 ID
        /// </summary>
        /// <value>The category identifier.</value>
        public long sub_category_id { get; set; }

        /// <summary>
        /// チャプター
        /// </summary>
        /// <value>The chapter.</value>
        public string episode { get; set; }

        /// <summary>
        /// チャプター ID
        /// </summary>
        /// <value>The chapter identifier.</value>
        public long episode_id { get; set; }

        /// <summary>
        /// 未開放時の表示名ラベル
        /// </summary>
        /// <value>The label.</value>
        public string label { get; set; }

        public string display_name { get; set; }

        /// <summary>
        /// 章詳細名
        /// </summary>
        /// <value>The name of the chapter.</value>
        public string chapter_name { get; set; }

        public override string ToString()
        {
            // adv_id shows file_id and chapter shows episode, so the labels differ from the
            // property names.
            return string.Format("[MasterAdventureData: id:{0}, adv_id:{1}, category:{2}, category_id:{3}, sub_category:{4}, sub_category_id:{5}, chapter:{6}, chapter_id:{7}, name:{8}]",
                 id, file_id, category, category_id, sub_category, sub_category_id, episode, episode_id, name);
        }
    }
}
