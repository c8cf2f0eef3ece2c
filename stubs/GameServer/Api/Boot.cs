// Stand-in of the game's server: the calls of the title screen (StartSceneController): the required
// version, the articles, registration, sessions, account transfer, tutorial progress, terms and profile.
using System;
using System.Linq;
using System.Security.Cryptography;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A setting of the seed, or the value that settings.json of the state folder gives it (its resource
        /// version, a required app version, a maintenance message), read at each call.</summary>
        public string Setting(string key) => FolderSetting(key) ?? Master.Row("SELECT value FROM settings WHERE key = $1", key)?.Str("value")
            ?? throw new InvalidOperationException("seed setting missing: " + key);

        string FolderSetting(string key)
        {
            var path = System.IO.Path.Combine(StateFolder, "settings.json");
            if (!System.IO.File.Exists(path)) return null;
            var settings = JsonMapper.ToObject(System.IO.File.ReadAllText(path));
            return settings.Keys.Contains(key) ? Text(settings, key) : null;
        }

        public int SettingInt(string key) => int.Parse(Setting(key));

        void RouteBoot()
        {
            Route("GET", "/requirement_version", c =>
            {
                var required = Setting("required_app_version");
                var client = c.Request.Header("X-APP-VERSION");
                bool old = client != null && Version.TryParse(client, out var have) && have < Version.Parse(required);
                return Obj("requirement_version", Obj("version", required, "need_update", old, "review", false, "api_server", BaseUrl));
            }, preLogin: true);

            Route("GET", "/articles", c => Obj("articles", Master.Rows("SELECT * FROM articles ORDER BY kind").Select(a =>
                Obj("kind", a.Int("kind"), "label", a.Str("label"), "url", BaseUrl + "/web/articles/" + a.Str("label")))), preLogin: true);

            Route("POST", "/registrations", c =>
            {
                var uuid = Text(c.Body, "uuid");
                if (uuid.Length != 64 || !uuid.All(Uri.IsHexDigit)) throw new ApiError(422, "E1001", "uuid must be 64 hex digits");
                if (State.ByUuid(uuid) != null) throw new ApiError(409, "E1002", "uuid already registered");
                var user = NewUser(uuid);
                return Obj("unixtime", (int)Now, "uuid", user.Uuid, "session_id", string.Empty, "code", user.Code);
            }, preLogin: true);

            Route("POST", "/sessions", c =>
            {
                var user = State.ByUuid(Text(c.Body, "uuid")) ?? throw new ApiError(404, "E1003", "no user with this uuid");
                var key = OpenSession(user, c, out var sessionId);
                return Obj("unixtime", (int)Now, "code", user.Code, "session_id", sessionId, "gk_key", key);
            }, preLogin: true);

            Route("POST", "/inherited_executions", c =>
            {
                var user = State.ByCode(Text(c.Body, "code"));
                if (user == null || user.InheritedPassword == null || user.InheritedPassword != Text(c.Body, "inherited_password"))
                    throw new ApiError(403, "E1004", "the ID or the password does not match");
                var uuid = Text(c.Body, "uuid");
                user.Uuid = uuid.Length == 64 && State.ByUuid(uuid) == null ? uuid : Hex(32);
                // A password serves once; the old device's sessions end with it.
                user.InheritedPassword = null;
                foreach (var s in sessions.Where(s => s.Value == user.Id).Select(s => s.Key).ToList()) sessions.Remove(s);
                return Obj("uuid", user.Uuid);
            }, preLogin: true);

            Route("POST", "/my/inherited_password", c =>
            {
                const string letters = "abcdefghjkmnpqrstuvwxyz23456789";
                c.User.InheritedPassword = new string(Enumerable.Range(0, 8).Select(_ => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray());
                return Obj("inherited_password", c.User.InheritedPassword);
            });

            Route("GET", "/my/tutorial_progress", c => TutorialProgress(c.User));
            Route("PUT", "/my/tutorial_progress", c =>
            {
                var progress = Int(c.Body, "progress");
                // Progress only moves forward; the last state ends the tutorial.
                if (c.User.Tutee && progress > c.User.TutorialProgress) c.User.TutorialProgress = progress;
                if (c.User.TutorialProgress >= SettingInt("tutorial_end_progress")) c.User.Tutee = false;
                return TutorialProgress(c.User);
            });

            Route("GET", "/my/regulation_version", c => Regulation(c.User));
            Route("PUT", "/my/regulation_version", c =>
            {
                var version = Int(c.Body, "current_version");
                if (version != SettingInt("regulation_version")) throw new ApiError(409, "E1005", "the terms have changed; read them again");
                c.User.RegulationVersion = version;
                return Regulation(c.User);
            });

            Route("PUT", "/my/profile", c =>
            {
                var profile = c.Body.Keys.Contains("profile") ? c.Body["profile"] : Obj();
                var nickname = Text(profile, "nickname").Trim();
                if (nickname.Length == 0 || nickname.Length > SettingInt("nickname_max_length")) throw new ApiError(422, "E1006", "the name is empty or too long");
                c.User.Nickname = nickname;
                c.User.Comment = Text(profile, "comment");
                return Obj("profile", Obj("nickname", c.User.Nickname, "comment", c.User.Comment));
            });

            foreach (var verb in new[] { "POST", "PUT", "DELETE" })
            {
                Route(verb, "/my/push_token", c => Obj());
            }
        }

        JsonData TutorialProgress(User user) => Obj("progress", user.TutorialProgress, "tutee", user.Tutee);

        JsonData Regulation(User user) => Obj("regulation_version", Obj("current_version", SettingInt("regulation_version"), "checked_version", user.RegulationVersion));

        static string Hex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

        /// <summary>A new user: the starting values of the settings and the starter grants of the seed.</summary>
        User NewUser(string uuid)
        {
            var id = State.NewId();
            var user = new User
            {
                Id = id,
                Uuid = uuid,
                // Nine digits, spread over the range so that codes don't read as a count of users.
                Code = (100000000 + id * 7919 % 900000000).ToString(),
                Money = SettingInt("new_user_money"),
                FriendPoint = SettingInt("new_user_friend_point"),
                FreeBillingPoint = SettingInt("new_user_free_billing_point"),
                StaminaAt = Now,
                WeekdayStaminaAt = Now,
            };
            user.Stamina = UserLevel(user).Int("max_stamina");
            user.WeekdayStamina = SettingInt("max_weekday_stamina");
            State.Users.Add(user);
            foreach (var grant in Master.Rows("SELECT * FROM new_user_grants ORDER BY id"))
            {
                Grant(user, grant.Int("item_category_id"), grant.Long("content_id"), grant.Int("quantity"));
            }
            NewDecks(user);
            SeedRequests(user);
            return user;
        }

        // Request fields -----------------------------------------------------------------------------

        public static string Text(JsonData data, string name)
        {
            if (data == null || !data.IsObject || !data.Keys.Contains(name) || data[name] == null) return string.Empty;
            return data[name].IsString ? (string)data[name] : data[name].ToJson();
        }

        public static long Long(JsonData data, string name)
        {
            if (data == null || !data.IsObject || !data.Keys.Contains(name) || data[name] == null) return 0;
            var v = data[name];
            if (v.IsLong) return (long)v;
            if (v.IsInt) return (int)v;
            if (v.IsDouble) return (long)(double)v;
            if (v.IsString && long.TryParse((string)v, out var n)) return n;
            throw new ApiError(422, "E0422", name + " is not a number");
        }

        public static long? LongOrNull(JsonData data, string name)
        {
            if (data == null || !data.IsObject || !data.Keys.Contains(name) || data[name] == null) return null;
            return Long(data, name);
        }

        public static int Int(JsonData data, string name) => (int)Long(data, name);

        public static long? AsLong(JsonData v) => v == null ? (long?)null : v.IsLong ? (long)v : v.IsInt ? (int)v : v.IsDouble ? (long)(double)v
            : v.IsString && long.TryParse((string)v, out var n) ? n : (long?)null;

        public static JsonData Member(JsonData data, string name)
        {
            return data != null && data.IsObject && data.Keys.Contains(name) && data[name] != null ? data[name] : Obj();
        }
    }
}
