// Stand-in of the game server: the story (chapters, episodes, stages), quest transactions and battles.
using System.Linq;

namespace GameServer
{
    public partial class Server
    {
        void RouteStory()
        {
        }

        string Prefix(bool isEvent) => isEvent ? "special_" : string.Empty;

        public bool StageFinished(User user, long stageId, bool isEvent) => user.Stages.Any(s => s.StageId == stageId && s.Event == isEvent && s.Finished);

        /// <summary>An episode is finished when all its stages are.</summary>
        public bool EpisodeFinished(User user, long episodeId, bool isEvent)
        {
            var stages = Master.Rows("SELECT id FROM " + Prefix(isEvent) + "stages WHERE " + Prefix(isEvent) + "episode_id = $1", episodeId);
            return stages.Count > 0 && stages.All(s => StageFinished(user, s.Long("id"), isEvent));
        }

        /// <summary>A chapter is open when it has no release condition or the episode its condition names is finished.</summary>
        public bool ChapterReleased(User user, long chapterId, bool isEvent)
        {
            if (isEvent) return Master.ById("special_chapters", chapterId) != null;
            if (Master.ById("chapters", chapterId) == null) return false;
            var condition = Master.Row("SELECT * FROM chapter_release_conditions WHERE chapter_id = $1", chapterId);
            var episode = condition?.LongOrNull("finish_episode_id");
            return episode == null || EpisodeFinished(user, episode.Value, false);
        }
    }
}
