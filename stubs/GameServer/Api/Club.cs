// Stand-in of the game server: club activity. The user does the requests other players post (a pair of its
// cards in one of its slots, for the request's time, or at once for billing points) and posts its own
// request sheets, which the sheet's seed player takes on at once and finishes after the sheet's time.
using System;
using System.Linq;
using LitJson;
using Y3.Data;

namespace GameServer
{
    public class ClubSlot
    {
        public long Id, Primary, Secondary, ChallengeId, Termination;
        public string RequestId;
    }

    public class OrderedSheet
    {
        public long Id, SheetItemId, MasterId, OrderedAt, FinishedAt;
        public string Challenger;
    }

    public partial class Server
    {
        void RouteClub()
        {
            Route("GET", "/my/activity_request_sheets", c => Obj("activity_request_sheets", Dict(c.User.ClubSheets.Where(s => s.Quantity > 0), s => s.Id, s =>
                Obj("id", s.Id, "master_id", s.MasterId, "title", SheetTitle(s.MasterId), "time", SheetReward(s.MasterId).Int("time"), "expired_at", 0, "quantity", s.Quantity))));

            Route("GET", "/my/ordered_activity_request_sheets", c => Obj("ordered_activity_request_sheets", Dict(c.User.OrderedSheets, o => o.Id, OrderedJson)));
            Route("POST", "/my/ordered_activity_request_sheets", c =>
            {
                var sheet = FindItem(c.User.ClubSheets, Long(Member(c.Body, "ordered_activity_request_sheet"), "user_activity_request_sheet_id"));
                if (sheet.Quantity <= 0) throw new ApiError(422, "E9001", "no sheet left");
                sheet.Quantity--;
                var reward = SheetReward(sheet.MasterId);
                var o = new OrderedSheet { Id = State.NewId(), SheetItemId = sheet.Id, MasterId = sheet.MasterId, OrderedAt = Now, FinishedAt = Now + reward.Int("time"),
                    Challenger = Master.ById("players", reward.Long("challenger_player_id"))?.Str("nickname") ?? string.Empty };
                c.User.OrderedSheets.Add(o);
                return Obj("ordered_activity_request_sheet", OrderedJson(o));
            });
            Route("DELETE", "/my/ordered_activity_request_sheets/(\\d+)", c =>
            {
                var o = Ordered(c.User, c.Id());
                if (Now >= o.FinishedAt) throw new ApiError(409, "E9002", "the request is done already");
                c.User.OrderedSheets.Remove(o);
                FindItem(c.User.ClubSheets, o.SheetItemId).Quantity++;
                return Obj();
            });
            Route("PUT", "/my/ordered_activity_request_sheets/(\\d+)", c =>
            {
                var o = Ordered(c.User, c.Id());
                if (Now < o.FinishedAt) throw new ApiError(409, "E9003", "the request is not done yet");
                c.User.OrderedSheets.Remove(o);
                var reward = SheetReward(o.MasterId);
                AddGift(c.User, reward.Int("item_category_id"), reward.Long("master_id"), reward.Int("quantity"), SheetTitle(o.MasterId));
                return Obj("ordered_activity_request_sheet", OrderedJson(o), "result", Obj("challenge_id", o.Id, "big_hit", false,
                    "item_name", ItemName(reward.Int("item_category_id"), reward.Long("master_id")), "quantity", reward.Int("quantity"),
                    "item_category_id", reward.Int("item_category_id"), "giftbox", true, "master_id", reward.Long("master_id"), "unit_exp", 0,
                    "familiarity", Obj("exp", 0, "before", 0, "after", 0)));
            });

            Route("GET", "/my/club/activity_requests", c => Obj("activity_requests", Dict(Master.Rows("SELECT rowid AS n, * FROM club_requests ORDER BY id")
                .Where(r => RequestOpen(c.User, r.Str("id"))), r => r.Long("n"), r => Obj("id", r.Str("id"),
                "owner_name", Master.ById("players", r.Long("player_id"))?.Str("nickname") ?? string.Empty, "master_id", r.Long("sheet_id"),
                "title", SheetTitle(r.Long("sheet_id")), "time", r.Int("time"), "expired_at", (int)NextGameDay(), "description", r.Str("description")))));
            Route("POST", "/my/club/activity_requests/([-_a-zA-Z0-9]+)/lock", c => Obj("locked", Master.Row("SELECT id FROM club_requests WHERE id = $1", c.Segment()) != null
                && RequestOpen(c.User, c.Segment())));
            Route("GET", "/my/club/activity_slots", c => Obj("activity_slots", Dict(Slots(c.User), s => s.Id, s => SlotJson(c.User, s))));

            Route("POST", "/my/club/activity_challenges", c =>
            {
                var body = Member(c.Body, "challenge");
                var rid = Text(body, "activity_request_id");
                var request = Master.Row("SELECT * FROM club_requests WHERE id = $1", rid) ?? throw new ApiError(404, "E9004", "no request " + rid);
                if (!RequestOpen(c.User, rid)) throw new ApiError(409, "E9005", "the request is taken");
                var pair = Member(body, "activity_slot");
                var slot = Slots(c.User).FirstOrDefault(s => s.Id == Long(pair, "id")) ?? throw new ApiError(404, "E9006", "no slot " + Long(pair, "id"));
                if (slot.RequestId != null) throw new ApiError(409, "E9007", "the slot is busy");
                long primary = Long(pair, "primary_user_card_id"), secondary = Long(pair, "secondary_user_card_id");
                if (primary == secondary || c.User.Cards.All(x => x.Id != primary) || c.User.Cards.All(x => x.Id != secondary)
                    || c.User.ClubSlots.Any(s => s.RequestId != null && (new[] { s.Primary, s.Secondary }.Contains(primary) || new[] { s.Primary, s.Secondary }.Contains(secondary))))
                    throw new ApiError(422, "E9008", "two different free cards of the user's");
                slot.RequestId = rid;
                slot.Primary = primary;
                slot.Secondary = secondary;
                slot.ChallengeId = State.NewId();
                slot.Termination = Now + request.Int("time");
                return Obj("challenge", Obj("id", slot.ChallengeId, "termination_time", (int)slot.Termination, "activity_request_id", rid, "activity_slot_id", slot.Id));
            });
            Route("POST", "/my/club/activity_challenges/(\\d+)/transactions", c =>
            {
                Challenge(c.User, c.Id());
                CheckPrice(c.User, SettingInt("club_quick_finish_price"));
                return Obj("transaction", Obj("id", NewTransaction(c.User, "club_finish", c.Id()).Id, "challenge_id", c.Id()));
            });
            Route("PUT", "/my/club/activity_challenges/(\\d+)/transactions/(\\d+)", c =>
            {
                var slot = Challenge(c.User, c.Id(1));
                Settle(c.User, c.Id(2), "club_finish", c.Id(1));
                PayBilling(c.User, SettingInt("club_quick_finish_price"));
                slot.Termination = Math.Min(slot.Termination, Now);
                return Obj("transaction", Obj("id", c.Id(2), "challenge_id", c.Id(1)));
            });
            Route("POST", "/my/club/activity_challenges/(\\d+)/result", c =>
            {
                var slot = Challenge(c.User, c.Id());
                if (Now < slot.Termination) throw new ApiError(409, "E9009", "the challenge is not over");
                var r = Master.Row("SELECT * FROM club_requests WHERE id = $1", slot.RequestId);
                bool bigHit = random.NextDouble() < SettingInt("club_big_hit_percent") / 100.0;
                int quantity = r.Int("quantity") * (bigHit ? 2 : 1);
                Grant(c.User, r.Int("item_category_id"), r.Long("master_id"), quantity);
                foreach (var id in new[] { slot.Primary, slot.Secondary }) AddCardExp(FindCard(c.User, id), r.Int("unit_exp"));
                var familiarity = AddFamiliarity(c.User, CardMaster(FindCard(c.User, slot.Primary).MasterId).Long("character_id"),
                    CardMaster(FindCard(c.User, slot.Secondary).MasterId).Long("character_id"), r.Int("familiarity"));
                c.User.AddCount("club:" + slot.RequestId + ":" + GameDay());
                var result = Obj("challenge_id", slot.ChallengeId, "big_hit", bigHit, "item_name", ItemName(r.Int("item_category_id"), r.Long("master_id")),
                    "quantity", quantity, "item_category_id", r.Int("item_category_id"), "giftbox", false, "master_id", r.Long("master_id"), "unit_exp", r.Int("unit_exp"),
                    "familiarity", Obj("exp", r.Int("familiarity"), "before", (int)familiarity["before_rank"], "after", (int)familiarity["rank"]));
                slot.RequestId = null;
                slot.Primary = slot.Secondary = slot.ChallengeId = slot.Termination = 0;
                return Obj("result", result);
            });
        }

