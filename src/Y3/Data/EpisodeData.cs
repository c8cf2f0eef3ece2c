/*
 * Models episodes in two layers. EpisodeData is the player's per-episode state; the master classes
 * map SQLite tables for normal and special episodes, their difficulties and their release
 * conditions. Each abstract base exposes shared members, so callers can read either table type the
 * same way. The special subclasses implement the abstract or virtual ids as getters over their
 * special_* columns, with empty setters. EpisodeData.MasterData passes clientEventFlag to
 * MasterDataStore. Each Header property calls MasterDataStore.FindHeader with the episode id and
 * start stage, then calls GetHeader on the result.
 */
using System;
using Y3.Utils;
using SQLite4Unity3d;    

namespace Y3.Data
{
    [Serializable]
    public class EpisodeData : IMasterDataLinkable<EpisodeData, AbstractMasterEpisodeData, long>
    {
        public long         id;
        public long         master_id;
        public bool         finish;
        public bool         clientEventFlag;
        public string       detail_url;
        
        
        /// <summary>
        /// Returns the abstract base type, so callers work through shared members whichever
        /// concrete class the store returns.
        /// </summary>
        public          AbstractMasterEpisodeData MasterData()
        {
            return MasterDataStore.GetEpisodeData(this.master_id, this.clientEventFlag);
        }
        
        public long ID()
        {
            return this.id;
        }
        
        public EpisodeData Clone()
        {
            return this.MemberwiseClone() as EpisodeData;
        }
        
        public override string ToString ()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
    
    public abstract class AbstractMasterEpisodeData : BaseMasterData
    {
        protected AbstractMasterEpisodeData() { }
        public string       name                            { get; set; }
        public long         background_id                   { get; set; }
        public int          number                          { get; set; }
        public int          episode_navi_id                 { get; set; }
        public string       navi_message                    { get; set; }
        public int          element                         { get; set; }
        /// <summary>
        /// This is virtual so MasterEventEpisodeData can redirect it to start_special_stage_id.
        /// </summary>
        public virtual long?       start_stage_id                  { get; set; }
        public string       googleplay_achievement_id       { get; set; }
        /// <summary>
        /// Each table class supplies its own column: a plain property here, or special_chapter_id
        /// in the event class.
        /// </summary>
        public abstract long? chapter_id { get; set; }
        
		/// <summary>
		/// Computed on every read rather than stored. Both implementations return null when
		/// start_stage_id is unset or no stage is found.
		/// </summary>
		public abstract AbstractMasterStageData Header { get; }
    }
    
    [SQLite4Unity3d.Table ("episodes")]
    public class MasterEpisodeData : AbstractMasterEpisodeData
    {
        public MasterEpisodeData() { }
        public override long? chapter_id { get; set; }
        
		/// <summary>
		/// The [Ignore] attribute keeps SQLite4Unity3d from treating this computed property as a
		/// table column.
		/// </summary>
		[Ignore]
		public override AbstractMasterStageData Header
		{
			get
			{
				if(!this.start_stage_id.HasValue) return null;
				// The third argument is false here and true in MasterEventEpisodeData's Header.
				AbstractMasterStageData found = MasterDataStore.FindHeader(id, this.start_stage_id.Value, false);
				
				// Calls GetHeader with this episode's id on the found stage; a missing stage
				// yields null instead of an exception.
				return found == null ? null : found.GetHeader(id);
			}
		}
		
		public override string ToString ()
		{
			return ConvertUtil.DumpObject(this);
		}
    }
    
