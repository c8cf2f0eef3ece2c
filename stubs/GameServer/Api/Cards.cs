// Stand-in of the game server: what the user does with what it holds: card enhancement ("cooking" with
// enhancement items) and evolution, decks, accessory and brave system enhancement, the item list's
// disposal and stamina items, the present box and the story album.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Y3.Data;

namespace GameServer
{
    public partial class Server
    {
        readonly Random random = new Random();

        void RouteCards()
        {
            Route("POST", "/my/cards/(\\d+)/enhancement", c => Obj("card_enhancement", Enhance(c.User, c.Id(), Member(c.Body, "enhancement_item"))));
            Route("PUT", "/my/cards/(\\d+)/evolution", c => Evolve(c.User, c.Id(), Int(Member(c.Body, "card"), "evolution_level")));
            Route("PUT", "/my/decks/(\\d+)", c => Obj("deck", UpdateDeck(c.User, c.Id(), Member(c.Body, "deck"))));
            Route("PUT", "/my/accessories/(\\d+)", c => EnhanceAccessory(c.User, c.Id(), Int(Member(c.Body, "accessory"), "level")));
            Route("GET", "/my/brave_system/components", c => Obj("components", Arr(BraveComponents(c.User))));
            Route("PUT", "/my/brave_system/components/(\\d+)", c => Obj("component", EnhanceBrave(c.User, c.Id(), Int(Member(c.Body, "component"), "current_level"))));
            Route("POST", "/my/enhancement_items/(\\d+)/disposal", c =>
            {
                var item = FindItem(c.User.EnhancementItems, c.Id());
                int quantity = Int(Member(c.Body, "enhancement_item"), "quantity");
                if (quantity <= 0 || quantity > item.Quantity) throw new ApiError(422, "E4001", "cannot throw away " + quantity);
                item.Quantity -= quantity;
                c.User.Money += quantity * Master.ById("enhancement_items", item.MasterId).Int("disposal_price");
                if (item.Quantity == 0) c.User.EnhancementItems.Remove(item);
                return Obj("enhancement_item", EnhancementItemJson(item));
            });
            Route("POST", "/my/stamina_items/(\\d+)/transactions", c =>
            {
                var item = FindItem(c.User.StaminaItems, c.Id());
                if (item.Quantity <= 0) throw new ApiError(422, "E4002", "no stamina item left");
                return Obj("transaction", Obj("id", NewTransaction(c.User, "stamina_item", item.Id).Id));
            });
            Route("PUT", "/my/stamina_items/(\\d+)/transactions/(\\d+)", c =>
            {
                var item = FindItem(c.User.StaminaItems, c.Id(1));
                Settle(c.User, c.Id(2), "stamina_item", item.Id);
                if (item.Quantity <= 0) throw new ApiError(422, "E4002", "no stamina item left");
                var m = Master.ById("stamina_items", item.MasterId);
                int max = UserLevel(c.User).Int("max_stamina"), now = Stamina(c.User);
                // add_type 2 fills the stamina; otherwise the item adds its points, above the maximum too.
                SetStamina(c.User, m.Int("add_type") == 2 ? Math.Max(now, max) : now + m.Int("stamina"));
                item.Quantity--;
                if (item.Quantity == 0) c.User.StaminaItems.Remove(item);
                return Obj("stamina", StaminaJson(c.User));
            });

            Route("GET", "/my/gifts", c => Obj("gifts", Arr(c.User.Gifts.Where(g => g.ReceivedAt == null).OrderByDescending(g => g.CreatedAt).Select(GiftJson))));
            Route("GET", "/my/gifts/received", c => Obj("gifts", Arr(c.User.Gifts.Where(g => g.ReceivedAt != null).OrderByDescending(g => g.ReceivedAt).Select(GiftJson))));
            Route("PUT", "/my/gifts/(\\d+)", c =>
            {
                var gift = c.User.Gifts.FirstOrDefault(g => g.Id == c.Id() && g.ReceivedAt == null) ?? throw new ApiError(404, "E4003", "no such gift in the box");
                return Obj("gift", Receive(c.User, gift));
            });
            // Everything at once, but cards (the box takes them one by one) and what the item box has no room for.
            Route("POST", "/my/gifts/bulk", c => Obj("gifts", Arr(c.User.Gifts.Where(g => g.ReceivedAt == null && g.ItemCategory != (int)ItemCategory.Card)
                .OrderBy(g => g.CreatedAt).ToList().Where(g => g.ItemCategory != (int)ItemCategory.EnhancementItem || RoomFor(c.User, g.Quantity))
                .Select(g => Receive(c.User, g)).ToList())));

            Route("GET", "/my/adventure_books", c => Obj("adventure_books", Dict(c.User.AdventureBooks, id => id, id => BookJson(c.User, id))));
            Route("PUT", "/my/adventure_books/(\\d+)", c =>
            {
                var id = c.Id();
                if (!c.User.AdventureBooks.Contains(id)) throw new ApiError(404, "E4004", "the user has no book " + id);
                if (!c.User.AdventureBooksRead.Contains(id)) c.User.AdventureBooksRead.Add(id);
                return Obj("adventure_book", BookJson(c.User, id));
            });
        }