        string SheetTitle(long masterId) => Master.ById("activity_request_sheets", masterId)?.Str("title") ?? string.Empty;

        Row SheetReward(long masterId) => Master.Row("SELECT * FROM club_sheet_rewards WHERE sheet_id = $1", masterId) ?? throw new ApiError(404, "E9010", "no sheet " + masterId);

        OrderedSheet Ordered(User user, long id) => user.OrderedSheets.FirstOrDefault(o => o.Id == id) ?? throw new ApiError(404, "E9011", "no request " + id);

        JsonData OrderedJson(OrderedSheet o) => Obj("id", o.Id, "master_id", o.MasterId, "title", SheetTitle(o.MasterId), "time", (int)(o.FinishedAt - o.OrderedAt),
            "expired_at", 0, "user_activity_request_sheet_id", (int)o.SheetItemId, "finished_at", (int)o.FinishedAt, "challenger_name", o.Challenger);

        /// <summary>A request is open to the user once a game day, while none of its slots holds it.</summary>
        bool RequestOpen(User user, string rid) => user.Count("club:" + rid + ":" + GameDay()) == 0 && user.ClubSlots.All(s => s.RequestId != rid);

        long NextGameDay() => DateTimeOffset.Parse(GameDay()).AddDays(1).AddHours(4).ToUnixTimeSeconds();

