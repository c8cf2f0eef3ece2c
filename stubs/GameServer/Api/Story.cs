// Stand-in of the game server: the story (chapters, episodes, stages as they open to the user), the
// quest transactions of a stage (create with the deck and supporter, update: the stamina is taken and the
// battle is dealt from the seed's waves, bosses and enemies; result: scores, drops, exp, familiarity),
// and the same for the event stages (the special_ paths).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Y3.Data;

namespace GameServer
{
    public partial class Server
    {
        void RouteStory()
        {
            foreach (var isEvent in new[] { false, true })
            {
                var ev = isEvent;
                string root = ev ? "/special" : "/my";
                Route("GET", root + "/chapters", c => Obj("chapters", Dict(Chapters(c.User, ev), r => r.Long("id"), r => ChapterJson(c.User, r, ev))));
                Route("GET", root + "/chapters/(\\d+)/episodes", c =>
                {
                    var chapter = OpenChapter(c.User, c.Id(), ev);
                    return Obj("episodes", Dict(Episodes(c.User, chapter.Long("id"), ev), r => r.Long("id"), r => EpisodeJson(c.User, r, ev)));
                });
                Route("GET", root + "/chapters/(\\d+)/episodes/(\\d+)/stages", c =>
                {
                    OpenChapter(c.User, c.Id(1), ev);
                    var episode = Episodes(c.User, c.Id(1), ev).FirstOrDefault(e => e.Long("id") == c.Id(2)) ?? throw new ApiError(404, "E3101", "no open episode " + c.Id(2));
                    return Obj("stages", Dict(Master.Rows("SELECT * FROM " + Prefix(ev) + "stages WHERE " + Prefix(ev) + "episode_id = $1 ORDER BY number", episode.Long("id")),
                        r => r.Long("id"), r => StageJson(c.User, r.Long("id"), ev)));
                });

                string stages = (ev ? "/special" : string.Empty) + "/stages/(\\d+)/transactions";
                Route("POST", stages, c => Obj("transaction", CreateQuest(c.User, c.Id(), ev, c.Body)));
                Route("PUT", stages + "/(\\d+)", c => StartQuest(c.User, c.Id(1), c.Id(2), ev));
                Route("PUT", stages + "/(\\d+)/result", c => FinishQuest(c.User, c.Id(1), c.Id(2), ev, Member(c.Body, "battle_result")));
                foreach (var end in new[] { "retire", "defeat" })
                {
                    Route("PUT", stages + "/(\\d+)/" + end, c =>
                    {
                        Settle(c.User, c.Id(2), QuestKind(ev), c.Id(1));
                        if (end == "defeat") c.User.AddCount("battle_defeats");
                        return Obj();
                    });
                }
            }
        }

        string Prefix(bool isEvent) => isEvent ? "special_" : string.Empty;

        static string QuestKind(bool isEvent) => isEvent ? "event_quest" : "quest";

        StageProgress Progress(User user, long stageId, bool isEvent) => user.Stages.FirstOrDefault(s => s.StageId == stageId && s.Event == isEvent);

        public bool StageFinished(User user, long stageId, bool isEvent) => Progress(user, stageId, isEvent)?.Finished == true;

        /// <summary>An episode is finished when all its stages are.</summary>
        public bool EpisodeFinished(User user, long episodeId, bool isEvent)
        {
            var stages = Master.Rows("SELECT id FROM " + Prefix(isEvent) + "stages WHERE " + Prefix(isEvent) + "episode_id = $1", episodeId);
            return stages.Count > 0 && stages.All(s => StageFinished(user, s.Long("id"), isEvent));
        }

        /// <summary>
        /// A chapter is open when its release condition's episode is finished (or it has none); an event
        /// chapter while its period (event_periods) runs.
        /// </summary>
        public bool ChapterReleased(User user, long chapterId, bool isEvent)
        {
            if (isEvent)
            {
                var period = Master.Row("SELECT * FROM event_periods WHERE special_chapter_id = $1", chapterId);
                return Master.ById("special_chapters", chapterId) != null && period != null && period.Long("start_at") <= Now && Now < period.Long("end_at");
            }
            if (Master.ById("chapters", chapterId) == null) return false;
            var condition = Master.Row("SELECT * FROM chapter_release_conditions WHERE chapter_id = $1", chapterId);
            var episode = condition?.LongOrNull("finish_episode_id");
            return episode == null || EpisodeFinished(user, episode.Value, false);
        }