        Item FindItem(List<Item> items, long id) => items.FirstOrDefault(i => i.Id == id) ?? items.FirstOrDefault(i => i.MasterId == id)
            ?? throw new ApiError(404, "E4005", "the user holds no item " + id);

        Card FindCard(User user, long id) => user.Cards.FirstOrDefault(x => x.Id == id) ?? throw new ApiError(404, "E4006", "the user has no card " + id);

        int EnhancementItemCount(User user) => user.EnhancementItems.Sum(i => i.Quantity);

        bool RoomFor(User user, int quantity) => EnhancementItemCount(user) + quantity <= ItemCapacity(user);

        JsonData StaminaJson(User user) => Obj("current", Stamina(user), "max", UserLevel(user).Int("max_stamina"),
            "full_recover_at", (int)FullAt(user.Stamina, user.StaminaAt, UserLevel(user).Int("max_stamina"), SettingInt("stamina_recovery_second")));

        // Cards ----------------------------------------------------------------------------------------

        /// <summary>The level an amount of exp reaches in a level category, capped at the card's max level.</summary>
        int LevelFor(Row master, int exp)
        {
            var row = Master.Row("SELECT level FROM card_levels WHERE level_category = $1 AND max_exp > $2 ORDER BY level LIMIT 1", master.Int("level_category"), exp);
            int level = row?.Int("level") ?? master.Int("max_level");
            return Math.Clamp(level, master.Int("min_level"), master.Int("max_level"));
        }

        int MaxExpBefore(Row master, int level) =>
            Master.Row("SELECT max_exp FROM card_levels WHERE level_category = $1 AND level = $2", master.Int("level_category"), level - 1)?.Int("max_exp") ?? 0;

        /// <summary>Adds exp to a card, up to its max level; returns the exp taken.</summary>
        public int AddCardExp(Card card, int exp)
        {
            var m = CardMaster(card.MasterId);
            int cap = Master.Row("SELECT max_exp FROM card_levels WHERE level_category = $1 AND level = $2", m.Int("level_category"), m.Int("max_level") - 1)?.Int("max_exp") ?? int.MaxValue;
            int before = card.Exp;
            card.Exp = Math.Min(cap, card.Exp + exp);
            card.Level = LevelFor(m, card.Exp);
            return card.Exp - before;
        }

