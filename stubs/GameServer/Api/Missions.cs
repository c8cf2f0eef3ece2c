// Stand-in of the game server: missions. A mission counts one of the user's counters (checkin days, stage
// clears, battle wins, gacha draws, enhancements...) up to its target; a complete mission is claimed once,
// its rewards paid to the user; claims count towards the achievement rewards, which go to the present box.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        const int Claimed = 2;

        void RouteMissions()
        {
            Route("GET", "/my/missions", c =>
            {
                var user = c.User;
                var missions = Dict(Master.Rows("SELECT * FROM missions ORDER BY rank, id"), m => m.Long("id"), m =>
                    Obj("id", m.Long("id"), "title", m.Str("title"), "reward", m.Str("reward_message"), "rank", m.Int("rank"),
                        "transition_screen_kind", m.Str("transition_screen_kind"), "progress", Progress(user, m), "max_progress", m.Int("target"),
                        // A claimed mission is reported: it stays on the list, done.
                        "reported", MissionState(user, m) == Claimed,
                        "rewards", Arr(Master.Rows("SELECT * FROM mission_rewards WHERE mission_id = $1 ORDER BY id", m.Long("id")).Select(r =>
                            Obj("item_category", r.Int("item_category_id"), "item_master_id", r.Long("master_id"), "quantity", r.Int("quantity"))))));
                var thresholds = Master.Rows("SELECT DISTINCT achievement_count FROM achievement_rewards ORDER BY achievement_count").Select(r => r.Int("achievement_count")).ToList();
                int claimed = user.Missions.Count(m => m.Value == Claimed);
                return Obj(
                    "beginner_complete", Master.Rows("SELECT * FROM missions WHERE beginner = 1").All(m => MissionState(user, m) == Claimed),
                    "achievement_count_reward", Obj("achievement_count", claimed,
                        "min_progress", thresholds.Where(t => t <= claimed).DefaultIfEmpty(0).Max(),
                        "max_progress", thresholds.Where(t => t > claimed).DefaultIfEmpty(thresholds.DefaultIfEmpty(0).Max()).Min(),
                        "target_achievement_counts", Arr(thresholds)),
                    "missions", missions);
            });

            Route("PUT", "/my/missions/(\\d+)", c =>
            {
                var user = c.User;
                var m = Master.ById("missions", c.Id()) ?? throw new ApiError(404, "E6001", "no mission " + c.Id());
                if (MissionState(user, m) == Claimed) throw new ApiError(409, "E6002", "the mission is claimed already");
                if (Progress(user, m) < m.Int("target")) throw new ApiError(422, "E6003", "the mission is not complete");
                int before = user.Missions.Count(x => x.Value == Claimed);
                user.Missions[m.Long("id")] = Claimed;
                var rewards = Master.Rows("SELECT * FROM mission_rewards WHERE mission_id = $1 ORDER BY id", m.Long("id"));
                foreach (var r in rewards) Grant(user, r.Int("item_category_id"), r.Long("master_id"), r.Int("quantity"));
                // The achievement rewards whose count this claim reaches.
                var reached = Master.Rows("SELECT * FROM achievement_rewards WHERE achievement_count = $1 ORDER BY id", before + 1);
                foreach (var r in reached) AddGift(user, r.Int("item_category_id"), r.Long("master_id"), r.Int("quantity"), r.Str("message"));
                var first = reached.FirstOrDefault();
                JsonData Rewards(IEnumerable<Row> rows) => Arr(rows.Select(r => Obj("item_category", r.Int("item_category_id"), "item_master_id", r.Long("master_id"), "quantity", r.Int("quantity"))).ToList());
                return Obj("mission_id", m.Long("id"), "reward_message", m.Str("reward_message"),
                    "mission_rewards", Rewards(rewards), "achievement_count_rewards", Rewards(reached),
                    "achievement_count_animation", Obj("target_character_master_id", first?.Long("character_id") ?? 0L,
                        "making_character_master_id", first?.Long("making_character_id") ?? 0L, "target_voice_id", first?.Str("voice_id") ?? string.Empty));
            });
        }

        int MissionState(User user, Row mission) => user.Missions.TryGetValue(mission.Long("id"), out var s) ? s : 0;

        int Progress(User user, Row mission) => Math.Min(mission.Int("target"), user.Count(mission.Str("counter")));

        public bool HasCompleteMission(User user) =>
            Master.Rows("SELECT * FROM missions").Any(m => MissionState(user, m) != Claimed && Progress(user, m) == m.Int("target"));
    }
}