        IEnumerable<Row> Chapters(User user, bool isEvent) =>
            Master.Rows("SELECT * FROM " + Prefix(isEvent) + "chapters ORDER BY id").Where(r => ChapterReleased(user, r.Long("id"), isEvent));

        Row OpenChapter(User user, long id, bool isEvent) => Chapters(user, isEvent).FirstOrDefault(r => r.Long("id") == id) ?? throw new ApiError(404, "E3102", "no open chapter " + id);

        /// <summary>The open episodes of a chapter: their release condition's episode is finished.</summary>
        IEnumerable<Row> Episodes(User user, long chapterId, bool isEvent)
        {
            var p = Prefix(isEvent);
            foreach (var e in Master.Rows("SELECT * FROM " + p + "episodes WHERE " + p + "chapter_id = $1 ORDER BY number", chapterId))
            {
                var condition = isEvent ? Master.Row("SELECT finish_special_episode_id AS f FROM special_episode_conditions WHERE special_episode_id = $1", e.Long("id"))
                    : Master.Row("SELECT finish_episode_id AS f FROM episode_release_conditions WHERE episode_id = $1", e.Long("id"));
                var after = condition?.LongOrNull("f");
                if (after == null || after == 0 || EpisodeFinished(user, after.Value, isEvent)) yield return e;
            }
        }

        /// <summary>A stage is locked until the stage its release row names is finished.</summary>
        bool StageLocked(User user, long stageId, bool isEvent)
        {
            var condition = isEvent ? Master.Row("SELECT finish_special_stage_id AS f FROM special_stage_conditions WHERE special_stage_id = $1", stageId)
                : Master.Row("SELECT finish_stage_id AS f FROM stage_release_conditions WHERE stage_id = $1", stageId);
            var after = condition?.LongOrNull("f") ?? 0;
            return after != 0 && !StageFinished(user, after, isEvent);
        }

        JsonData ChapterJson(User user, Row chapter, bool isEvent)
        {
            var episodes = Master.Rows("SELECT id FROM " + Prefix(isEvent) + "episodes WHERE " + Prefix(isEvent) + "chapter_id = $1", chapter.Long("id"));
            var stageIds = episodes.SelectMany(e => Master.Rows("SELECT id FROM " + Prefix(isEvent) + "stages WHERE " + Prefix(isEvent) + "episode_id = $1", e.Long("id")));
            var period = isEvent ? Master.Row("SELECT * FROM event_periods WHERE special_chapter_id = $1", chapter.Long("id")) : null;
            return Obj("id", chapter.Long("id"), "master_id", chapter.Long("id"),
                "new_released", stageIds.All(s => Progress(user, s.Long("id"), isEvent) == null),
                "completed", episodes.Count > 0 && episodes.All(e => EpisodeFinished(user, e.Long("id"), isEvent)),
                "kind", chapter.Int("event_type"), "start_at", period?.Long("start_at") ?? 0L, "end_at", period?.Long("end_at") ?? 0L,
                "stack_point", (long)user.Count("stack_point:" + chapter.Long("id")));
        }

        // An event episode with a page of its own links to it (served at /web/episodes/<id>).
        JsonData EpisodeJson(User user, Row episode, bool isEvent) =>
            Obj("id", episode.Long("id"), "master_id", episode.Long("id"), "finish", EpisodeFinished(user, episode.Long("id"), isEvent), "detail_url",
                isEvent && Master.Row("SELECT * FROM event_episode_pages WHERE special_episode_id = $1", episode.Long("id")) != null
                    ? BaseUrl + "/web/episodes/" + episode.Long("id") : string.Empty);

        JsonData StageJson(User user, long stageId, bool isEvent)
        {
            var p = Progress(user, stageId, isEvent);
            return Obj("master_id", stageId, "id", stageId, "finish", p?.Finished == true, "locked", StageLocked(user, stageId, isEvent),
                "score_finished_count", p?.Scores.Count ?? 0);
        }

