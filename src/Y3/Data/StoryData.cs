using System;
using System.Collections.Generic;
using System.Linq;
using Y3.Entities;
using Y3.Utils;

namespace Y3.Data
{
	/// <summary>
	/// The player's story progress as a tree: chapters hold their episodes and episodes their
	/// stages, each level keyed by master id. Each level is loaded from the server when it is first
	/// needed or when a refresh is forced; event chapters come from the special endpoints and
	/// carry clientEventFlag down the tree. The tree is only good for the day it was loaded on.
	/// </summary>
	public class StoryData
	{
		public Dictionary<long, ChapterNode> Chapters = new Dictionary<long, ChapterNode>();

		DateTime loadedOn;

		public bool Empty
		{
			get { return Chapters.Count == 0; }
		}

		/// <summary>
		/// Daily stages change with the day, so a tree loaded on an earlier day is dropped and true
		/// is returned; the next refresh loads it again.
		/// </summary>
		public bool CheckIfNextDay()
		{
			if (Empty || loadedOn == DateTime.Today) return false;
			Chapters.Clear();
			return true;
		}

		/// <summary>
		/// Loads the story and event chapters. Without force, chapters already held are kept. Nodes
		/// that are already held stay the same objects, with their episodes.
		/// </summary>
		public void RefreshChapters(Action onComplete, bool force = true)
		{
			if (!force && !Empty)
			{
				onComplete();
				return;
			}
			ChapterEntity.Get(story => EventChapterEntity.Get(events =>
			{
				var chapters = new Dictionary<long, ChapterNode>();
				Action<Dictionary<string, ChapterData>, bool> put = (rows, isEvent) =>
				{
					foreach (var data in (rows ?? new Dictionary<string, ChapterData>()).Values)
					{
						ChapterNode node;
						if (!Chapters.TryGetValue(data.master_id, out node)) node = new ChapterNode();
						data.id = data.master_id;
						data.clientEventFlag = isEvent;
						node.Data = data;
						chapters[data.master_id] = node;
					}
				};
				put(story.chapters, false);
				put(events.chapters, true);
				Chapters = chapters;
				loadedOn = DateTime.Today;
				onComplete();
			}, APICallBack.Error, APICallBack.Timeout), APICallBack.Error, APICallBack.Timeout);
		}

		/// <summary>
		/// Loads the episodes of one chapter (by master id). Without force, a chapter that already
		/// holds episodes is kept; an unknown chapter loads nothing.
		/// </summary>
		public void RefreshEpisodes(Action onComplete, long? chapterId, bool force = true)
		{
			ChapterNode chapter;
			if (!chapterId.HasValue || !Chapters.TryGetValue(chapterId.Value, out chapter) || (!force && chapter.Episodes.Count > 0))
			{
				onComplete();
				return;
			}
			Action<Dictionary<string, EpisodeData>> done = rows =>
			{
				var episodes = new Dictionary<long, EpisodeNode>();
				foreach (var data in (rows ?? new Dictionary<string, EpisodeData>()).Values)
				{
					EpisodeNode node;
					if (!chapter.Episodes.TryGetValue(data.master_id, out node)) node = new EpisodeNode();
					data.id = data.master_id;
					data.clientEventFlag = chapter.Data.clientEventFlag;
					node.Data = data;
					episodes[data.master_id] = node;
				}
				chapter.Episodes = episodes;
				onComplete();
			};
			if (chapter.Data.clientEventFlag)
				EventEpisodeEntity.Get(new EventEpisodeEntity.Request(chapter.Data.master_id), e => done(e.episodes), APICallBack.Error, APICallBack.Timeout);
			else
				EpisodeEntity.Get(new EpisodeEntity.Request(chapter.Data.master_id), e => done(e.episodes), APICallBack.Error, APICallBack.Timeout);
		}

		/// <summary>
		/// Loads the stages of every episode of the chapter, one request each, and calls back once
		/// all have answered.
		/// </summary>
		public void RefreshStage(Action onComplete, ChapterNode chapter)
		{
			var episodes = chapter.Episodes.Values.ToList();
			int waiting = episodes.Count;
			if (waiting == 0)
			{
				onComplete();
				return;
			}
			foreach (var episode in episodes)
			{
				var node = episode;
				Action<Dictionary<string, StageData>> done = rows =>
				{
					node.Stages = new Dictionary<long, StageNode>();
					foreach (var data in (rows ?? new Dictionary<string, StageData>()).Values)
					{
						data.id = data.master_id;
						data.clientEventFlag = chapter.Data.clientEventFlag;
						node.Stages[data.master_id] = new StageNode { Data = data };
					}
					if (--waiting == 0) onComplete();
				};
				if (chapter.Data.clientEventFlag)
					EventStageEntity.Get(new EventStageEntity.Request(chapter.Data.master_id, node.Data.master_id), e => done(e.stages), APICallBack.Error, APICallBack.Timeout);
				else
					StageEntity.Get(new StageEntity.Request(chapter.Data.master_id, node.Data.master_id), e => done(e.stages), APICallBack.Error, APICallBack.Timeout);
			}
		}

		/// <summary>
		/// The node of a stage (by master id) in any loaded episode, or null.
		/// </summary>
		public StageNode FindStage(long stageId)
		{
			foreach (var chapter in Chapters.Values)
				foreach (var episode in chapter.Episodes.Values)
				{
					StageNode stage;
					if (episode.Stages.TryGetValue(stageId, out stage)) return stage;
				}
			return null;
		}
	}

	public class ChapterNode
	{
		public ChapterData Data;
		public Dictionary<long, EpisodeNode> Episodes = new Dictionary<long, EpisodeNode>();
	}

	public class EpisodeNode
	{
		public EpisodeData Data;
		public Dictionary<long, StageNode> Stages = new Dictionary<long, StageNode>();
	}

	public class StageNode
	{
		public StageData Data;
	}
}
