// Stand-in of the game server: gachas (the server's gacha_products, lineups and prizes), the user's
// tickets and draws. A draw is made by a POST (the price is checked) and settled by a PUT (the price is
// taken and the prizes drawn by weight); a lineup marked once or daily is drawn once ever or once a game day.
// A lineup is consumable while it is open to the user and the user has its price.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVILOR.Data;
using LitJson;
using Y3.Data;

namespace GameServer
{
    public partial class Server
    {
        void RouteGacha()
        {
            Route("GET", "/gachas", c => Obj("gachas", Arr(Master.Rows("SELECT * FROM gacha_products ORDER BY id").Where(g => GachaOpen(g.Long("id"))).Select(g => Obj(
                "id", g.Long("id"), "name", g.Str("name"), "description", g.Str("description"), "start_at", g.Int("start_at"), "end_at", g.Int("end_at"),
                "banner_id", g.Long("banner_id"), "kind", g.Int("kind"),
                "detail_url", BaseUrl + "/web/gachas/" + g.Long("id"), "caution_url", BaseUrl + "/web/articles/terms",
                "lineups", Arr(Master.Rows("SELECT * FROM gacha_lineups WHERE product_id = $1 ORDER BY id", g.Long("id")).Select(l => Obj(
                    "id", l.Long("id"), "consumable", LineupOpen(c.User, l) && Pay(c.User, l, false), "consumption_resource_id", l.Int("consumption_resource_id"),
                    "consumption_amount", l.Int("consumption_amount"), "lot_count", l.Int("lot_count"))).ToList()),
                "pickup_content", Obj("item_category_id", g.Int("pickup_item_category_id"), "master_id", g.Long("pickup_master_id")))).ToList())));

            // A ticket a unit, as GachaTicketData reads it.
            Route("GET", "/my/gacha_tickets", c => Obj("gacha_tickets", Arr(c.User.GachaTickets.SelectMany(t =>
            {
                var m = Master.ById("gacha_tickets", t.MasterId);
                return Enumerable.Range(0, t.Quantity).Select(i => Obj("id", t.Id * 1000 + i, "master_id", t.MasterId, "expired_at", 0,
                    "consumption_resource_id", m.Int("consumption_resource_id"), "kind_id", m.Int("gacha_kind")));
            }).ToList())));

            Route("POST", "/gachas/(\\d+)/lineups/(\\d+)/transactions", c =>
            {
                var lineup = Lineup(c.User, c.Id(1), c.Id(2));
                int lots = Int(Member(c.Body, "transaction"), "lot_count");
                if (lots != lineup.Int("lot_count")) throw new ApiError(422, "E7001", "the lineup draws " + lineup.Int("lot_count"));
                if (!Pay(c.User, lineup, false)) throw NotEnough(lineup);
                return Obj("transaction", Obj("id", NewTransaction(c.User, "gacha", c.Id(2), c.Id(1)).Id, "gacha_id", c.Id(1)));
            });

            Route("PUT", "/gachas/(\\d+)/lineups/(\\d+)/transactions/(\\d+)", c =>
            {
                var lineup = Lineup(c.User, c.Id(1), c.Id(2));
                Settle(c.User, c.Id(3), "gacha", c.Id(2));
                if (!Pay(c.User, lineup, true)) throw NotEnough(lineup);
                if (lineup.Str("once_per") != string.Empty) c.User.AddCount(LineupCounter(lineup));
                var prizes = Master.Rows("SELECT * FROM gacha_prizes WHERE product_id = $1", c.Id(1));
                var items = new List<JsonData>();
                var cards = new List<Card>();
                int best = 0;
                for (int i = 0; i < lineup.Int("lot_count"); i++)
                {
                    var prize = Pick(prizes);
                    int category = prize.Int("item_category_id");
                    long masterId = prize.Long("master_id");
                    bool isNew = category == (int)ItemCategory.Card ? c.User.Cards.All(x => CardMaster(x.MasterId).Long("base_card_id") != CardMaster(masterId).Long("base_card_id"))
                        : category == (int)ItemCategory.Accessory && c.User.Accessories.All(a => a.MasterId != masterId);
                    var made = Grant(c.User, category, masterId, prize.Int("quantity"));
                    if (made is Card card)
                    {
                        if (!cards.Contains(card)) cards.Add(card);
                        best = Math.Max(best, CardMaster(masterId).Int("rarity"));
                    }
                    long id = made is Card k ? k.Id : made is Accessory a ? a.Id : made is Item it ? it.Id : 0;
                    items.Add(Obj("id", id, "master_id", masterId, "item_category_id", category, "is_new", isNew,
                        "accessory_animation_id", category == (int)ItemCategory.Accessory && !isNew ? 2 : 1));
                }
                c.User.AddCount("gacha_draws", lineup.Int("lot_count"));
                // The show grows with the best card drawn: the god tree's colour, its effect and the entry.
                int n = (int)MasterData.ClientEnum("CardRarity", "N");
                int level = Math.Max(1, best - n + 1);
                return Obj("gacha_results", Obj(
                    "animation", Obj("back_effect", level >= 3 ? 2 : 1, "chara_appear", Math.Min(3, level), "color_before", Math.Max(1, level - random.Next(2)), "color_after", level),
                    "items", Arr(items),
                    "update_cards", Arr(cards.Select(CardJson).ToList())));
            });
        }

