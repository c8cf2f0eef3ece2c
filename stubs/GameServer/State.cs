// Stand-in of the game's server: what it keeps of its user between starts, as one JSON file
// (state.json) in the state folder the player or a test hands it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class Card
    {
        public long Id, MasterId;
        public int Level = 1, Exp, Potential, EvolutionLevel, ActiveSkillLevel = 1, SupportSkillLevel = 1;
    }

    public class Accessory
    {
        public long Id, MasterId;
        public int Level = 1, Quantity = 1;
    }

    /// <summary>An item stack: enhancement, evolution, stamina items and gacha tickets, by master id.</summary>
    public class Item
    {
        public long Id, MasterId;
        public int Quantity;
    }

    public class DeckCard
    {
        public long Id;
        public long? UserCardId, SupportUserCardId;
        public List<long?> AccessoryIds = new List<long?>();
    }

    public class Deck
    {
        public long Id;
        public long? LeaderDeckCardId;
        public List<DeckCard> Cards = new List<DeckCard>();
    }

    public class Gift
    {
        public long Id;
        public int ItemCategory;
        public long MasterId;
        public int Quantity;
        public string Message = string.Empty;
        public long CreatedAt;
        public long? ReceivedAt;
    }

    /// <summary>A quest, gacha, shop or stamina purchase in progress: created by a POST, settled by a PUT.</summary>
    public class Transaction
    {
        public long Id;
        public string Kind;
        public long TargetId, SubId;
        public long DeckId, SupportCardId;
        public int Count;
        public bool Settled;
    }

    public class StageProgress
    {
        public long StageId;
        public bool Event, Finished;
        public int ClearCount;
        public List<int> Scores = new List<int>();
    }

    public class User
    {
        public long Id;
        public string Uuid, Code, SessionKey;
        public string Nickname = string.Empty, Comment = string.Empty;
        public string InheritedPassword, Birthdate;
        public int TutorialProgress;
        public bool Tutee = true;
        public int RegulationVersion;
        public int Level = 1, Exp, Money, FriendPoint, FreeBillingPoint, PaidBillingPoint, BraveCoin;
        public int Stamina, WeekdayStamina;
        public long StaminaAt, WeekdayStaminaAt;
        public int ExtraItemCapacity;
        /// <summary>The game day (starting at 04:00) of the last checkin, and how many days the user has checked in.</summary>
        public string LastCheckinDay = string.Empty;
        public int CheckinDays;
        public List<Card> Cards = new List<Card>();
        public List<Accessory> Accessories = new List<Accessory>();
        public List<Item> EnhancementItems = new List<Item>();
        public List<Item> EvolutionItems = new List<Item>();
        public List<Item> StaminaItems = new List<Item>();
        public List<Item> GachaTickets = new List<Item>();
        public List<Item> ClubSheets = new List<Item>();
        public List<Deck> Decks = new List<Deck>();
        public List<Gift> Gifts = new List<Gift>();
        public List<StageProgress> Stages = new List<StageProgress>();
        public List<Transaction> Transactions = new List<Transaction>();
        /// <summary>Mission id → 2 once claimed.</summary>
        public Dictionary<long, int> Missions = new Dictionary<long, int>();
        /// <summary>Familiarity by character pair "a-b" (a &lt; b).</summary>
        public Dictionary<string, long> Familiarities = new Dictionary<string, long>();
        public Dictionary<long, int> BraveComponents = new Dictionary<long, int>();
        public List<long> AdventureBooksRead = new List<long>();
        public List<long> AdventureBooks = new List<long>();
        /// <summary>Friends by user code.</summary>
        public List<string> Friends = new List<string>();
        public List<FellowRequest> FellowRequests = new List<FellowRequest>();
        public List<ClubSlot> ClubSlots = new List<ClubSlot>();
        public List<OrderedSheet> OrderedSheets = new List<OrderedSheet>();
        public Dictionary<string, int> Counters = new Dictionary<string, int>();

        public int Count(string counter) => Counters.TryGetValue(counter, out var n) ? n : 0;
        public void AddCount(string counter, int n = 1) => Counters[counter] = Count(counter) + n;
    }

    public class State
    {
        public long NextId = 1;
        public List<User> Users = new List<User>();

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public long NewId() => NextId++;

        public User ByUuid(string uuid) => Users.FirstOrDefault(u => u.Uuid == uuid);
        public User ById(long id) => Users.FirstOrDefault(u => u.Id == id);
        public User ByCode(string code) => Users.FirstOrDefault(u => u.Code == code);

        public static State Load(string folder)
        {
            var path = Path.Combine(folder, "state.json");
            return File.Exists(path) ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), Options) : new State();
        }

        public void Save(string folder)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "state.json");
            File.WriteAllText(path + ".new", JsonSerializer.Serialize(this, Options));
            File.Move(path + ".new", path, true);
        }
    }
}