        /// <summary>The stage row of a quest the user may play now (its chapter and episode open, the stage not locked).</summary>
        Row PlayableStage(User user, long stageId, bool isEvent)
        {
            var stage = Master.ById(Prefix(isEvent) + "stages", stageId) ?? throw new ApiError(404, "E3103", "no stage " + stageId);
            long chapter = stage.Long(Prefix(isEvent) + "chapter_id"), episode = stage.Long(Prefix(isEvent) + "episode_id");
            if (!ChapterReleased(user, chapter, isEvent) || Episodes(user, chapter, isEvent).All(e => e.Long("id") != episode) || StageLocked(user, stageId, isEvent))
                throw new ApiError(403, "E3104", "the stage is not open");
            return stage;
        }

        JsonData CreateQuest(User user, long stageId, bool isEvent, JsonData body)
        {
            var stage = PlayableStage(user, stageId, isEvent);
            var tx = body.Keys.Contains("transaction") && body["transaction"] != null ? body["transaction"] : body;
            long deckId = Long(tx, "using_deck_id"), supporter = Long(tx, "supporting_deck_card_id");
            bool battle = stage.Int("kind") != (int)StoryConstants.StoryType.Scene;
            if (battle)
            {
                var deck = user.Decks.FirstOrDefault(d => d.Id == deckId) ?? throw new ApiError(404, "E3105", "no deck " + deckId);
                if (deck.Cards.All(s => s.UserCardId == null)) throw new ApiError(422, "E3106", "the deck holds no card");
                if (supporter != 0 && Supporters(user).All(s => (long)s.json["leader_card"]["id"] != supporter)) throw new ApiError(404, "E3107", "no supporter " + supporter);
            }
            CheckStamina(user, stage);
            var t = NewTransaction(user, QuestKind(isEvent), stageId);
            t.DeckId = deckId;
            t.SupportCardId = supporter;
            return Obj("id", t.Id, "stage_id", stageId, "using_deck_id", deckId, "supporting_deck_card_id", supporter);
        }

        /// <summary>Weekday (daily) stages take the weekday stamina, the others the stamina.</summary>
        void CheckStamina(User user, Row stage, bool take = false)
        {
            bool weekday = stage.Int("kind") == (int)StoryConstants.StoryType.Daily;
            int need = stage.Int("stamina_usage"), have = weekday ? WeekdayStamina(user) : Stamina(user);
            if (have < need) throw new ApiError(422, "E3108", "not enough stamina");
            if (!take) return;
            if (weekday) SetWeekdayStamina(user, have - need);
            else SetStamina(user, have - need);
        }

        /// <summary>The battle as QuestTransactionUpdateEntity reads it; the stamina is taken here.</summary>
        JsonData StartQuest(User user, long stageId, long transactionId, bool isEvent)
        {
            var t = user.Transactions.FirstOrDefault(x => x.Id == transactionId && x.Kind == QuestKind(isEvent) && x.TargetId == stageId && !x.Settled)
                ?? throw new ApiError(404, "E3109", "no such quest transaction");
            if (t.Count > 0) throw new ApiError(409, "E3110", "the quest has started already");
            var stage = PlayableStage(user, stageId, isEvent);
            CheckStamina(user, stage, true);
            t.Count = 1;
            string p = Prefix(isEvent);
            var battle = Master.Row("SELECT * FROM " + p + "stage_battles WHERE " + p + "stage_id = $1", stageId);
            var waves = Master.Rows("SELECT * FROM stage_waves WHERE stage_id = $1 AND event = $2 ORDER BY pop_time, id", stageId, isEvent ? 1 : 0);
            var boss = Master.Row("SELECT * FROM stage_bosses WHERE stage_id = $1 AND event = $2", stageId, isEvent ? 1 : 0);
            var enemyIds = waves.Select(w => w.Str("enemy_id")).Distinct().ToList();
            var chapter = Master.ById(p + "chapters", stage.Long(p + "chapter_id"));
            var episode = Master.ById(p + "episodes", stage.Long(p + "episode_id"));
            return Obj(
                "chapter", ChapterJson(user, chapter, isEvent),
                "episode", EpisodeJson(user, episode, isEvent),
                "stage", StageJson(user, stageId, isEvent),
                "battle_info", Obj("score_speed_expedition_second", (double)(battle?.Long("score_speed_expedition_second") ?? 0),
                    "loop_start_time", (double)SettingInt("battle_loop_start_time"), "enemy_limit", SettingInt("battle_enemy_limit")),
                "brave_systems", Arr(user.BraveComponents.Where(b => b.Value > 0).Select(b => Obj("id", (int)b.Key, "level", b.Value)).ToList()),
                "deck", BattleDeckJson(user, t),
                "boss", boss == null ? null : Obj("id", boss.Str("id"), "drop_box_type", boss.LongOrNull("drop_box_type"), "line_num", boss.Int("line_num"),
                    "pop_value", boss.Double("pop_value"), "pop_type", boss.Int("pop_type"), "enemy_id", boss.Str("enemy_id"),
                    "statuses", Arr(new[] { Obj("element", boss.Int("element"), "battle_level", boss.Int("battle_level"), "atk_level", boss.Double("atk_level"),
                        "hp_level", boss.Double("hp_level"), "enemy", EnemyJson(boss.Str("enemy_id"))) })),
                "enemies", Arr(enemyIds.Select(EnemyJson).ToList()),
                "wave_timelines", Arr(waves.Select(w => Obj("id", w.Str("id"), "pop_time", w.Double("pop_time"), "battle_level", w.Int("battle_level"),
                    "line_num", w.Int("line_num"), "drop_box_type", w.LongOrNull("drop_box_type") ?? 0L, "enemy_id", w.Str("enemy_id"), "atk_level", w.Double("atk_level"),
                    "hp_level", w.Double("hp_level"), "element", w.Int("element"))).ToList()),
                "tree_hp", SettingInt("battle_tree_hp"));
        }