        /// <summary>A gacha is open between its start and end (0 for no limit).</summary>
        public bool GachaOpen(long productId)
        {
            var g = Master.ById("gacha_products", productId);
            return g != null && (g.Long("start_at") == 0 || g.Long("start_at") <= Now) && (g.Long("end_at") == 0 || Now < g.Long("end_at"));
        }

        Row Lineup(User user, long gachaId, long lineupId)
        {
            if (!GachaOpen(gachaId)) throw new ApiError(404, "E7002", "no open gacha " + gachaId);
            var lineup = Master.Row("SELECT * FROM gacha_lineups WHERE id = $1 AND product_id = $2", lineupId, gachaId) ?? throw new ApiError(404, "E7003", "no lineup " + lineupId);
            if (!LineupOpen(user, lineup)) throw new ApiError(409, "E7004", "the lineup is drawn already");
            return lineup;
        }

        /// <summary>A lineup drawn once ever ("ever") or once a game day ("day") counts its draws under its own counter.</summary>
        string LineupCounter(Row lineup) => "lineup:" + lineup.Long("id") + (lineup.Str("once_per") == "day" ? ":" + GameDay() : string.Empty);

        bool LineupOpen(User user, Row lineup) => lineup.Str("once_per") == string.Empty || user.Count(LineupCounter(lineup)) == 0;

        ApiError NotEnough(Row lineup) => new ApiError(422, "E7005", "not enough " + (ConsumptionResourceId)lineup.Int("consumption_resource_id"));

        /// <summary>Tells whether the user has the lineup's price in its consumption resource, and takes it if asked.</summary>
        bool Pay(User user, Row lineup, bool take)
        {
            int amount = lineup.Int("consumption_amount");
            var resource = (ConsumptionResourceId)lineup.Int("consumption_resource_id");
            bool enough;
            switch (resource)
            {
                case ConsumptionResourceId.BillingPoint:
                case ConsumptionResourceId.DailyBillingPoint:
                    enough = user.FreeBillingPoint + user.PaidBillingPoint >= amount;
                    if (enough && take)
                    {
                        // Free points go first.
                        int free = Math.Min(user.FreeBillingPoint, amount);
                        user.FreeBillingPoint -= free;
                        user.PaidBillingPoint -= amount - free;
                    }
                    break;
                case ConsumptionResourceId.FriendPoint:
                    enough = user.FriendPoint >= amount;
                    if (enough && take) user.FriendPoint -= amount;
                    break;
                case ConsumptionResourceId.GameCoinPoint:
                    enough = user.Money >= amount;
                    if (enough && take) user.Money -= amount;
                    break;
                case ConsumptionResourceId.BraveCoinPoint:
                    enough = user.BraveCoin >= amount;
                    if (enough && take) user.BraveCoin -= amount;
                    break;
                default:
                    // Tickets of the gacha's kind, one a draw.
                    var kind = Master.ById("gacha_products", lineup.Long("product_id")).Int("kind");
                    var tickets = user.GachaTickets.Where(t => Master.ById("gacha_tickets", t.MasterId).Int("gacha_kind") == kind).ToList();
                    enough = tickets.Sum(t => t.Quantity) >= amount;
                    for (int left = amount; enough && take && left > 0; left--)
                    {
                        var t = tickets.First(x => x.Quantity > 0);
                        if (--t.Quantity == 0) user.GachaTickets.Remove(t);
                    }
                    break;
            }
            return enough;
        }

        Row Pick(List<Row> prizes)
        {
            int roll = random.Next(prizes.Sum(p => p.Int("weight")));
            foreach (var p in prizes)
            {
                if ((roll -= p.Int("weight")) < 0) return p;
            }
            return prizes[prizes.Count - 1];
        }
    }
}