        System.Collections.Generic.List<ClubSlot> Slots(User user)
        {
            while (user.ClubSlots.Count < SettingInt("club_slot_count")) user.ClubSlots.Add(new ClubSlot { Id = State.NewId() });
            return user.ClubSlots;
        }

        JsonData SlotJson(User user, ClubSlot s)
        {
            var r = s.RequestId == null ? null : Master.Row("SELECT * FROM club_requests WHERE id = $1", s.RequestId);
            return Obj("id", s.Id, "activity_request_id", s.RequestId ?? string.Empty, "master_id", r?.Long("sheet_id") ?? 0L,
                "primary_user_card_id", s.Primary, "secondary_user_card_id", s.Secondary, "challenge_id", s.ChallengeId,
                "owner_name", r == null ? string.Empty : Master.ById("players", r.Long("player_id"))?.Str("nickname") ?? string.Empty,
                "termination_time", (int)s.Termination, "title", r == null ? string.Empty : SheetTitle(r.Long("sheet_id")));
        }

        ClubSlot Challenge(User user, long id) => user.ClubSlots.FirstOrDefault(s => s.ChallengeId == id && s.RequestId != null) ?? throw new ApiError(404, "E9012", "no challenge " + id);

        void CheckPrice(User user, int points)
        {
            if (user.FreeBillingPoint + user.PaidBillingPoint < points) throw new ApiError(422, "A2306", "not enough billing points");
        }
    }
}