        JsonData EnemyJson(string id)
        {
            var e = Master.Row("SELECT * FROM enemies WHERE id = $1", id) ?? throw new InvalidOperationException("seed enemies has no " + id);
            var json = Obj("id", id, "name", e.Str("name"), "notice", e.Bool("notice"), "vertex", e.Bool("vertex"));
            foreach (var column in new[] { "enemy_type", "exp", "exp_per_attack", "size_type", "move_type", "lc_move_type", "lc_trigger_type", "lc_max_count",
                "attack", "hp", "defense", "battle_item_id", "attack_effect_size", "attack_type", "hp_gauge_type" }) json[column] = e.Int(column);
            foreach (var column in new[] { "image_scale", "move_to_x", "wait_time", "move_time", "lc_interval", "radius", "attack_radius", "attack_pace",
                "move_speed", "avoid_rate", "hit_rate", "footing_point", "critical_point", "battle_item_drop_rate", "hit_effect_height", "as_first_interval" }) json[column] = e.Double(column);
            var skills = Master.Rows("SELECT * FROM enemy_skills WHERE enemy_id = $1 ORDER BY id", id);
            json["active_skills"] = Arr(skills.Where(s => s.Str("kind") == "active").Select(s => Obj("id", s.Int("skill_id"), "level", s.Int("level"),
                "weight", s.Double("weight"), "interval", s.Double("interval"))).ToList());
            json["passive_skills"] = Arr(skills.Where(s => s.Str("kind") == "passive").Select(s => Obj("id", s.Int("skill_id"), "level", s.Int("level"))).ToList());
            return json;
        }

        /// <summary>
        /// A card's battle values (CardBaseInfo): its grown stats and its character's battle row. The
        /// card's Range (Near 1, Middle 2, Far 3) is the battle's AttackType of the same number (SHORT 1,
        /// MIDLE 2, LONG 3), its Element the AttributeType of the same number (Battle/BattleMain/BattleTypes.cs).
        /// </summary>
        JsonData BaseInfo(JsonData card)
        {
            var m = CardMaster((long)card["master_id"]);
            var ch = Master.Row("SELECT * FROM battle_characters WHERE character_id = $1", m.Long("character_id")) ?? Master.Row("SELECT * FROM battle_characters WHERE character_id = 0");
            int attack = Math.Max(1, m.Int("attack_type"));
            return Obj("element", m.Int("element"), "character_type", (int)m.Long("character_id"), "radius", ch.Double("radius"), "attack", (int)card["attack"],
                "hp", (int)card["hit_point"], "attack_radius", ch.Double("attack_radius") * attack, "attack_pace", ch.Double("attack_pace"), "move_speed", ch.Double("move_speed"),
                "defense", ch.Int("defense"), "avoid_rate", (int)card["evasion"] / 1000.0, "hit_rate", ch.Double("hit_rate"), "critical_point", (double)(int)card["critical"],
                "footing_point", (double)(int)card["weight"], "different_line_attack", ch.Bool("different_line_attack"), "master_id", m.Long("id"), "attack_type", attack);
        }

