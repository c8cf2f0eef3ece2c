// Stand-in of the game's server: the downloadable resources of each resource type ("game",
// "scenario_common", "scenario/<id>"): GET /resource_versions/<type>, the lists at the absolute URLs it
// names (master data and sound lists for LitJson, the asset bundle manifest for JsonUtility) and the
// files. Master data files come from the seed; cue sheets are the sound stand-in's text form (a cue a
// line, "name seconds"); asset bundles are the bundle stand-in's form, a zip of named files, encoded as
// the manifest says (AES, or GK's LFB under the LHBParam key). Hashes are the MD5 hex that
// AssetManager.MakeMD5Hash gives of the saved file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using biscuit.Data.Crypt;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Builds and serves the downloadable resources of each type: master data files, cue sheets and
    /// bundles. Resources builds a type's set once and caches it in resourceSets. The versions
    /// route, the list and file paths in ServeFile all go through Resources, so a scenario id that
    /// no stage, book or tutorial setting names answers 404 everywhere. ServeFile also renders
    /// gacha rate pages and article pages from master rows.
    /// </summary>
    public class ResourceFile
    {
        /// <summary>Hash: MD5 of the bytes served; Content: MD5 of what they hold before encryption (AES draws a new IV each start).</summary>
        public string Name, Url, Hash, Content, EncryptType;
        public byte[] Bytes;
        public uint Crc;
    }

    public class ResourceSet
    {
        public readonly List<ResourceFile> MasterData = new List<ResourceFile>();
        public readonly List<ResourceFile> Sound = new List<ResourceFile>();
        public readonly List<ResourceFile> Bundles = new List<ResourceFile>();

        /// <summary>A version that changes whenever the content of a file of the list does, and only then.</summary>
        public static string Version(List<ResourceFile> files)
        {
            if (files.Count == 0) return string.Empty;
            var all = string.Join(",", files.Select(f => f.Name + ":" + f.Content));
            // The version is the first 12 hex digits, lowercased, of the MD5 of the "name:content"
            // pairs in list order. The versions route then appends "." and the resource_version
            // setting.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(all))).Substring(0, 12).ToLowerInvariant();
        }
    }

    public partial class Server
    {
        readonly Dictionary<string, ResourceSet> resourceSets = new Dictionary<string, ResourceSet>();

        void RouteResources()
        {
            Route("GET", "/resource_versions/(game|scenario_common|scenario/[-_a-zA-Z0-9]+)", c =>
            {
                var type = c.Segment();
                var set = Resources(type) ?? throw new ApiError(404, "E3001", "no resources of type " + type);
                JsonData Info(List<ResourceFile> files, string list) =>
                    Obj("version", files.Count == 0 ? string.Empty : ResourceSet.Version(files) + "." + Setting("resource_version"), "url", files.Count == 0 ? string.Empty : BaseUrl + "/resources/" + type + "/" + list);
                return Obj("version", Obj(
                    "asset_bundle", Info(set.Bundles, "asset_bundle.json"),
                    "master_data", Info(set.MasterData, "master_data.json"),
                    "sound", Info(set.Sound, "sound.json")));
            });
        }

        /// <summary>The resources of a type, made on first use; null for a scenario no stage or book names.</summary>
        public ResourceSet Resources(string type)
        {
            if (resourceSets.TryGetValue(type, out var cached)) return cached;
            var set = new ResourceSet();
            if (type == "game")
            {
                foreach (var file in Master.Files) set.MasterData.Add(Entry(type, "mdb", file.Key + ".compress", file.Value, Encoding.UTF8.GetBytes(Master.Scripts[file.Key])));
                foreach (var sheet in GameCueSheets()) set.Sound.Add(Entry(type, "snd", sheet.Key + ".acb", CueSheet(sheet.Value)));
                foreach (var bundle in GameBundles()) set.Bundles.Add(Bundle(type, bundle.Key, bundle.Value, "AES"));
            }
            else if (type == "scenario_common")
            {
                var scripts = ScenarioIds().Select(ScenarioScript).Where(s => s != null).ToList();
                set.Sound.Add(Entry(type, "snd", "adv_bgm.acb", CueSheet(ScriptCues(scripts, "bgm", SettingInt("adv_bgm_seconds")))));
                set.Sound.Add(Entry(type, "snd", "adv_se.acb", CueSheet(ScriptCues(scripts, "se", SettingInt("adv_se_seconds")))));
                var func = MasterData.ResourceNames("Content/scenario_common/func/")
                    .ToDictionary(n => Path.GetFileName(n), n => Encoding.UTF8.GetBytes(MasterData.Resource(n)));
                set.Bundles.Add(Bundle(type, "scenario_common/func", func, "GK"));
                // The fonts the scenario view names (ScenarioViewSceneController: its name and message fonts).
                set.Bundles.Add(Bundle(type, "scenario_common/font", new[] { "FOT-HummingStd-M", "FOT-SeuratPro-M" }.ToDictionary(f => f + ".otf", f => Array.Empty<byte>()), "GK"));
                // Each background a script shows is a bundle of its own (ScenarioCommonResourceManager.GetBG).
                foreach (var bg in ScriptCues(scripts, "bg", 0).Keys)
                {
                    set.Bundles.Add(Bundle(type, "scenario_common/" + bg, new Dictionary<string, byte[]> { [bg + ".png"] = Array.Empty<byte>() }, "GK"));
                }
                // So is each actor's Live2D model (Live2DModelData.Load: its model.json, the moc and texture that names).
                foreach (var actor in ScriptCues(scripts, "actor", 0).Keys.Select(a => a.Split(':')[0]).Distinct())
                {
                    var model = Obj("model", actor + ".moc", "textures", new[] { "model_tex/" + actor + ".png" }, "motions", Obj());
                    set.Bundles.Add(Bundle(type, "scenario_common/" + actor, new Dictionary<string, byte[]>
                    {
                        ["model.json"] = Encoding.UTF8.GetBytes(model.ToJson()), [actor + ".moc"] = Array.Empty<byte>(), [actor + ".png"] = Array.Empty<byte>(),
                    }, "GK"));
                }
            }
            else if (type.StartsWith("scenario/"))
            {
                var id = type.Substring("scenario/".Length);
                var script = ScenarioIds().Contains(id) ? ScenarioScript(id) : null;
                if (script == null) return null;
                set.Sound.Add(Entry(type, "snd", id + ".acb", CueSheet(ScriptCues(new List<string> { script }, "voice", SettingInt("voice_seconds")))));
                set.Bundles.Add(Bundle(type, type, new Dictionary<string, byte[]> { [id + "_script.txt"] = Encoding.UTF8.GetBytes(script) }, "GK"));
            }
            else
            {
                return null;
            }
            return resourceSets[type] = set;
        }

        ResourceFile Entry(string type, string kind, string name, byte[] bytes, byte[] content = null)
        {
            return new ResourceFile
            {
                Name = name,
                Bytes = bytes,
                Hash = Md5(bytes),
                Content = Md5(content ?? bytes),
                Crc = Crc32(bytes),
                Url = BaseUrl + "/files/" + type + "/" + kind + "/" + name,
            };
        }

        ResourceFile Bundle(string type, string name, Dictionary<string, byte[]> files, string encryptType)
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                // Writing entries in ordinal order, with the fixed time below, keeps the zip
                // bytes, and so Content and the version, the same from one start to the next.
                foreach (var file in files.OrderBy(f => f.Key, StringComparer.Ordinal))
                {
                    var entry = archive.CreateEntry(file.Key);
                    entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (var stream = entry.Open()) stream.Write(file.Value, 0, file.Value.Length);
                }
            }
            byte[] plain = zip.ToArray(), bytes = plain;
            if (encryptType == "AES")
            {
                bytes = AES.EncryptAes(bytes);
            }
            else
            {
                var gk = new GK();
                gk.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
                bytes = gk.ToLFB(bytes);
            }
            var result = Entry(type, "assets", name, bytes, plain);
            result.EncryptType = encryptType;
            return result;
        }

        static string Md5(byte[] bytes) => BitConverter.ToString(MD5.HashData(bytes)).Replace("-", string.Empty);

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                // This is the reflected CRC-32 with polynomial 0xEDB88320, the one zip uses; an
                // empty array gives 0.
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        // Contents ----------------------------------------------------------------------------------

        /// <summary>
        /// The bundles GameResourceManager and the battle load, one for each image the data names: card icons
        /// and pictures, accessories, characters' battle pictures, motions and models, enemies, story
        /// backgrounds, gacha and event banners. Pictures are empty files (the bundle stand-in answers a
        /// blank placeholder for them).
        /// </summary>
        Dictionary<string, Dictionary<string, byte[]>> GameBundles()
        {
            var bundles = new Dictionary<string, Dictionary<string, byte[]>>();
            void Add(string bundle, params string[] files)
            {
                if (!bundles.TryGetValue(bundle, out var content)) bundles[bundle] = content = new Dictionary<string, byte[]>();
                foreach (var f in files) content[f] = Array.Empty<byte>();
            }
            foreach (var card in Master.Rows("SELECT DISTINCT image_id AS id FROM cards UNION SELECT id FROM cards"))
            {
                long id = card.Long("id");
                Add(string.Format("card/icon_{0:000000}", id), string.Format("card_icon_{0:0000}.png", id));
                Add(string.Format("card/image_{0:000000}", id), string.Format("card_bustup_{0:0000}.prefab", id),
                    string.Format("card_character_{0:0000}.png", id), string.Format("card_image_{0:0000}.png", id));
            }
            foreach (var a in Master.Rows("SELECT id FROM accessories UNION SELECT unique_id FROM accessories"))
            {
                long id = a.Long("id");
                Add("accessory/accessory_common", string.Format("accessory_crop_{0:0000}.png", id));
                Add(string.Format("accessory/{0:0000}", id), string.Format("accessory_icon_{0:0000}.prefab", id),
                    string.Format("accessory_image_{0:0000}.prefab", id), string.Format("accessory_battle_{0:0000}.png", id),
                    string.Format("accessory_crop_{0:0000}.png", id));
            }
            foreach (var c in Master.Rows("SELECT id FROM characters"))
            {
                long id = c.Long("id");
                Add(string.Format("battle/model_{0:00}", id), "CharacterModel.prefab");
                Add(string.Format("battle/character_{0:00}", id), string.Format("BattleCharacterAtlas_{0:00}_01.png", id));
                foreach (var motion in new[] { "Idle_L", "Idle_R", "Run_L", "Run_R", "Attack_R", "Attack_L", "Damage_R", "Damage_L", "Die_L" })
                {
                    Add(string.Format("battle/character_{0:00}", id), string.Format("BattleCharacterMotion_{0:00}_01_{1}.anim", id, motion));
                }
            }
            Add("battle/character_common", "BattleCharacterAnimatorBase.controller");
            Add("battle/enemy_common");
            Add("character/sd");
            Add("battle/model_common");
            foreach (var e in Master.Rows("SELECT DISTINCT enemy_type FROM enemies"))
            {
                long type = e.Long("enemy_type");
                Add(string.Format("battle/enemy_{0:0000}", type), string.Format("enemy_{0:0000}.prefab", type), string.Format("{0:0000}.png", type));
            }
            foreach (var e in Master.Rows("SELECT DISTINCT background_id AS id FROM episodes UNION SELECT background_id FROM special_episodes"))
            {
                Add(string.Format("ui/story_bg_{0:0000}", e.Long("id")), string.Format("story_bg_{0:0000}.png", e.Long("id")));
            }
            // The navigators' pictures (Y3.Utils.NavigatorTextureContainer: bundle ui/navi_005 holds navi_005).
            foreach (int id in Enum.GetValues(typeof(Y3.Utils.NavigatorTextureContainer.NAVI_ID)))
            {
                if (id != 0) Add(string.Format("ui/navi_{0:000}", id), string.Format("navi_{0:000}.png", id));
            }
            foreach (var g in Master.Rows("SELECT DISTINCT banner_id AS id FROM gacha_products"))
            {
                Add(string.Format("banner/gacha_{0:00000000}", g.Long("id")), string.Format("gacha_{0:00000000}.png", g.Long("id")));
            }
            foreach (var e in Master.Rows("SELECT DISTINCT banner_id AS id FROM special_chapters UNION SELECT image_id FROM banners"))
            {
                Add(string.Format("banner/event_{0:00000000}", e.Long("id")), string.Format("event_{0:00000000}.png", e.Long("id")));
            }
            return bundles;
        }

        /// <summary>
        /// The cue sheets of the game resources: the seed's sound_cues, the system sound effects of
        /// DRAVILOR.Sound.SEList, and one sheet per card (card_%06d) and character (character_%02d) with
        /// the voices their master rows name.
        /// </summary>
        Dictionary<string, Dictionary<string, int>> GameCueSheets()
        {
            var sheets = new Dictionary<string, Dictionary<string, int>>();
            void Add(string sheet, string cue, int seconds)
            {
                if (string.IsNullOrEmpty(cue)) return;
                if (!sheets.TryGetValue(sheet, out var cues)) sheets[sheet] = cues = new Dictionary<string, int>();
                cues[cue] = seconds;
            }
            foreach (var row in Master.Rows("SELECT * FROM sound_cues ORDER BY sheet, cue")) Add(row.Str("sheet"), row.Str("cue"), row.Int("seconds"));
            foreach (var field in typeof(DRAVILOR.Sound.SEList).GetFields().Where(f => f.IsStatic && f.FieldType == typeof(string)))
            {
                Add("system_se", (string)field.GetValue(null), SettingInt("se_seconds"));
            }
            int voice = SettingInt("voice_seconds");
            foreach (var card in Master.Rows("SELECT * FROM cards"))
            {
                var sheet = string.Format("card_{0:000000}", card.Long("id"));
                foreach (var column in new[] { "get_voice", "home_voice_01", "home_voice_02", "home_voice_03", "active_skill_voice_id" }) Add(sheet, card.Str(column), voice);
            }
            foreach (var ch in Master.Rows("SELECT * FROM characters"))
            {
                var sheet = string.Format("character_{0:00}", ch.Long("id"));
                foreach (var column in new[] { "self_voice_id", "morning_voice_id", "daytime_voice_id", "night_voice_id", "sleep_voice_id", "a_word_voice_id" }) Add(sheet, ch.Str(column), voice);
            }
            return sheets;
        }

        static byte[] CueSheet(Dictionary<string, int> cues)
        {
            return Encoding.UTF8.GetBytes(string.Concat(cues.OrderBy(c => c.Key, StringComparer.Ordinal).Select(c => c.Key + " " + c.Value + "\n")));
        }

        /// <summary>
        /// What scripts name with a command (bgm, se, bg...): its first argument, unquoted; for voice, also
        /// the voices of their messages (mes actor voice text).
        /// </summary>
        static Dictionary<string, int> ScriptCues(List<string> scripts, string command, int seconds)
        {
            var cues = new Dictionary<string, int>();
            foreach (var line in scripts.SelectMany(s => s.Split('\n')))
            {
                var fields = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // For example, the line bgm :"town" gives the cue town: the leading colon is
                // trimmed first, then the quotes.
                if (fields.Length > 1 && fields[0] == command) cues[fields[1].TrimStart(':').Trim('"')] = seconds;
                if (command == "voice" && fields.Length > 2 && fields[0] == "mes" && fields[2].Trim('"', ':').Length > 0) cues[fields[2].TrimStart(':').Trim('"')] = seconds;
            }
            return cues;
        }

        /// <summary>The scenarios the game can ask for: the stages', the adventure books' and the tutorial's.</summary>
        public HashSet<string> ScenarioIds()
        {
            var ids = new HashSet<string>(Master.Rows(
                "SELECT scenario_id_a AS id FROM stages UNION SELECT scenario_id_b FROM stages UNION SELECT scenario_id_a FROM special_stages " +
                "UNION SELECT scenario_id_b FROM special_stages UNION SELECT file_id FROM adventure_books UNION SELECT value FROM settings WHERE key = 'tutorial_scenario_id'")
                .Select(r => r.Str("id")).Where(s => s.Length > 0));
            return ids;
        }

        static string ScenarioScript(string id) => MasterData.Resource("Content/scenario/" + id + ".txt");

        // Serving ---------------------------------------------------------------------------------

        static readonly Regex ListPath = new Regex("^/resources/(.+)/(master_data|sound|asset_bundle)\\.json$");
        static readonly Regex FilePath = new Regex("^/files/(game|scenario_common|scenario/[-_a-zA-Z0-9]+)/(mdb|snd|assets)/(.+)$");

        /// <summary>Lists, files and article pages: plain HTTP outside the API (no session, no crypt).</summary>
        HttpResponse ServeFile(HttpRequest request)
        {
            if (request.Method != "GET") return null;
            var m = ListPath.Match(request.Path);
            if (m.Success)
            {
                var set = Resources(m.Groups[1].Value);
                if (set == null) return NotFound();
                string json;
                if (m.Groups[2].Value == "asset_bundle")
                {
                    json = Obj("resources", Arr(set.Bundles.Select(b => Obj("name", b.Name, "hash", b.Hash, "url", b.Url, "encrypt", true,
                        "encrypt_type", b.EncryptType, "crc", (long)b.Crc, "needDownload", false)))).ToJson();
                }
                else
                {
                    var files = m.Groups[2].Value == "sound" ? set.Sound : set.MasterData;
                    json = Obj("resources", Arr(files.Select(f => Obj("url", f.Url, "name", f.Name, "hash", f.Hash, "crc", (long)f.Crc, "encrypt", true)))).ToJson();
                }
                return new HttpResponse { Body = Encoding.UTF8.GetBytes(json) };
            }
            m = FilePath.Match(request.Path);
            if (m.Success)
            {
                var set = Resources(m.Groups[1].Value);
                // An unknown type leaves set null, so list and file are null and the answer is
                // 404.
                var list = m.Groups[2].Value == "mdb" ? set?.MasterData : m.Groups[2].Value == "snd" ? set?.Sound : set?.Bundles;
                var file = list?.FirstOrDefault(f => f.Name == m.Groups[3].Value);
                return file == null ? NotFound() : new HttpResponse { ContentType = "application/octet-stream", Body = file.Bytes };
            }
            if (request.Path.StartsWith("/web/gachas/") && long.TryParse(request.Path.Substring("/web/gachas/".Length), out var gacha))
            {
                // The gacha's detail page: its prizes and their rates, from the weights.
                var prizes = Master.Rows("SELECT * FROM gacha_prizes WHERE product_id = $1 ORDER BY weight DESC", gacha);
                if (prizes.Count == 0) return NotFound();
                double total = prizes.Sum(p => p.Int("weight"));
                // The rates are weight shares: weights 30 and 70 give 30.00% and 70.00%.
                var rows = string.Concat(prizes.Select(p => "<tr><td>" + Html(ItemName(p.Int("item_category_id"), p.Long("master_id"))) + "</td><td>" +
                    (p.Int("weight") * 100 / total).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "%</td></tr>"));
                var page = "<html><body><table>" + rows + "</table></body></html>";
                return new HttpResponse { ContentType = "text/html; charset=UTF-8", Body = Encoding.UTF8.GetBytes(page) };
            }
            if (request.Path.StartsWith("/web/articles/") || request.Path.StartsWith("/web/episodes/"))
            {
                var article = request.Path.StartsWith("/web/articles/") ? Master.Row("SELECT * FROM articles WHERE label = $1", request.Path.Substring("/web/articles/".Length))
                    : Master.Row("SELECT * FROM event_episode_pages WHERE special_episode_id = $1", request.Path.Substring("/web/episodes/".Length));
                if (article == null) return NotFound();
                var html = "<html><head><title>" + Html(article.Str("title")) + "</title></head><body><h1>" + Html(article.Str("title")) +
                    "</h1><p>" + Html(article.Str("body")) + "</p></body></html>";
                return new HttpResponse { ContentType = "text/html; charset=UTF-8", Body = Encoding.UTF8.GetBytes(html) };
            }
            return null;
        }

        static string Html(string text) => System.Net.WebUtility.HtmlEncode(text);

        static HttpResponse NotFound() => new HttpResponse { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") };
    }
}