        /// <summary>
        /// A card eats enhancement items cooked by one of the user's characters: exp by the items and the
        /// dish (a big hit cooks a better one), money by LogicUtil.CalcRequiredEnhacementMoney's rule, a
        /// chance at an active skill level, familiarity between cook and eater.
        /// </summary>
        JsonData Enhance(User user, long cardId, JsonData use)
        {
            var card = FindCard(user, cardId);
            var item = FindItem(user.EnhancementItems, Long(use, "id"));
            int quantity = Int(use, "quantity");
            if (quantity <= 0 || quantity > item.Quantity) throw new ApiError(422, "E4007", "cannot use " + quantity + " of that item");
            var m = CardMaster(card.MasterId);
            if (card.Level >= m.Int("max_level")) throw new ApiError(422, "E4008", "the card is at its max level");
            var im = Master.ById("enhancement_items", item.MasterId);
            int money = (int)Math.Floor((80 + card.Level * 20) * im.Double("cost_coefficient")) * quantity;
            if (user.Money < money) throw new ApiError(422, "E4009", "not enough money");
            user.Money -= money;
            item.Quantity -= quantity;
            if (item.Quantity == 0) user.EnhancementItems.Remove(item);

            bool bigHit = random.NextDouble() < SettingInt("big_hit_percent") / 100.0;
            var noodles = Master.Rows("SELECT * FROM noodles ORDER BY exp_coefficient");
            var noodle = bigHit ? noodles[random.Next(1, noodles.Count)] : noodles[0];
            AddCardExp(card, im.Int("exp") * quantity * noodle.Int("exp_coefficient") / 100);

            var skill = Master.ById("active_skill", m.Long("active_skill_id"));
            var step = skill == null ? null : Master.Row("SELECT * FROM active_skill_levels WHERE level_categoy = $1 AND level = $2", skill.Int("level_category"), card.ActiveSkillLevel);
            if (step != null && step.Long("level_up_param") > 0 && random.NextDouble() < im.Int("active_skill_level_potential") * quantity / (double)step.Long("level_up_param")
                && card.ActiveSkillLevel < SettingInt("max_skill_level"))
            {
                card.ActiveSkillLevel++;
            }

            // The cook: a character of another of the user's cards, or the eater itself.
            var target = m.Long("character_id");
            var cooks = user.Cards.Select(x => CardMaster(x.MasterId).Long("character_id")).Where(x => x != target).Distinct().ToList();
            long cook = cooks.Count == 0 ? target : cooks[random.Next(cooks.Count)];
            var familiarity = cook == target ? Obj("familiarity", 0, "rank", 0, "before_familiarity", 0, "before_rank", 0)
                : AddFamiliarity(user, cook, target, quantity * SettingInt("enhancement_familiarity"));
            user.AddCount("card_enhancements");
            var cookLine = EnhancementLine(cook, "cook");
            var eatLine = EnhancementLine(target, "eat");
            return Obj(
                "cooking_character_master_id", cook,
                "big_hit", bigHit,
                "noodle_master_id", noodle.Long("id"),
                "target_character_master_id", target,
                "character_familiarity", familiarity,
                "cooking_message", cookLine?.Str("message") ?? string.Empty,
                "cooking_message_voice_id", cookLine?.Str("voice_id") ?? string.Empty,
                "target_message", eatLine?.Str("message") ?? string.Empty,
                "target_message_voice_id", eatLine?.Str("voice_id") ?? string.Empty,
                "card", CardJson(card));
        }

        Row EnhancementLine(long character, string kind)
        {
            var lines = Master.Rows("SELECT * FROM enhancement_lines WHERE character_id = $1 AND kind = $2", character, kind);
            return lines.Count == 0 ? null : lines[random.Next(lines.Count)];
        }

        /// <summary>Raises the familiarity of two characters; answers it as the entities read it, before and after.</summary>
        public JsonData AddFamiliarity(User user, long a, long b, int amount)
        {
            var key = Math.Min(a, b) + "-" + Math.Max(a, b);
            user.Familiarities.TryGetValue(key, out var before);
            long after = before + amount;
            user.Familiarities[key] = after;
            return Obj("familiarity", (int)after, "rank", FamiliarityRank(after), "before_familiarity", (int)before, "before_rank", FamiliarityRank(before));
        }

        /// <summary>The familiarity level an amount reaches: the first whose max_exp it has not passed.</summary>
        public int FamiliarityRank(long familiarity) =>
            Master.Row("SELECT level FROM familiarity_levels WHERE max_exp > $1 ORDER BY level LIMIT 1", familiarity)?.Int("level")
            ?? Master.Row("SELECT MAX(level) AS level FROM familiarity_levels").Int("level");