    public abstract class AbstractEpisodeDifficulties : BaseMasterData
    {
		protected AbstractEpisodeDifficulties() {}
		public int difficulty { get; set; }
		/// <summary>
		/// The class holds up to three score-completion rewards, each a triple of quantity, content
		/// id and item category id.
		/// </summary>
		public int score_completed_reward_1_quantity { get; set; }
		public long score_completed_reward_1_content_id { get; set; }
		public int score_completed_reward_1_item_category_id { get; set; }
		public int score_completed_reward_2_quantity { get; set; }
		public long score_completed_reward_2_content_id { get; set; }
		public int score_completed_reward_2_item_category_id { get; set; }
		public int score_completed_reward_3_quantity { get; set; }
		public long score_completed_reward_3_content_id { get; set; }
		public int score_completed_reward_3_item_category_id { get; set; }
        public abstract long episode_id  { get; set; }
    }
    
    [SQLite4Unity3d.Table ("episode_difficulties")]
    public class EpisodeDifficulties : AbstractEpisodeDifficulties
    {
        public EpisodeDifficulties() {}
        public override long episode_id { get; set; }
        
        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
    
    [SQLite4Unity3d.Table ("special_episodes")]
    public class MasterEventEpisodeData : AbstractMasterEpisodeData
    {
        public MasterEventEpisodeData() {}
        
        public long?     special_chapter_id              { get; set; }
        /// <summary>
        /// The getter reads special_chapter_id and the empty setter discards writes, so assigning
        /// chapter_id on an event episode has no effect.
        /// </summary>
        public override long? chapter_id  { get { return this.special_chapter_id; } set {} }
        public long?     start_special_stage_id          { get; set; }
        /// <summary>
        /// The base-typed start_stage_id, read by Header and by callers, resolves to
        /// start_special_stage_id here; writes to it are ignored.
        /// </summary>
        public override long? start_stage_id  { get { return this.start_special_stage_id; } set {} }
        
        [Ignore]
		public override AbstractMasterStageData Header
		{
			get
			{
				if(!this.start_stage_id.HasValue) return null;
				// The as-cast yields null when the store returns a different stage type, and
				// Header then returns null.
				MasterEventStageData found = MasterDataStore.FindHeader(id, this.start_stage_id.Value, true) as MasterEventStageData;
				
				return found == null ? null : found.GetHeader(id);
			}
        }
    }
    
    [SQLite4Unity3d.Table ("special_episode_difficulties")]
    public class EventEpisodeDifficulties : AbstractEpisodeDifficulties
    {
        public EventEpisodeDifficulties() {}
        public long special_episode_id { get; set; }
        /// <summary>
        /// Maps the abstract episode_id onto special_episode_id; writes through episode_id are
        /// ignored.
        /// </summary>
        public override long episode_id { get { return this.special_episode_id; } set {} }
    }

    public abstract class AbstractEpisodeReleaseMasterData : BaseMasterData
    {
        protected AbstractEpisodeReleaseMasterData() { }
        /// <summary>
        /// These are nullable in the base so that both tables fit. The event class backs them with
        /// non-nullable columns, so its values always have a value.
        /// </summary>
        public abstract long? episode_id { get; set; }
        public abstract long? finish_episode_id { get; set; }
    }

    [SQLite4Unity3d.Table ("episode_release_conditions")]
	public class EpisodeReleaseMasterData : AbstractEpisodeReleaseMasterData
	{
		public EpisodeReleaseMasterData() : base() { }

		public override long? episode_id { get; set; }
		public override long? finish_episode_id { get; set; }

		public override string ToString()
		{
			return ConvertUtil.DumpObject(this);
		}
	}

	[SQLite4Unity3d.Table ("special_episode_conditions")]
	public class EventEpisodeReleaseMasterData : AbstractEpisodeReleaseMasterData
	{
		public EventEpisodeReleaseMasterData() : base() { }

		public long special_episode_id { get; set; }
		public override long? episode_id { get { return this.special_episode_id; } set{ } }
		public long finish_special_episode_id { get; set; }
		/// <summary>
		/// Widens the long column to long?; setting through this property does nothing.
		/// </summary>
		public override long? finish_episode_id { get { return this.finish_special_episode_id; } set { } }
	}
}
