/*
 * Checks that StoryData builds its chapter, episode and stage tree from the API. A Loopback server
 * answers from a fixed table keyed by request target. Every request is logged as method and
 * target, so the test can tell which refreshes reach the network. Run wraps each refresh that
 * takes a callback and drives the engine until the callback reports done, failing after ten
 * seconds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using biscuit.Network;
using Tests.UnityEngineStandIn;
using UnityEngine;
using Xunit;
using Y3.Data;

namespace Tests.Story
{
    public class StoryDataTests
    {
        public StoryDataTests() { Engine.Reset(); }

        [Fact]
        public void TheStoryTreeIsLoadedLevelByLevelAndKeyedByMasterIds()
        {
            // Chapter 1 has episodes 10 and 11. Episode 10 has stages 100 and 101, and episode 11
            // has a locked stage 110. Event chapter 9001 has episode 90. Server ids such as 501
            // differ from the master ids, which lets the keying be checked.
            var answers = new Dictionary<string, string>
            {
                ["/api/v1/my/chapters"] = "{\"chapters\":{\"501\":{\"id\":501,\"master_id\":1,\"new_released\":true},\"502\":{\"id\":502,\"master_id\":2}}}",
                ["/api/v1/special/chapters"] = "{\"chapters\":{\"601\":{\"id\":601,\"master_id\":9001,\"stack_point\":1200}}}",
                ["/api/v1/my/chapters/1/episodes"] = "{\"episodes\":{\"701\":{\"id\":701,\"master_id\":10,\"finish\":true},\"702\":{\"id\":702,\"master_id\":11}}}",
                ["/api/v1/my/chapters/1/episodes/10/stages"] = "{\"stages\":{\"801\":{\"id\":801,\"master_id\":100,\"finish\":true,\"score_finished_count\":3}," +
                    "\"802\":{\"id\":802,\"master_id\":101}}}",
                ["/api/v1/my/chapters/1/episodes/11/stages"] = "{\"stages\":{\"803\":{\"id\":803,\"master_id\":110,\"locked\":true}}}",
                ["/api/v1/special/chapters/9001/episodes"] = "{\"episodes\":{\"901\":{\"id\":901,\"master_id\":90}}}",
            };
            var calls = new List<string>();
            using var server = new Loopback(req =>
            {
                calls.Add(req.Method + " " + req.Target);
                return (200, "Content-Type: application/json\r\n", Encoding.UTF8.GetBytes(answers[req.Target]));
            });
            // The endpoint's host is one that the Loopback maps to its own port, so the client's
            // requests reach it.
            APIClient.Instance.EndPoint = "http://api.game.test/api/v1";
            var story = new StoryData();
            bool done = false;
            // done is reset before each refresh so that a callback left over from an earlier
            // refresh can't end the wait.
            void Run(System.Action<System.Action> refresh) { done = false; refresh(() => done = true); Assert.True(Engine.RunUntil(() => done, 10)); }

            Assert.True(story.Empty);
            Run(cb => story.RefreshChapters(cb, false));
            // Nodes are keyed by master id and their ids become master ids, as the pages look them up.
            Assert.Equal(new long[] { 1, 2, 9001 }, story.Chapters.Keys.OrderBy(k => k));
            var chapter = story.Chapters[1];
            // id now holds the master id 1 instead of 501, and new_released is carried over. A
            // regular chapter gets no event flag. The special chapter's flag is set and its
            // stack_point is kept.
            Assert.Equal((1L, true, false), (chapter.Data.id, chapter.Data.new_released, chapter.Data.clientEventFlag));
            Assert.Equal((true, 1200L), (story.Chapters[9001].Data.clientEventFlag, story.Chapters[9001].Data.stack_point));

            Run(cb => story.RefreshEpisodes(cb, 1, false));
            // RefreshStage sends one request per episode of the chapter, with paths built from
            // master ids: 1, then 10 and 11.
            Run(cb => story.RefreshStage(cb, chapter));
            Assert.Equal(new long[] { 10, 11 }, chapter.Episodes.Keys.OrderBy(k => k));
            Assert.True(chapter.Episodes[10].Data.finish);
            var stages = chapter.Episodes[10].Stages;
            Assert.Equal(new long[] { 100, 101 }, stages.Keys.OrderBy(k => k));
            // StarCount comes from score_finished_count, here 3, and HasMaxStartCount reports that
            // count as the maximum.
            Assert.Equal((100L, 3, true), (stages[100].Data.ID(), stages[100].Data.StarCount(), stages[100].Data.HasMaxStartCount()));
            // FindStage searches every chapter and episode. It returns the same node object the
            // tree holds, or null for an unknown id.
            Assert.Same(chapter.Episodes[11].Stages[110], story.FindStage(110));
            Assert.True(story.FindStage(110).Data.locked);
            Assert.Null(story.FindStage(999));

            // Without force what is held is kept; a forced refresh loads again but keeps the nodes the
            // pages hold, with their episodes.
            int sent = calls.Count;
            Run(cb => story.RefreshChapters(cb, false));
            Run(cb => story.RefreshEpisodes(cb, 1, false));
            Assert.Equal(sent, calls.Count);
            Run(cb => story.RefreshChapters(cb));
            Assert.Same(chapter, story.Chapters[1]);
            Assert.Equal(2, chapter.Episodes.Count);

            // An event chapter's episodes come from the special path and carry the event flag.
            Run(cb => story.RefreshEpisodes(cb, 9001));
            Assert.True(story.Chapters[9001].Episodes[90].Data.clientEventFlag);
            // Sorted ordinally so the check doesn't depend on the order the requests arrived in.
            // Each chapter list was fetched twice, on the first load and on the forced refresh.
            // The two non-forced refreshes sent nothing.
            Assert.Equal(new[]
            {
                "GET /api/v1/my/chapters", "GET /api/v1/my/chapters", "GET /api/v1/my/chapters/1/episodes",
                "GET /api/v1/my/chapters/1/episodes/10/stages", "GET /api/v1/my/chapters/1/episodes/11/stages",
                "GET /api/v1/special/chapters", "GET /api/v1/special/chapters", "GET /api/v1/special/chapters/9001/episodes",
            }, calls.OrderBy(c => c, System.StringComparer.Ordinal));
            Assert.False(story.CheckIfNextDay());
        }
    }
}