        /// <summary>
        /// Evolution at the max level: the recipe's money and items for the next stage's card (level and
        /// exp start again), its brave coins and its accessory; evolution_level names the stage the client
        /// evolves to (EvolutionCardResultEntitiy.Request sends the card's level plus one).
        /// </summary>
        JsonData Evolve(User user, long cardId, int evolutionLevel)
        {
            var card = FindCard(user, cardId);
            var m = CardMaster(card.MasterId);
            if (m.Long("evolution_card_id") == 0 || m.Long("evolution_recipe_id") == 0) throw new ApiError(422, "E4010", "the card does not evolve further");
            if (evolutionLevel != CardMaster(m.Long("evolution_card_id")).Int("evolution_level")) throw new ApiError(409, "E4011", "the card does not evolve to that evolution level");
            if (card.Level < m.Int("max_level")) throw new ApiError(422, "E4012", "the card is not at its max level");
            var recipe = Master.ById("evolution_recipes", m.Long("evolution_recipe_id"));
            var needs = Enumerable.Range(1, 3).Where(i => recipe.Long("resource_" + i + "_id") != 0)
                .Select(i => (id: recipe.Long("resource_" + i + "_id"), amount: recipe.Int("resource_" + i + "_amount"))).ToList();
            if (user.Money < recipe.Int("cost") || needs.Any(n => (user.EvolutionItems.FirstOrDefault(e => e.MasterId == n.id)?.Quantity ?? 0) < n.amount))
                throw new ApiError(422, "E4013", "not enough money or evolution items");
            user.Money -= recipe.Int("cost");
            foreach (var n in needs) user.EvolutionItems.First(e => e.MasterId == n.id).Quantity -= n.amount;
            user.EvolutionItems.RemoveAll(e => e.Quantity <= 0);

            var next = CardMaster(m.Long("evolution_card_id"));
            int coins = m.Int("evolution_reward_brave_coin");
            user.BraveCoin += coins;
            // The accessory of this step (MasterCardData.GetEvolutionRewardAccessoryId), one for each potential plus one.
            var accessory = (next.Int("evolution_level") - 2) switch { 0 => m.Long("evolution_reward_accessory_1_id"), 1 => m.Long("evolution_reward_accessory_2_id"),
                2 => m.Long("evolution_reward_accessory_3_id"), 3 => m.Long("evolution_reward_accessory_4_id"), _ => 0L };
            if (accessory > 0) Grant(user, (int)ItemCategory.Accessory, accessory, card.Potential + 1);
            card.MasterId = next.Long("id");
            card.EvolutionLevel = next.Int("evolution_level");
            card.Level = next.Int("min_level");
            card.Exp = 0;
            user.AddCount("card_evolutions");
            return Obj("brave_coin", coins, "card", CardJson(card));
        }

        /// <summary>
        /// A card gained: a card of a character the user already holds at the same base raises that card's
        /// potential (the present box's auto combine), giving its potential gift at the border; else a new card.
        /// </summary>
        Card GainCard(User user, long masterId)
        {
            var m = CardMaster(masterId);
            var held = user.Cards.FirstOrDefault(x => CardMaster(x.MasterId).Long("base_card_id") == m.Long("base_card_id"));
            if (held == null)
            {
                held = new Card { Id = State.NewId(), MasterId = masterId, Level = m.Int("min_level"), EvolutionLevel = m.Int("evolution_level") };
                user.Cards.Add(held);
                return held;
            }
            if (held.Potential < SettingInt("max_potential"))
            {
                held.Potential++;
                var hm = CardMaster(held.MasterId);
                var gift = hm.Long("potential_gift_id") > 0 && held.Potential == hm.Int("potential_gift_border") ? Master.ById("gifts", hm.Long("potential_gift_id")) : null;
                if (gift != null)
                {
                    AddGift(user, (int)MasterData.ClientEnum("ItemCategory", gift.Str("content_type")), gift.Long("content_id"), gift.Int("quantity"), gift.Str("message"));
                }
            }
            return held;
        }

        // Decks ----------------------------------------------------------------------------------------

