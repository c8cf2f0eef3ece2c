/*
 * Maps the chapters, special_chapters and chapter_release_conditions tables.
 * MasterEventChapterData keeps every chapter column and overrides only finish_episode_id. Both
 * classes compute that value on read from MasterDataStore.GetChapterReleaseCondition, passing the
 * chapter id and false for normal chapters or true for event chapters. They then take the
 * finish_episode_id of the returned condition.
 */
using SQLite4Unity3d;    
using Y3.Utils;

namespace Y3.Data
{
    [SQLite4Unity3d.Table ("chapters")]
    public class MasterChapterData : BaseMasterData
    {
        public MasterChapterData() { }
        /// <summary>イメージID</summary>
        public int      image_id                        { get; set; }
        /// <summary>名前</summary>
        public string   name                            { get; set; }
        /// <summary>イベント</summary>
        public bool     is_event                        { get; set; }
        /// <summary>イベントの種類</summary>
        public int      event_type                      { get; set; }
        /// <summary>イベントURL</summary>
        public string   event_url                       { get; set; }
        /// <summary>バナーイメージID</summary>
        public int      banner_id                       { get; set; }
		/// <summary>エピソードナビID</summary>
		public string   episode_navi_id                 { get; set; }
		/// <summary>アドベンチャーダイアログのID</summary>
		public string   episode_dialog_id               { get; set; }
        
		/// <summary>
		/// The [Ignore] attribute keeps this computed value out of the table mapping. The store
		/// must return a condition for this id, because the result is dereferenced without a check.
		/// </summary>
		[Ignore]
		public virtual long? finish_episode_id { get { return MasterDataStore.GetChapterReleaseCondition(id, false).finish_episode_id; } }
        
        public override string ToString ()
        {
            return ConvertUtil.DumpObject(this);
        }
    }

	[SQLite4Unity3d.Table ("chapter_release_conditions")]
	public class ChapterRelaseCondition : BaseMasterData
	{
		public ChapterRelaseCondition() : base() { }
		/// <summary>
		/// Both are nullable, so a condition row may lack either a chapter or a finish episode.
		/// </summary>
		public long? chapter_id { get; set; }
		public long? finish_episode_id { get; set; }

		public override string ToString()
		{
			return ConvertUtil.DumpObject(this);
		}
	}

    [SQLite4Unity3d.Table ("special_chapters")]
	public class MasterEventChapterData : MasterChapterData
	{
        public MasterEventChapterData() { }

		/// <summary>
		/// Same lookup as the base class, with true as the second argument.
		/// </summary>
		[Ignore]
		public override long? finish_episode_id { get { return MasterDataStore.GetChapterReleaseCondition(id, true).finish_episode_id; } }
	}
}
