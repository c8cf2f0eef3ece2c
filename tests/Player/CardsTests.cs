/*
 * Card-hub scenarios: each test starts from a Home-ready save, may edit the user first, runs a
 * click script that enters the card hub, and asserts on the screen dumps and on the user saved
 * afterwards. After cuts out the text that follows one click's echo, and Icons reads the card ids
 * shown in such a piece. Starting money is 10000, so the money checks read as that amount less or
 * plus the cost of each action.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The card part from Home: Heroes in the footer, then the hub's buttons.
    public class CardsTests
    {
        // Plays from the title with a Home-ready user the test may change first; gives the output and the user after.
        static (string output, global::GameServer.User user) Play(Action<global::GameServer.User> prepare, string commands)
        {
            var data = Player.HomeReady();
            try
            {
                var server = Path.Combine(data, "server");
                var state = global::GameServer.State.Load(server);
                // prepare may be null; any change is saved before the run so the server starts
                // from it.
                prepare?.Invoke(state.Users[0]);
                state.Save(server);
                var output = Player.Play(data, Player.ToHome + "click Card\nwait 3\n" + commands + "quit\n");
                // The user is reloaded from disk after the run, before finally deletes the folder,
                // so it shows what the server saved.
                return (output, global::GameServer.State.Load(server).Users[0]);
            }
            finally { Directory.Delete(data, true); }
        }

        // The part of the output after one command's echo and before the next one's.
        static string After(string output, string command, string next = "clicked ")
        {
            // The echo ends with a newline, so "ok" does not also match "okBtn".
            int at = output.IndexOf("clicked " + command + "\n", StringComparison.Ordinal);
            Assert.True(at >= 0, "not clicked: " + command);
            // 9 is the length of "clicked " plus the newline, so at lands just after the echo; for
            // "ok" that skips 11 characters.
            at += command.Length + 9;
            int end = output.IndexOf(next, at, StringComparison.Ordinal);
            // If no later "next" marker follows, the rest of the output is returned.
            return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
        }

        /// <summary>
        /// A thumbnail line holds "mainImage image=card_icon_&lt;id&gt;"; 10 is the length of
        /// "card_icon_", so the trimmed rest of the line is the id, kept in display order.
        /// </summary>
        static string[] Icons(string dump) => dump.Split('\n').Where(l => l.Contains("mainImage image=card_icon_")).Select(l => l.Substring(l.IndexOf("card_icon_", StringComparison.Ordinal) + 10).Trim()).ToArray();

        [Fact]
        public void TheCardListSortsAndFiltersAndATapShowsTheCardWithItsSupportSlots()
        {
            var (output, _) = Play(null, "click CardList\nwait 3\ndump\nclick Rarity\nwait 1\nclick Cost\nclick ok\nwait 1\ndump\n"
                + "click Cost\nwait 1\nclick Blue\nclick ok\nwait 1\ndump\nclick CardThumbnail(Clone):#0\nwait 1\ndump\n");
            Assert.Equal(new[] { "10021", "10011", "10031", "10051" }, Icons(After(output, "CardList")));
            // After the sort change, the last two cards of the default order swap places.
            Assert.Equal(new[] { "10021", "10011", "10051", "10031" }, Icons(After(output, "ok")));
            // The search starts at "clicked Blue", so the "ok" found is the filter's and not the
            // sort's.
            var blue = After(output.Substring(output.IndexOf("clicked Blue", StringComparison.Ordinal)), "ok");
            Assert.Equal(new[] { "10021" }, Icons(blue));
            var detail = After(output, "CardThumbnail(Clone):#0");
            Assert.Contains("cardNameLabel \"Mira Kato\"", detail);
            Assert.Contains("SpLabel \"12\"", detail);
            Assert.Contains("slot1 image=UnitSlotSprite0", detail);
            Assert.Contains("categoryLabel \"Leader skill\"", detail);
        }

        [Fact]
        public void EnhancementCooksTheChosenNoodlesIntoTheCardsExpOverSeveralLevels()
        {
            // Mira (SR): two bowls of Fox Noodles, a third one taken back.
            var (output, user) = Play(null, "click CardEnhancement\nwait 3\nclick CardThumbnail(Clone):#0\nwait 1\nclick Fox Noodles\nwait 1\n"
                + "click plusButton\nclick plusButton\nclick minusButton\nclick submit\nwait 1\nclick ok\nwait 3\nclick FullScreenTap(Clone)\nwait 3\ndump\n");
            // Two bowls give 800 exp, more when the cook has a big hit: three levels or more.
            var card = user.Cards.Single(c => c.MasterId == 10021);
            // Two bowls give at least 800 exp and lift the card from level 1 to level 4 or higher.
            Assert.True(card.Exp >= 800 && card.Level >= 4);
            var result = After(output, "FullScreenTap(Clone)");
            Assert.Contains("beforeLv \"1/40\"", result);
            // The result screen must show the saved level and the whole exp gain.
            Assert.Contains($"afterLv \"{card.Level}\"", result);
            Assert.Contains($"expUp \"+{card.Exp}\"", result);
            Assert.DoesNotContain("Exception", output);
            // One bowl of item 2 is left (the third was taken back), and the cooking cost 300.
            Assert.Equal(1, user.EnhancementItems.Single(i => i.MasterId == 2).Quantity);
            Assert.Equal(10000 - 300, user.Money);
        }

        [Fact]
        public void EvolutionSpendsTheRecipePlaysTheCutsceneAndShowsTheNextStage()
        {
            var (output, user) = Play(u =>
            {
                var card = u.Cards.Single(c => c.MasterId == 10011);
                card.Level = 30;
                // 50 × 29 × 29 + 100 × 29 = 42050 + 2900 = 44950 exp, set alongside level 30.
                card.Exp = 50 * 29 * 29 + 100 * 29;
                // Exactly one evolution item with MasterId 10120 is added; afterwards no item
                // below 20000 may remain, so the evolution must consume it.
                u.EvolutionItems.Add(new global::GameServer.Item { Id = 999, MasterId = 10120, Quantity = 1 });
            }, "click CardEvolution\nwait 3\nclick CardThumbnail(Clone):#1\nwait 1\nclick success\nwait 1\nclick ok\nwait 3\ndump\n"
                + "click FullScreenTap(Clone)\nwait 3\ndump\n");
            Assert.Contains("afterCardImage image=card_image_10012", After(output, "ok"));
            var result = After(output, "FullScreenTap(Clone)");
            Assert.Contains("[App/Scenes/Card/CardEvolutionScene]", result);
            Assert.Contains("cardNickNameLabel \"Bright Star\"", result);
            var evolved = user.Cards.Single(c => c.Id == 2);
            // Card 2 moves from 10011 to 10012 at evolution level 2 and drops back to level 1.
            Assert.Equal((10012L, 2, 1), (evolved.MasterId, evolved.EvolutionLevel, evolved.Level));
            // The evolution cost 5000.
            Assert.Equal(5000, user.Money);
            Assert.DoesNotContain(user.EvolutionItems, i => i.MasterId < 20000);
        }

        [Fact]
        public void TheDeckIsFormedAutomaticallyAndTakesANewCardIntoAPairAndASupporter()
        {
            // Cards 2-5: Aki (R, red), Mira (SR, blue), Rin (R), Yui (R, evolved once: her pair has a supporter slot).
            var (output, user) = Play(u =>
            {
                var card = u.Cards.Single(c => c.MasterId == 10051);
                // The card is made its next stage before the run, which gives its pair the
                // supporter slot the deck check relies on.
                card.MasterId = 10052;
                card.EvolutionLevel = 2;
            }, "click Deck\nwait 3\nclick autoButton\nwait 1\nclick Blue\nwait 1\nclick ok\nwait 2\n"
                + "click bottomButton\nwait 1\nclick CardThumbnail(Clone):#4\nwait 2\ndump\n"
                + "click supporterButton\nwait 1\nclick CardThumbnail(Clone):#3\nwait 1\nclick okBtn\nwait 2\ndump\n");
            // Blue first, then by strength (an evolution doubles it), one character a pair; a supporter where the slot is open.
            Assert.Equal(new (long?, long?)[] { (3, null), (5, 4), (2, null) }, user.Decks[0].Cards.Select(s => (s.UserCardId, s.SupportUserCardId)));
            // The last deck's third pair: its card gives way to Yui, who then takes the freed card as her supporter.
            Assert.Contains("[App/Scenes/Card/CardScene_Deck]", After(output, "CardThumbnail(Clone):#4"));
            var set = user.Decks.Last().Cards[2];
            // The last deck's third pair ends up with card 5 as the main card and card 4 as its
            // supporter.
            Assert.Equal((5L, 4L), (set.UserCardId, set.SupportUserCardId));
            Assert.Contains("leaderSkillName", After(output, "okBtn"));
        }

        [Fact]
        public void AnAccessoryIsEnhancedWithItsDuplicateAndShowsItsNewLevel()
        {
            var (output, user) = Play(null, "click Accessory\nwait 3\nclick AccessoryThumbnail(Clone):#0\nwait 1\nclick submitButton\nwait 2\n"
                + "click FullScreenTap(Clone)\nwait 1\ndump\n");
            var detail = After(output, "FullScreenTap(Clone)");
            Assert.Contains("lvTxt \"<color=#E95295FF>2</color>\"", detail);
            Assert.Contains("statusIncrease \"(+25)\"", detail);
            var accessory = Assert.Single(user.Accessories);
            // Enhancing with its duplicate leaves one accessory at level 2 with quantity 0, for
            // 500 money.
            Assert.Equal((2, 0), (accessory.Level, accessory.Quantity));
            Assert.Equal(9500, user.Money);
        }

        [Fact]
        public void TheItemListUsesAStaminaItemAndSellsNoodles()
        {
            // Stamina 10, with StaminaAt set to now, gives a known starting point for the item's
            // effect.
            var (output, user) = Play(u => { u.Stamina = 10; u.StaminaAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(); },
                "click Item\nwait 3\ndump\nclick miscItemButton\nwait 1\nclick Rice Ball\nwait 1\nclick ok\nwait 2\n"
                + "click enhItemButton\nwait 1\nclick Plain Noodles\nwait 1\nclick ok\nwait 2\ndump\n");
            Assert.Contains("title \"Flower\"", After(output, "Item"));
            // The last "clicked ok" follows the sale, so its dump shows both the stamina and the
            // remaining noodles.
            var last = output.Substring(output.LastIndexOf("clicked ok", StringComparison.Ordinal));
            Assert.Contains("text \"40/52\"", last);
            Assert.Contains("countTxt \"9\"", last);
            // One stamina item is used, leaving 2; nine bowls of item 1 are left, and the sale
            // adds 10 money.
            Assert.Equal(2, user.StaminaItems.Single().Quantity);
            Assert.True(user.Stamina >= 40);
            Assert.Equal(9, user.EnhancementItems.Single(i => i.MasterId == 1).Quantity);
            Assert.Equal(10000 + 10, user.Money);
        }
    }
}
