// Stand-in of the game's server: the home screen's calls (header, checkin and login bonuses, banners)
// and the user's inventory as the entities read it (cards, accessories, items, decks, familiarities).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Y3.Constants;
using Y3.Data;

namespace GameServer
{
    public partial class Server
    {
        void RouteHome()
        {
            Route("GET", "/my/header", c => Obj("header", Header(c.User)));
            Route("POST", "/my/checkin", c => Obj("login_bonuses", Checkin(c.User)));
            Route("GET", "/banners", c => Obj("banners", Banners(c.User)));
            Route("GET", "/my/cards", c => Obj("cards", Dict(c.User.Cards, x => x.Id, CardJson)));
            Route("GET", "/my/accessories", c => Obj("accessories", Dict(c.User.Accessories, x => x.Id, AccessoryJson)));
            Route("GET", "/my/enhancement_items", c => Obj("enhancement_items", Arr(c.User.EnhancementItems.Select(EnhancementItemJson))));
            Route("GET", "/my/evolution_items", c => Obj("evolution_items", Dict(c.User.EvolutionItems, x => x.Id, ItemJson)));
            Route("GET", "/my/stamina_items", c => Obj("stamina_items", Dict(c.User.StaminaItems, x => x.Id, ItemJson)));
            Route("GET", "/my/decks", c => Obj("decks", Arr(c.User.Decks.Select(d => DeckJson(c.User, d))), "deck", null));
            Route("GET", "/my/character_familiarities", c => Obj("character_familiarities",
                Dict(c.User.Familiarities.Select((f, i) => (i, f)), x => x.i + 1, x => FamiliarityJson(x.f.Key, x.f.Value))));
        }

        // The user's level and stamina -------------------------------------------------------------------

        public Row UserLevel(User user) => Master.Row("SELECT * FROM user_levels WHERE level = $1", user.Level)
            ?? throw new InvalidOperationException("seed user_levels has no level " + user.Level);

        /// <summary>Stamina now: one point per recovery interval up to the maximum; what lies above it stays.</summary>
        public int Stamina(User user) => Recovered(user.Stamina, user.StaminaAt, UserLevel(user).Int("max_stamina"), SettingInt("stamina_recovery_second"));

        public int WeekdayStamina(User user) => Recovered(user.WeekdayStamina, user.WeekdayStaminaAt, SettingInt("max_weekday_stamina"), SettingInt("weekday_stamina_recovery_second"));

        int Recovered(int stored, long at, int max, int interval)
        {
            if (stored >= max) return stored;
            return (int)Math.Min(max, stored + (Now - at) / interval);
        }

        long FullAt(int stored, long at, int max, int interval)
        {
            if (stored >= max) return 0;
            return at + (long)(max - stored) * interval;
        }

        /// <summary>Sets stamina to value now, keeping the part of the running interval already recovered.</summary>
        public void SetStamina(User user, int value)
        {
            int max = UserLevel(user).Int("max_stamina"), interval = SettingInt("stamina_recovery_second");
            long since = user.Stamina >= max ? 0 : (Now - user.StaminaAt) % interval;
            user.Stamina = value;
            user.StaminaAt = Now - (value >= max ? 0 : since);
        }

        public void SetWeekdayStamina(User user, int value)
        {
            int max = SettingInt("max_weekday_stamina"), interval = SettingInt("weekday_stamina_recovery_second");
            long since = user.WeekdayStamina >= max ? 0 : (Now - user.WeekdayStaminaAt) % interval;
            user.WeekdayStamina = value;
            user.WeekdayStaminaAt = Now - (value >= max ? 0 : since);
        }

        public JsonData Header(User user)
        {
            var level = UserLevel(user);
            int max = level.Int("max_stamina"), weekdayMax = SettingInt("max_weekday_stamina");
            int stamina = Stamina(user), weekday = WeekdayStamina(user);
            SetStamina(user, stamina);
            SetWeekdayStamina(user, weekday);
            return Obj(
                "billing_point", user.FreeBillingPoint + user.PaidBillingPoint,
                "exceeded_stamina", Math.Max(0, stamina - max),
                "exceeded_weekday_stamina", Math.Max(0, weekday - weekdayMax),
                "exp", user.Exp,
                "friend_point", user.FriendPoint,
                "has_complete_mission", HasCompleteMission(user),
                "has_present", user.Gifts.Any(g => g.ReceivedAt == null),
                "level", user.Level,
                "max_stamina", max,
                "max_weekday_stamina", weekdayMax,
                "money", user.Money,
                "next_level_exp", level.Int("max_exp"),
                "stamina", stamina,
                "stamina_full_recover_at", (int)FullAt(user.Stamina, user.StaminaAt, max, SettingInt("stamina_recovery_second")),
                "stamina_recovery_second", SettingInt("stamina_recovery_second"),
                "weekday_stamina", weekday,
                "weekday_stamina_full_recover_at", (int)FullAt(user.WeekdayStamina, user.WeekdayStaminaAt, weekdayMax, SettingInt("weekday_stamina_recovery_second")),
                "weekday_stamina_recovery_second", SettingInt("weekday_stamina_recovery_second"),
                "brave_coin", user.BraveCoin,
                "enhancement_item_capacity", ItemCapacity(user));
        }