        /// <summary>The user's deck sets as BattleCardData, then the supporter's leader as a friend or guest pair.</summary>
        JsonData BattleDeckJson(User user, Transaction t)
        {
            var deck = user.Decks.FirstOrDefault(d => d.Id == t.DeckId);
            var cards = new List<JsonData>();
            JsonData leader = null, friendLeader = null;
            if (deck != null)
            {
                var sets = DeckJson(user, deck)["cards"].Cast<JsonData>().Where(s => s["user_card_id"] != null).ToList();
                int order = 1;
                foreach (var set in sets)
                {
                    bool isLeader = (long)set["id"] == (deck.LeaderDeckCardId ?? -1);
                    if (isLeader) leader = set;
                    cards.Add(BattleCard(set, order++, isLeader, FriendOwner));
                }
            }
            var supporter = t.SupportCardId == 0 ? default : Supporters(user).FirstOrDefault(s => (long)s.json["leader_card"]["id"] == t.SupportCardId);
            if (supporter.json != null)
            {
                friendLeader = supporter.json["leader_card"];
                cards.Add(BattleCard(friendLeader, cards.Count + 1, false, (bool)supporter.json["fellow"] ? FriendFellow : FriendGuest));
            }
            JsonData Skill(JsonData set) => set == null ? null : Obj("id", (int)CardMaster((long)set["master_id"]).Long("leader_skill_id"));
            return Obj("friend_leader_skill", Skill(friendLeader), "leader_skill", Skill(leader), "stage_leader_skills", Arr(Array.Empty<object>()), "cards", Arr(cards));
        }

        /// <summary>Battle.BattleMain.FriendType: whose pair a battle card is.</summary>
        const int FriendOwner = 1, FriendFellow = 2, FriendGuest = 3;

        JsonData BattleCard(JsonData set, int order, bool leader, int type)
        {
            var m = CardMaster((long)set["master_id"]);
            var support = set["support"];
            var accessories = set["accessories"].Cast<JsonData>().Where(a => (long)a["id"] != 0).ToList();
            var passive = accessories.Select(a => Obj("id", (int)a["support_skill_id"], "level", (int)a["support_skill_level"])).ToList();
            return Obj(
                "base_info", BaseInfo(set),
                "supporter", support?["user_card_id"] == null ? null : Obj("base_info", BaseInfo(support), "passive_skills", Arr(Array.Empty<object>())),
                "order", order,
                "active_skill", Obj("id", (int)m.Long("active_skill_id"), "level", (int)set["active_skill_level"], "weight", 1.0,
                    "interval", Master.ById("active_skill", m.Long("active_skill_id"))?.Double("cool_time") ?? 10.0),
                "accessories", Arr(accessories.Select(a => Obj("master_id", (long)a["master_id"], "passive_skill", Obj("id", (int)a["support_skill_id"], "level", (int)a["support_skill_level"]))).ToList()),
                "passive_skills", Arr(passive),
                "hp", (int)set["hit_point"] + (support?["user_card_id"] == null ? 0 : (int)support["hit_point"] / 2),
                "id", (long)set["id"],
                "leader", leader,
                "friend_type", type);
        }

