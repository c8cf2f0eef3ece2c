// Stand-in of the game server: other players and friends. The other players are the seed's players (they
// answer friend requests as their row says, and some ask the new user) and any other user of this state;
// a player is named by its user code. They are also the supporters a story battle may take along.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVILOR.Friend;
using LitJson;

namespace GameServer
{
    public class FellowRequest
    {
        public long Id;
        public string FromCode;
        public int Status;
        public long CreatedAt;
    }

    public partial class Server
    {
        /// <summary>Another player as the friend calls see it: a seed player or another user.</summary>
        class Player
        {
            public string Code, Nickname, Comment;
            public int Level, FellowshipCount;
            public long LastLogin;
            public Row Seed;
            public User User;
        }

        /// <summary>The id of a seed player's leader set, clear of the ids this state hands out.</summary>
        const long SeedDeckCard = 9000000000;

        IEnumerable<Player> Players(User self)
        {
            foreach (var p in Master.Rows("SELECT * FROM players ORDER BY id"))
            {
                yield return new Player { Code = p.Str("code"), Nickname = p.Str("nickname"), Comment = p.Str("comment"), Level = p.Int("level"),
                    FellowshipCount = p.Int("fellowship_count"), LastLogin = Now - p.Long("last_login_minutes") * 60, Seed = p };
            }
            foreach (var u in State.Users.Where(u => u != self && u.Nickname.Length > 0))
            {
                yield return new Player { Code = u.Code, Nickname = u.Nickname, Comment = u.Comment, Level = u.Level, FellowshipCount = u.Friends.Count,
                    LastLogin = u.StaminaAt, User = u };
            }
        }

        Player FindPlayer(User self, string code) => Players(self).FirstOrDefault(p => p.Code == code) ?? throw new ApiError(404, "A0201", "no user " + code);

        /// <summary>A player's leader: a seed player's leader and support cards, or a user's first deck's leader set.</summary>
        JsonData LeaderCard(Player p)
        {
            if (p.Seed != null)
            {
                JsonData Seeded(long masterId, int level, int potential, long id)
                {
                    var json = CardJson(new Card { Id = id, MasterId = masterId, Level = level, Potential = potential, EvolutionLevel = CardMaster(masterId).Int("evolution_level") });
                    json["user_card_id"] = id;
                    return json;
                }
                var leader = Seeded(p.Seed.Long("leader_card_master_id"), p.Seed.Int("leader_level"), p.Seed.Int("leader_potential"), SeedDeckCard + p.Seed.Long("id") * 10);
                leader["support"] = p.Seed.Long("support_card_master_id") > 0
                    ? Seeded(p.Seed.Long("support_card_master_id"), p.Seed.Int("support_level"), 0, SeedDeckCard + p.Seed.Long("id") * 10 + 1) : Obj("id", 0L, "user_card_id", null);
                leader["accessories"] = Arr(Array.Empty<object>());
                return leader;
            }
            var deck = p.User.Decks.First();
            var set = DeckJson(p.User, deck)["cards"].Cast<JsonData>().FirstOrDefault(s => (long)s["id"] == (deck.LeaderDeckCardId ?? -1));
            return set ?? Obj("id", 0L, "user_card_id", null, "support", Obj("id", 0L, "user_card_id", null), "accessories", Arr(Array.Empty<object>()));
        }

        JsonData UserInfo(Player p) => Obj("id", p.Code, "nickname", p.Nickname, "comment", p.Comment, "level", p.Level, "accessed_at", (int)p.LastLogin,
            "fellowship_count", p.FellowshipCount, "leader_card", LeaderCard(p));

        /// <summary>A supporter as FriendPropertyData reads it; its leader set's id is the supporting_deck_card_id of a quest.</summary>
        JsonData Supporter(User user, Player p)
        {
            var leader = LeaderCard(p);
            bool fellow = user.Friends.Contains(p.Code);
            long Character(JsonData card) => card != null && card.Keys.Contains("master_id") ? CardMaster((long)card["master_id"]).Long("character_id") : 0;
            return Obj("id", (int)((long)leader["id"] % int.MaxValue), "level", p.Level, "friend_point", SettingInt(fellow ? "friend_point_fellow" : "friend_point_guest"),
                "fellow", fellow, "nickname", p.Nickname, "accessed_at", (int)p.LastLogin, "leader_card", leader, "user_id", p.Code,
                "last_login", (int)p.LastLogin, "profile", Obj("nickname", p.Nickname, "comment", p.Comment),
                "leader_pairs", Obj("id", (int)((long)leader["id"] % int.MaxValue), "primary", (int)Character(leader), "secondary", (int)Character(leader["support"])));
        }

        /// <summary>The players a story battle may take along: friends first, then guests.</summary>
        List<(Player player, JsonData json)> Supporters(User user) => Players(user).Where(p => p.Code != user.Code)
            .OrderByDescending(p => user.Friends.Contains(p.Code)).ThenBy(p => p.Code).Take(SettingInt("supporter_count"))
            .Select(p => (p, Supporter(user, p))).ToList();