        public int ItemCapacity(User user) => UserLevel(user).Int("enhancement_item_capacity") + user.ExtraItemCapacity;

        /// <summary>Adds exp and raises the level through user_levels; a level up fills the stamina.</summary>
        public void AddUserExp(User user, int exp)
        {
            user.Exp += exp;
            Row level;
            while ((level = UserLevel(user)).Int("max_exp") > 0 && user.Exp >= level.Int("max_exp")
                && Master.Row("SELECT id FROM user_levels WHERE level = $1", user.Level + 1) != null)
            {
                user.Level++;
                SetStamina(user, Math.Max(Stamina(user), UserLevel(user).Int("max_stamina")));
            }
        }

        // Login bonuses ------------------------------------------------------------------------------

        /// <summary>
        /// The first checkin of a game day counts the day, grants that day's item of each running login
        /// bonus into the present box (the user's first checkin the welcome gifts too) and answers the
        /// calendars; later checkins of the day answer none.
        /// </summary>
        JsonData Checkin(User user)
        {
            var today = GameDay();
            var calendars = new List<JsonData>();
            if (user.LastCheckinDay == today || user.Tutee) return Arr(calendars);
            user.LastCheckinDay = today;
            user.CheckinDays++;
            user.AddCount("checkin_days");
            if (user.CheckinDays == 1)
            {
                foreach (var g in Master.Rows("SELECT * FROM welcome_gifts ORDER BY id"))
                    AddGift(user, g.Int("item_category_id"), g.Long("master_id"), g.Int("quantity"), g.Str("message"));
            }
            foreach (var bonus in Master.Rows("SELECT * FROM login_bonuses ORDER BY id"))
            {
                var items = Master.Rows("SELECT * FROM login_bonus_items WHERE login_bonus_id = $1 ORDER BY day", bonus.Long("id"));
                if (items.Count == 0) continue;
                int length = items.Max(i => i.Int("day"));
                var category = (BonusCategory)bonus.Int("bonus_category_id");
                int day;
                if (category == BonusCategory.StartDash)
                {
                    // The first days of the user only.
                    if (user.CheckinDays > length) continue;
                    day = user.CheckinDays;
                }
                else if (category == BonusCategory.Continue)
                {
                    // Every length-th day of checkin: one item, shown without a calendar.
                    if (user.CheckinDays % length != 0) continue;
                    day = length;
                }
                else
                {
                    day = (user.CheckinDays - 1) % length + 1;
                }
                var json = new List<JsonData>();
                foreach (var item in items)
                {
                    int d = item.Int("day");
                    if (d == day)
                    {
                        AddGift(user, item.Int("item_category_id"), item.Long("master_id"), item.Int("amount"),
                            bonus.Str("name") + " (day " + d + ")");
                    }
                    json.Add(Obj("item_category_id", item.Int("item_category_id"), "amount", item.Int("amount"), "master_id", item.Long("master_id"),
                        "aquired_status", d < day ? 2 : d == day ? 1 : 0, "days", d));
                }
                calendars.Add(Obj(
                    "bonus_category_id", (int)category,
                    "master_id", bonus.Long("id"),
                    "items", Arr(json),
                    "name", bonus.Str("name"),
                    "character_id", bonus.Int("character_id"),
                    "first_message", bonus.Str("first_message"),
                    "first_message_voice_id", bonus.Str("first_message_voice_id"),
                    "second_message", bonus.Str("second_message"),
                    "second_message_voice_id", bonus.Str("second_message_voice_id")));
            }
            return Arr(calendars);
        }

        // Banners ---------------------------------------------------------------------------------------

        /// <summary>
        /// The banners whose target the user can reach now: a gacha banner for each open gacha, a story
        /// banner for each chapter released to the user, the others always.
        /// </summary>
        JsonData Banners(User user)
        {
            var list = new List<JsonData>();
            if (user.Tutee) return Arr(list);
            foreach (var b in Master.Rows("SELECT * FROM banners ORDER BY priority, id"))
            {
                var kind = b.Str("transition_screen_kind");
                var target = b.LongOrNull("target_id");
                if (target != null && kind.StartsWith("gacha") && !GachaOpen(target.Value)) continue;
                if (target != null && kind.StartsWith("story") && !ChapterReleased(user, target.Value, false)) continue;
                list.Add(Obj("image_id", b.Long("image_id"), "transition_screen_kind", kind, "transition_url", b.Str("transition_url")));
            }
            return Arr(list);
        }