        /// <summary>
        /// The end of a quest: the stage is finished, its new scores pay their rewards once, its finished
        /// rewards every time, destroyed waves drop from their boxes; the user, the deck's cards and their
        /// pairs' familiarity gain; the supporter pays friend points and may be asked to be a friend.
        /// </summary>
        JsonData FinishQuest(User user, long stageId, long transactionId, bool isEvent, JsonData result)
        {
            var t = Settle(user, transactionId, QuestKind(isEvent), stageId);
            if (t.Count == 0) throw new ApiError(409, "E3111", "the quest was not started");
            var stage = Master.ById(Prefix(isEvent) + "stages", stageId);
            bool completedBefore = Completed(user, stage, isEvent);
            var progress = Progress(user, stageId, isEvent);
            if (progress == null) user.Stages.Add(progress = new StageProgress { StageId = stageId, Event = isEvent });
            progress.Finished = true;
            progress.ClearCount++;
            bool battle = stage.Int("kind") != (int)StoryConstants.StoryType.Scene;
            user.AddCount("stage_clears");
            if (battle) user.AddCount("battle_wins");
            GiveBooks(user, stage.Str("scenario_id_a"), stage.Str("scenario_id_b"));

            // Scores: 1 the scenario, 2 the speed, 3 no one fell.
            var scoreRewards = new List<JsonData>();
            var flags = new[] { "finished_score_scenario", "finished_score_speed", "finished_score_no_injury" };
            for (int n = 1; n <= 3; n++)
            {
                bool met = result.Keys.Contains(flags[n - 1]) && result[flags[n - 1]] != null && result[flags[n - 1]].IsBoolean && (bool)result[flags[n - 1]];
                if (!met || progress.Scores.Contains(n)) continue;
                progress.Scores.Add(n);
                int category = stage.Int("score_reward_" + n + "_item_category_id"), quantity = stage.Int("score_reward_" + n + "_quantity");
                if (category == 0 || quantity == 0) continue;
                bool discarded = GiveOrBox(user, category, stage.Long("score_reward_" + n + "_content_id"), quantity, stage.Str("title"));
                scoreRewards.Add(Obj("item_category", category, "item_master_id", stage.Long("score_reward_" + n + "_content_id"), "drop_box_type", 0,
                    "discarded", discarded, "quantity", quantity, "score_number", n));
            }

            var before = Obj("before_exp", user.Exp, "before_level", user.Level, "before_money", user.Money, "before_friend_point", user.FriendPoint);
            var drops = new List<JsonData>();
            // A row's three rewards (PREFIX{n}_item_category_id, _content_id and _quantity), given and listed among the drops.
            void GiveDrops(Row row, string prefix)
            {
                for (int n = 1; n <= 3; n++)
                {
                    int category = row.Int(prefix + n + "_item_category_id"), quantity = row.Int(prefix + n + "_quantity");
                    if (category == 0 || quantity == 0) continue;
                    long id = row.Long(prefix + n + "_content_id");
                    bool discarded = GiveOrBox(user, category, id, quantity, stage.Str("title"));
                    drops.Add(Obj("item_category", category, "item_master_id", id, "drop_box_type", 0, "discarded", discarded, "quantity", quantity));
                }
            }
            GiveDrops(stage, "finished_reward_");
            // The episode's stages of this difficulty all finished, with every score of their battles, for the first time:
            // its completed rewards.
            var difficulty = Master.Rows("SELECT * FROM " + Prefix(isEvent) + "episode_difficulties WHERE " + Prefix(isEvent) + "episode_id = $1 AND difficulty = $2",
                stage.Long(Prefix(isEvent) + "episode_id"), stage.Int("difficulty")).FirstOrDefault();
            if (difficulty != null && !completedBefore && Completed(user, stage, isEvent)) GiveDrops(difficulty, "score_completed_reward_");
            var destroyed = result.Keys.Contains("destroyed_wave_timeline_ids") && result["destroyed_wave_timeline_ids"] != null && result["destroyed_wave_timeline_ids"].IsArray
                ? result["destroyed_wave_timeline_ids"].Cast<JsonData>().Select(x => x.ToString().Trim('"')).ToList() : new List<string>();
            var boxes = Master.Rows("SELECT id, drop_box_type FROM stage_waves WHERE stage_id = $1 AND event = $2", stageId, isEvent ? 1 : 0)
                .Concat(Master.Rows("SELECT id, drop_box_type FROM stage_bosses WHERE stage_id = $1 AND event = $2", stageId, isEvent ? 1 : 0))
                .Where(w => destroyed.Contains(w.Str("id")) && w.LongOrNull("drop_box_type") != null).Select(w => w.Long("drop_box_type"));
            foreach (var box in boxes)
            {
                var items = Master.Rows("SELECT * FROM drop_boxes WHERE type = $1", box);
                if (items.Count == 0) continue;
                var item = Pick(items);
                bool discarded = GiveOrBox(user, item.Int("item_category_id"), item.Long("master_id"), item.Int("quantity"), stage.Str("title"));
                drops.Add(Obj("item_category", item.Int("item_category_id"), "item_master_id", item.Long("master_id"), "drop_box_type", (int)box,
                    "discarded", discarded, "quantity", item.Int("quantity")));
            }

            // Exp: the user by the stamina spent, each card of the deck (the mvp more) and each pair's familiarity.
            int stamina = stage.Int("stamina_usage");
            AddUserExp(user, stamina * SettingInt("user_exp_per_stamina"));
            long mvp = Long(result, "mvp_deck_card_id");
            var deck = user.Decks.FirstOrDefault(d => d.Id == t.DeckId);
            var resultCards = new List<JsonData>();
            var familiarities = new List<JsonData>();
            foreach (var set in deck?.Cards.Where(s => s.UserCardId != null) ?? Enumerable.Empty<DeckCard>())
            {
                JsonData Gain(long cardId)
                {
                    var card = FindCard(user, cardId);
                    var json = Obj("user_card_id", card.Id, "master_id", card.MasterId, "before_exp", card.Exp, "before_level", card.Level);
                    AddCardExp(card, stamina * SettingInt("card_exp_per_stamina") * (set.Id == mvp ? 3 : 2) / 2);
                    json["exp"] = card.Exp;
                    json["level"] = card.Level;
                    return json;
                }
                var main = Gain(set.UserCardId.Value);
                main["id"] = set.Id;
                main["support"] = set.SupportUserCardId == null ? null : Gain(set.SupportUserCardId.Value);
                resultCards.Add(main);
                if (set.SupportUserCardId != null)
                {
                    long a = CardMaster(FindCard(user, set.UserCardId.Value).MasterId).Long("character_id"), b = CardMaster(FindCard(user, set.SupportUserCardId.Value).MasterId).Long("character_id");
                    if (a == b) continue;
                    var f = AddFamiliarity(user, a, b, SettingInt("battle_familiarity"));
                    f["character_group"] = Math.Min(a, b) + "-" + Math.Max(a, b);
                    familiarities.Add(f);
                }
            }

            var supporters = new List<JsonData>();
            var supporter = t.SupportCardId == 0 ? default : Supporters(user).FirstOrDefault(s => (long)s.json["leader_card"]["id"] == t.SupportCardId);
            if (supporter.json != null)
            {
                user.FriendPoint += (int)supporter.json["friend_point"];
                var json = supporter.json;
                json["requestable"] = !(bool)json["fellow"] && user.Friends.Count < FriendCapacity(user);
                supporters.Add(json);
            }

            var userJson = Obj("exp", user.Exp, "level", user.Level, "money", user.Money, "friend_point", user.FriendPoint);
            foreach (var key in before.Keys) userJson[key] = before[key];
            string p = Prefix(isEvent);
            return Obj(
                "chapter", ChapterJson(user, Master.ById(p + "chapters", stage.Long(p + "chapter_id")), isEvent),
                "episode", EpisodeJson(user, Master.ById(p + "episodes", stage.Long(p + "episode_id")), isEvent),
                "stage", StageJson(user, stageId, isEvent),
                "battle_result", Obj("deck", Obj("id", (int)t.DeckId, "cards", Arr(resultCards)), "familiarities", Arr(familiarities), "user", userJson,
                    "drop_rewards", Arr(drops), "score_rewards", Arr(scoreRewards), "supporters", Arr(supporters)));
        }

        /// <summary>The stage's episode at its difficulty has every stage finished and as many scores as three a battle.</summary>
        bool Completed(User user, Row stage, bool isEvent)
        {
            var stages = Master.Rows("SELECT id, kind FROM " + Prefix(isEvent) + "stages WHERE " + Prefix(isEvent) + "episode_id = $1 AND difficulty = $2",
                stage.Long(Prefix(isEvent) + "episode_id"), stage.Int("difficulty"));
            var progress = stages.Select(s => Progress(user, s.Long("id"), isEvent)).ToList();
            return progress.All(p => p?.Finished == true)
                && progress.Sum(p => p.Scores.Count) >= 3 * stages.Count(s => s.Int("kind") != (int)StoryConstants.StoryType.Scene);
        }

        /// <summary>Gives a reward; an enhancement item the box has no room for goes to the present box (discarded from the result).</summary>
        bool GiveOrBox(User user, int category, long masterId, int quantity, string message)
        {
            if (category == (int)ItemCategory.EnhancementItem && !RoomFor(user, quantity))
            {
                AddGift(user, category, masterId, quantity, message);
                return true;
            }
            Grant(user, category, masterId, quantity);
            return false;
        }
    }
}