        int FriendCapacity(User user) => UserLevel(user).Int("max_fellow");

        void MakeFriends(User user, Player p)
        {
            if (user.Friends.Contains(p.Code)) return;
            if (user.Friends.Count >= FriendCapacity(user)) throw new ApiError(422, "E8002", "no room for more friends");
            user.Friends.Add(p.Code);
            user.AddCount("friends");
            if (p.User != null && !p.User.Friends.Contains(user.Code))
            {
                p.User.Friends.Add(user.Code);
                p.User.AddCount("friends");
            }
        }

        JsonData RequestJson(User user, FellowRequest r) => Obj("id", r.Id, "status", r.Status, "created_at", (int)r.CreatedAt,
            "from_user", UserInfo(Players(user).FirstOrDefault(p => p.Code == r.FromCode) ?? SelfPlayer(user)));

        Player SelfPlayer(User user) => new Player { Code = user.Code, Nickname = user.Nickname, Comment = user.Comment, Level = user.Level,
            FellowshipCount = user.Friends.Count, LastLogin = Now, User = user };

        /// <summary>The seed players that ask a new user to be friends.</summary>
        void SeedRequests(User user)
        {
            foreach (var p in Master.Rows("SELECT * FROM players WHERE sends_request = 1 ORDER BY id"))
            {
                user.FellowRequests.Add(new FellowRequest { Id = State.NewId(), FromCode = p.Str("code"), Status = (int)FellowRequestStatus.REQUESTED, CreatedAt = Now });
            }
        }

        void RouteFriends()
        {
            Route("GET", "/users/([-_a-zA-Z0-9]+)", c => Obj("user", UserInfo(c.Segment() == c.User.Code ? SelfPlayer(c.User) : FindPlayer(c.User, c.Segment()))));
            Route("GET", "/my/fellowships", c => Obj("fellowships", Dict(Players(c.User).Where(p => c.User.Friends.Contains(p.Code)), p => long.Parse(p.Code), UserInfo)));
            Route("DELETE", "/my/fellowships/([-_a-zA-Z0-9]+)", c =>
            {
                var code = c.Segment();
                if (!c.User.Friends.Remove(code)) throw new ApiError(404, "E8003", "not a friend: " + code);
                State.ByCode(code)?.Friends.Remove(c.User.Code);
                return Obj();
            });
            Route("GET", "/my/fellow_requests", c => Obj("fellow_requests", Dict(c.User.FellowRequests.Where(r => r.Status == (int)FellowRequestStatus.REQUESTED),
                r => r.Id, r => RequestJson(c.User, r))));
            Route("PUT", "/my/fellow_requests/(\\d+)", c =>
            {
                var r = c.User.FellowRequests.FirstOrDefault(x => x.Id == c.Id() && x.Status == (int)FellowRequestStatus.REQUESTED)
                    ?? throw new ApiError(404, "E8004", "no open request " + c.Id());
                var status = Int(Member(c.Body, "fellow_request"), "status");
                if (status != (int)FellowRequestStatus.ACCEPTED && status != (int)FellowRequestStatus.REJECTED) throw new ApiError(422, "E8005", "a request is accepted or rejected");
                if (status == (int)FellowRequestStatus.ACCEPTED) MakeFriends(c.User, FindPlayer(c.User, r.FromCode));
                r.Status = status;
                return Obj("fellow_request", RequestJson(c.User, r));
            });
            // A seed player answers at once as its row says; another user finds the request in its list.
            Route("POST", "/users/([-_a-zA-Z0-9]+)/fellow_requests", c =>
            {
                var p = FindPlayer(c.User, c.Segment());
                if (p.Code == c.User.Code || c.User.Friends.Contains(p.Code)) throw new ApiError(409, "E8006", "already friends");
                var r = new FellowRequest { Id = State.NewId(), FromCode = c.User.Code, Status = (int)FellowRequestStatus.REQUESTED, CreatedAt = Now };
                if (p.User != null)
                {
                    if (p.User.FellowRequests.Any(x => x.FromCode == c.User.Code && x.Status == (int)FellowRequestStatus.REQUESTED)) throw new ApiError(409, "E8007", "asked already");
                    p.User.FellowRequests.Add(r);
                }
                else if (p.Seed.Bool("accepts_request"))
                {
                    MakeFriends(c.User, p);
                    r.Status = (int)FellowRequestStatus.ACCEPTED;
                }
                else
                {
                    r.Status = (int)FellowRequestStatus.REJECTED;
                }
                return Obj("fellow_request", RequestJson(c.User, r));
            });
            Route("GET", "/my/supporters", c =>
            {
                var all = Supporters(c.User);
                return Obj("friends", Dict(all.Where(s => (bool)s.json["fellow"]), s => (int)s.json["id"], s => s.json),
                    "guest", Dict(all.Where(s => !(bool)s.json["fellow"]), s => (int)s.json["id"], s => s.json),
                    "supporters", Dict(all, s => (int)s.json["id"], s => s.json));
            });
        }
    }
}