        /// <summary>
        /// A new leader (deck.leader_deck_card_id) or new sets (deck.cards: deck_card_id, user_card_id,
        /// support_user_card_id, accessory_ids). A card or an accessory serves once in a deck.
        /// </summary>
        JsonData UpdateDeck(User user, long deckId, JsonData body)
        {
            var deck = user.Decks.FirstOrDefault(d => d.Id == deckId) ?? throw new ApiError(404, "E4014", "no deck " + deckId);
            if (body.Keys.Contains("leader_deck_card_id"))
            {
                var set = deck.Cards.FirstOrDefault(s => s.Id == Long(body, "leader_deck_card_id"));
                if (set?.UserCardId == null) throw new ApiError(422, "E4015", "the leader must be a set with a card");
                deck.LeaderDeckCardId = set.Id;
            }
            if (body.Keys.Contains("cards") && body["cards"] != null && body["cards"].IsArray)
            {
                var sets = deck.Cards.Select(s => new DeckCard { Id = s.Id, UserCardId = s.UserCardId, SupportUserCardId = s.SupportUserCardId, AccessoryIds = s.AccessoryIds.ToList() }).ToList();
                foreach (JsonData entry in body["cards"])
                {
                    var set = sets.FirstOrDefault(s => s.Id == Long(entry, "deck_card_id")) ?? throw new ApiError(404, "E4016", "no set " + Long(entry, "deck_card_id") + " in the deck");
                    set.UserCardId = LongOrNull(entry, "user_card_id");
                    set.SupportUserCardId = LongOrNull(entry, "support_user_card_id");
                    set.AccessoryIds = entry.Keys.Contains("accessory_ids") && entry["accessory_ids"] != null && entry["accessory_ids"].IsArray
                        ? entry["accessory_ids"].Cast<JsonData>().Select(AsLong).Where(a => a != null && a > 0).ToList()
                        : new List<long?>();
                }
                var cards = sets.SelectMany(s => new[] { s.UserCardId, s.SupportUserCardId }).Where(x => x != null).ToList();
                var accessories = sets.SelectMany(s => s.AccessoryIds).ToList();
                if (cards.Any(x => user.Cards.All(c => c.Id != x)) || accessories.Any(x => user.Accessories.All(a => a.Id != x)))
                    throw new ApiError(404, "E4017", "the deck names a card or accessory the user does not hold");
                if (cards.Distinct().Count() != cards.Count || accessories.Distinct().Count() != accessories.Count || sets.Any(s => s.AccessoryIds.Count > 2))
                    throw new ApiError(422, "E4018", "a card or accessory serves once in a deck, and a set holds two accessories");
                if (sets.Any(s => s.UserCardId == null && (s.SupportUserCardId != null || s.AccessoryIds.Count > 0)))
                    throw new ApiError(422, "E4019", "a set without a main card holds nothing");
                deck.Cards = sets;
                if (deck.Cards.FirstOrDefault(s => s.Id == deck.LeaderDeckCardId)?.UserCardId == null)
                    deck.LeaderDeckCardId = deck.Cards.FirstOrDefault(s => s.UserCardId != null)?.Id;
            }
            return DeckJson(user, deck);
        }

        // Accessories and the brave system --------------------------------------------------------------

        JsonData EnhanceAccessory(User user, long id, int level)
        {
            var a = user.Accessories.FirstOrDefault(x => x.Id == id) ?? throw new ApiError(404, "E4020", "the user has no accessory " + id);
            var m = Master.ById("accessories", a.MasterId);
            if (level != a.Level + 1 || level > m.Int("max_level")) throw new ApiError(409, "E4021", "the accessory goes up one level at a time, to its max");
            var step = AccessoryLevel(m.Int("rarity"), level);
            if (a.Quantity < step.Int("need_amount") || user.Money < step.Int("money")) throw new ApiError(422, "E4022", "not enough duplicates or money");
            a.Quantity -= step.Int("need_amount");
            user.Money -= step.Int("money");
            a.Level = level;
            int coins = SettingInt("accessory_brave_coin");
            user.BraveCoin += coins;
            user.AddCount("accessory_enhancements");
            return Obj("accessory", AccessoryJson(a), "brave_coin", coins);
        }

        IEnumerable<JsonData> BraveComponents(User user) => Master.Rows("SELECT * FROM brave_system_components ORDER BY id").Select(m =>
            Obj("id", m.Long("id"), "master_id", m.Long("id"), "level", user.BraveComponents.TryGetValue(m.Long("id"), out var l) ? l : 0, "max_level", m.Int("max_level")));