        // Inventory ------------------------------------------------------------------------------------

        public Row CardMaster(long masterId) => Master.ById("cards", masterId) ?? throw new ApiError(404, "E2001", "no card " + masterId);

        static int ParamByLevel(int level, int minLevel, int maxLevel, int min, int max, float growth)
        {
            var rate = maxLevel == minLevel ? 1f : Math.Clamp((float)(level - minLevel) / (maxLevel - minLevel), 0f, 1f);
            return min + (int)((max - min) * Math.Pow(rate, growth));
        }

        static int PotentialParam(int param, int level, int maxLevel, int maxBonus, int potential, double argument)
        {
            if (level >= maxLevel) param += maxBonus;
            double coefficient = potential == 0 ? 1d : Math.Pow(potential + 1, argument);
            return (int)Math.Ceiling((float)(param * coefficient));
        }

        /// <summary>A card as CardData reads it, its values grown to its level (the growth curve of LogicUtil).</summary>
        public JsonData CardJson(Card card)
        {
            var m = CardMaster(card.MasterId);
            int min = m.Int("min_level"), max = m.Int("max_level");
            float growth = GrowthKind.GetValue(m.Int("growth_kind"));
            int P(string name) => ParamByLevel(card.Level, min, max, m.Int("min_" + name), m.Int("max_" + name), growth);
            return Obj(
                "id", card.Id,
                "master_id", card.MasterId,
                "level", card.Level,
                "exp", card.Exp,
                "potential", card.Potential,
                "hit_point", PotentialParam(P("hit_point"), card.Level, max, m.Int("level_max_hit_point_bonus"), card.Potential, m.Double("potential_hit_point_argument")),
                "attack", PotentialParam(P("attack"), card.Level, max, m.Int("level_max_attack_bonus"), card.Potential, m.Double("potential_attack_argument")),
                "weight", P("weight"),
                "agility", P("agility"),
                "evasion", P("evasion"),
                "critical", P("critical"),
                "leader_skill_id", m.Long("leader_skill_id"),
                "active_skill_id", m.Long("active_skill_id"),
                "active_skill_level", card.ActiveSkillLevel,
                "evolution_level", Math.Max(card.EvolutionLevel, m.Int("evolution_level")),
                "support_point", m.Int("support_point"),
                "cost", m.Int("cost"),
                "support_skill_id", m.Long("active_skill_id"),
                "support_skill_level", card.SupportSkillLevel);
        }

        public Row AccessoryLevel(int rarity, int level) => Master.Row("SELECT * FROM accessory_levels WHERE rarity = $1 AND level = $2", rarity, level);

        /// <summary>An accessory as AccessoryData reads it: values grown to its level, what the next level takes.</summary>
        public JsonData AccessoryJson(Accessory a)
        {
            var m = Master.ById("accessories", a.MasterId);
            int max = m.Int("max_level");
            float growth = GrowthKind.GetValue(3);
            var next = a.Level < max ? AccessoryLevel(m.Int("rarity"), a.Level + 1) : null;
            return Obj(
                "id", a.Id,
                "master_id", a.MasterId,
                "level", a.Level,
                "quantity", a.Quantity,
                "next_quantity", next?.Int("need_amount") ?? 0,
                "money", next?.Int("money") ?? 0,
                "hit_point", ParamByLevel(a.Level, 1, max, m.Int("min_hit_point"), m.Int("max_hit_point"), growth),
                "attack", ParamByLevel(a.Level, 1, max, m.Int("min_attack"), m.Int("max_attack"), growth),
                "cost", ParamByLevel(a.Level, 1, max, m.Int("min_cost"), m.Int("max_cost"), growth),
                "support_skill_id", m.Int("skill_id"),
                "support_skill_level", a.Level);
        }

        static JsonData ItemJson(Item item) => Obj("id", item.Id, "master_id", item.MasterId, "quantity", item.Quantity);

        JsonData EnhancementItemJson(Item item)
        {
            var json = ItemJson(item);
            json["active_skill_level_potential"] = Master.ById("enhancement_items", item.MasterId)?.Int("active_skill_level_potential") ?? 0;
            return json;
        }

        /// <summary>A deck as DeckData reads it: its three sets, each the main card with its support card and accessories.</summary>
        public JsonData DeckJson(User user, Deck deck)
        {
            JsonData Slot(long slotId, long? cardId)
            {
                var card = cardId == null ? null : user.Cards.FirstOrDefault(x => x.Id == cardId);
                var json = card != null ? CardJson(card) : Obj();
                json["id"] = slotId;
                json["user_card_id"] = J(card?.Id);
                return json;
            }
            return Obj(
                "id", deck.Id,
                "leader_deck_card_id", J(deck.LeaderDeckCardId),
                "cards", Arr(deck.Cards.Select(set =>
                {
                    var json = Slot(set.Id, set.UserCardId);
                    json["support"] = Slot(0, set.SupportUserCardId);
                    json["accessories"] = Arr(set.AccessoryIds.Select(id =>
                    {
                        var a = id == null ? null : user.Accessories.FirstOrDefault(x => x.Id == id);
                        return a != null ? AccessoryJson(a) : Obj("id", 0L);
                    }));
                    return json;
                })));
        }

        /// <summary>The starting decks: each holds the user's first cards, one a set, and has a leader (the deck screen shows a deck around its leader).</summary>
        void NewDecks(User user)
        {
            for (int d = 0; d < SettingInt("deck_count"); d++)
            {
                var deck = new Deck { Id = State.NewId() };
                for (int s = 0; s < 3; s++)
                {
                    var set = new DeckCard { Id = State.NewId() };
                    if (s < user.Cards.Count) set.UserCardId = user.Cards[s].Id;
                    deck.Cards.Add(set);
                }
                if (user.Cards.Count > 0) deck.LeaderDeckCardId = deck.Cards[0].Id;
                user.Decks.Add(deck);
            }
        }

        JsonData FamiliarityJson(string group, long familiarity) => Obj("character_group", group, "familiarity", (int)familiarity, "rank", FamiliarityRank(familiarity));

        // Grants ---------------------------------------------------------------------------------------

        /// <summary>Puts a reward into the present box, to be received from there.</summary>
        public Gift AddGift(User user, int category, long masterId, int quantity, string message)
        {
            var gift = new Gift { Id = State.NewId(), ItemCategory = category, MasterId = masterId, Quantity = quantity, Message = message, CreatedAt = Now };
            user.Gifts.Add(gift);
            return gift;
        }

        /// <summary>Gives the user quantity of an item category's content; returns what it made (a card, an accessory...).</summary>
        public object Grant(User user, int category, long masterId, int quantity)
        {
            switch ((ItemCategory)category)
            {
                case ItemCategory.Card:
                    Card card = null;
                    for (int i = 0; i < quantity; i++) card = GainCard(user, masterId);
                    return card;
                case ItemCategory.Accessory:
                    if (Master.ById("accessories", masterId) == null) throw new ApiError(404, "E2002", "no accessory " + masterId);
                    var accessory = user.Accessories.FirstOrDefault(a => a.MasterId == masterId);
                    // Quantity counts the spare copies, which enhancement uses up.
                    if (accessory != null) accessory.Quantity += quantity;
                    else user.Accessories.Add(accessory = new Accessory { Id = State.NewId(), MasterId = masterId, Quantity = quantity - 1 });
                    return accessory;
                case ItemCategory.EnhancementItem: return AddItem(user.EnhancementItems, "enhancement_items", masterId, quantity);
                case ItemCategory.EvolutionItem: return AddItem(user.EvolutionItems, "evolution_items", masterId, quantity);
                case ItemCategory.StaminaItem: return AddItem(user.StaminaItems, "stamina_items", masterId, quantity);
                case ItemCategory.GachaTicket: return AddItem(user.GachaTickets, "gacha_tickets", masterId, quantity);
                case ItemCategory.ClubActivityRequest: return AddItem(user.ClubSheets, "activity_request_sheets", masterId, quantity);
                case ItemCategory.GameCoinPoint: user.Money += quantity; return null;
                case ItemCategory.FriendPoint: user.FriendPoint += quantity; return null;
                case ItemCategory.BillingPoint: user.FreeBillingPoint += quantity; return null;
                case ItemCategory.BraveCoin: user.BraveCoin += quantity; return null;
                case ItemCategory.AdventureBook:
                case ItemCategory.BundleAdventureBook:
                    if (!user.AdventureBooks.Contains(masterId)) user.AdventureBooks.Add(masterId);
                    return null;
                default:
                    throw new ApiError(422, "E2003", "items of category " + category + " are not given");
            }
        }

        Item AddItem(List<Item> items, string table, long masterId, int quantity)
        {
            if (Master.ById(table, masterId) == null) throw new ApiError(404, "E2004", "no " + table + " " + masterId);
            var item = items.FirstOrDefault(i => i.MasterId == masterId);
            if (item == null) items.Add(item = new Item { Id = State.NewId(), MasterId = masterId });
            item.Quantity += quantity;
            return item;
        }
    }
}