        /// <summary>One level up from the current (level sent): the recipe of the skill row at that level, in brave coins and a resource.</summary>
        JsonData EnhanceBrave(User user, long id, int current)
        {
            var m = Master.ById("brave_system_components", id) ?? throw new ApiError(404, "E4023", "no component " + id);
            user.BraveComponents.TryGetValue(id, out var level);
            if (current != level || level >= m.Int("max_level")) throw new ApiError(409, "E4024", "the component is not at that level, or at its max");
            var skill = Master.Row("SELECT * FROM brave_system_component_skills WHERE category = $1 AND level = $2", m.Long("skill_category"), level);
            var recipe = Master.ById("brave_system_component_recipes", skill.Long("brave_system_component_recipe_id"));
            var resource = user.EvolutionItems.FirstOrDefault(e => e.MasterId == recipe.Long("resource_1_id"));
            if (user.BraveCoin < recipe.Int("cost") || (resource?.Quantity ?? 0) < recipe.Int("resource_1_amount")) throw new ApiError(422, "E4025", "not enough brave coins or resources");
            user.BraveCoin -= recipe.Int("cost");
            if (resource != null && (resource.Quantity -= recipe.Int("resource_1_amount")) <= 0) user.EvolutionItems.Remove(resource);
            user.BraveComponents[id] = level + 1;
            return BraveComponents(user).First(j => (long)j["id"] == id);
        }

        // The present box -----------------------------------------------------------------------------

        JsonData GiftJson(Gift g)
        {
            return Obj("id", g.Id, "title", g.Message, "name", ItemName(g.ItemCategory, g.MasterId), "reception_at", (int)g.CreatedAt,
                "received_at", (int)(g.ReceivedAt ?? 0), "receivable_at", (int)g.CreatedAt, "quantity", g.Quantity,
                "item_category_id", g.ItemCategory, "item_id", g.MasterId, "update_cards", Arr(Array.Empty<object>()), "type", g.ReceivedAt == null ? 0 : 1);
        }

        /// <summary>The name of an item of a category, from its master row.</summary>
        public string ItemName(int category, long id)
        {
            string table = (ItemCategory)category switch
            {
                ItemCategory.Card => "cards", ItemCategory.Accessory => "accessories", ItemCategory.EnhancementItem => "enhancement_items",
                ItemCategory.EvolutionItem => "evolution_items", ItemCategory.StaminaItem => "stamina_items", ItemCategory.GachaTicket => "gacha_tickets",
                ItemCategory.AdventureBook => "adventure_books", ItemCategory.BundleAdventureBook => "bundle_adventure_books", _ => null,
            };
            return table == null ? ((ItemCategory)category).ToString() : Master.ById(table, id)?.Str("name") ?? string.Empty;
        }

        /// <summary>Takes a gift out of the box; an enhancement item waits while the item box has no room.</summary>
        JsonData Receive(User user, Gift gift)
        {
            if (gift.ItemCategory == (int)ItemCategory.EnhancementItem && !RoomFor(user, gift.Quantity)) throw new ApiError(422, "E4026", "the enhancement item box is full");
            var json = GiftJson(gift);
            if (gift.ItemCategory == (int)ItemCategory.Card)
            {
                var cards = Enumerable.Range(0, gift.Quantity).Select(_ => GainCard(user, gift.MasterId)).Distinct().Select(CardJson);
                json["update_cards"] = Arr(cards.ToList());
            }
            else
            {
                Grant(user, gift.ItemCategory, gift.MasterId, gift.Quantity);
            }
            gift.ReceivedAt = Now;
            json["received_at"] = (int)Now;
            return json;
        }

        // The story album -------------------------------------------------------------------------------

        JsonData BookJson(User user, long id) => Obj("id", id, "master_id", id, "watched", user.AdventureBooksRead.Contains(id));

        /// <summary>The album books that replay a scenario.</summary>
        public void GiveBooks(User user, params string[] scenarios)
        {
            foreach (var s in scenarios.Where(s => !string.IsNullOrEmpty(s)))
            {
                foreach (var b in Master.Rows("SELECT id FROM adventure_books WHERE file_id = $1", s))
                {
                    if (!user.AdventureBooks.Contains(b.Long("id"))) user.AdventureBooks.Add(b.Long("id"));
                }
            }
        }
    }
}
