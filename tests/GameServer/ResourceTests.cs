/*
 * Starts a game server in a fresh temporary folder for each test, logs a client in, and checks the
 * resources it publishes by consuming them as the client code would. Each check asks
 * /resource_versions/{type} for a version whose named lists point to JSON resource lists. It
 * downloads every listed file and compares its MD5 with the list's hash before decoding it. Master
 * data goes through LHB into SQLite files whose tables must fit the master classes. Asset bundles
 * go through AES or GK into zip archives. The constructor and Dispose bracket every test, so no
 * server state carries from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using biscuit.Data.Crypt;
using Gk;
using LitJson;
using SQLite4Unity3d;
using Xunit;
using Y3.Data;

namespace Tests.GameServer
{
    public class ResourceTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form is 32 hex digits without dashes, so every test instance gets its
        /// own folder; Dispose deletes it with everything in it.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
        readonly global::GameServer.Server server;
        readonly ServerClient client;

        public ResourceTests()
        {
            // The server must be started before the client is built on it and logs in with a fixed
            // 64-character id.
            server = new global::GameServer.Server(folder);
            server.Start();
            client = new ServerClient(server);
            client.Login(new string('a', 64), true);
        }

        public void Dispose()
        {
            // Teardown runs in reverse order: client, then server, and the folder last, since the
            // server's files and the decoded databases live in it.
            client.Dispose();
            server.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>The file the list names, checked against its hash as AssetManager.MakeMD5Hash writes it.</summary>
        byte[] Fetch(JsonData entry)
        {
            var bytes = client.Download((string)entry["url"]);
            // The expected form is uppercase hex with BitConverter's dashes removed; for example,
            // bytes 0x0A, 0xFF give "0A-FF" and then "0AFF". A mismatch fails the test before any
            // decoding is tried.
            Assert.Equal((string)entry["hash"], BitConverter.ToString(MD5.HashData(bytes)).Replace("-", string.Empty));
            return bytes;
        }

        JsonData List(string type, string list)
        {
            // The version holds one entry per list name, such as "master_data", "sound" or
            // "asset_bundle"; its url names a UTF-8 JSON document whose "resources" array holds
            // the entries Fetch takes. The list document itself is not hash-checked.
            var version = client.Ok("GET", "/resource_versions/" + type)["version"][list];
            return JsonMapper.ToObject(Encoding.UTF8.GetString(client.Download((string)version["url"])))["resources"];
        }

        [Fact]
        public void MasterDataFilesDecodeAsMasterDataStoreDoesIntoTheTablesOfTheMasterClasses()
        {
            // Maps each table name to the decoded file that holds it; if two files held the same
            // table, the last file read would win.
            var tables = new Dictionary<string, string>();
            foreach (JsonData entry in List("game", "master_data"))
            {
                var data = Fetch(entry);
                // MasterDataStore.dec
                var rc4 = new Igarashi(LHBParam.YUYUYU.key, KEY_REQUEST.ALL);
                // Each file gets a fresh cipher with its IV set before LHB is built on it.
                rc4.IV = LHBParam.YUYUYU.iv;
                var path = Path.Combine(folder, (string)entry["name"] + ".db");
                // The decoded bytes land in the test folder as "<name>.db" and are then opened as
                // SQLite, so a wrong key or cipher shows up as an unreadable database.
                File.WriteAllBytes(path, new LHB(rc4).Decode(ref data, false).Data);
                foreach (var name in Strings(path, "SELECT name FROM sqlite_master WHERE type = 'table'")) tables[name] = path;
            }
            // A known table proves that decoding produced real data before the class-by-class
            // checks run.
            Assert.Contains("cards", tables.Keys);

            // Every master class that compiles reads its rows from its table, and the table has a column for each property.
            var read = typeof(ResourceTests).GetMethod(nameof(Read), BindingFlags.NonPublic | BindingFlags.Static);
            // Only concrete [Table] types are taken, since Read's new() constraint needs a type it
            // can instantiate.
            foreach (var type in typeof(BaseMasterData).Assembly.GetTypes().Where(t => !t.IsAbstract && t.GetCustomAttribute<TableAttribute>() != null))
            {
                var table = type.GetCustomAttribute<TableAttribute>().Name;
                Assert.True(tables.ContainsKey(table), "no table " + table + " for " + type.Name);
                // Read is generic in the master class, so it is closed over each type by
                // reflection and invoked as a static method with a null target; the boxed tuple is
                // cast back to the same tuple type.
                var (columns, rows) = ((List<string>, int))read.MakeGenericMethod(type).Invoke(null, new object[] { tables[table], table });
                Assert.True(rows > 0, table + " is empty");
                // Column-like properties are public instance properties that are readable and
                // writable, are not indexers, and lack [Ignore]. Both sets are sorted before
                // comparing, so column order is free, but a property without a column or a column
                // without a property fails.
                var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<IgnoreAttribute>() == null).Select(p => p.Name);
                Assert.Equal(properties.OrderBy(n => n), columns.OrderBy(n => n));
            }
        }

        static (List<string>, int) Read<T>(string path, string table) where T : new()
        {
            using (var db = new SQLiteConnection(path, SQLiteOpenFlags.ReadOnly, false))
            {
                // Count goes through the SQLite4Unity3d mapping the game uses, so a row that does
                // not map to T fails here; the column names come from a separate
                // Microsoft.Data.Sqlite connection.
                return (Strings(path, "SELECT name FROM pragma_table_info('" + table + "')"), db.Table<T>().Count());
            }
        }

        static List<string> Strings(string path, string sql)
        {
            // Pooling is off, so disposing the connection releases the file and the folder can be
            // deleted afterwards.
            using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + path + ";Mode=ReadOnly;Pooling=False"))
            {
                db.Open();
                var cmd = db.CreateCommand();
                cmd.CommandText = sql;
                var list = new List<string>();
                // Only the first column of each row is read, as a string.
                using (var reader = cmd.ExecuteReader()) while (reader.Read()) list.Add(reader.GetString(0));
                return list;
            }
        }

        [Fact]
        public void ListsNameFilesByTheirHashesAndBundlesOpenAsTheManifestSays()
        {
            // Each sound entry is fetched with its hash checked, then read as UTF-8 text keyed by
            // file name; the checks treat the text as newline-separated lines that begin with a
            // cue name and a space.
            var sounds = List("game", "sound").Cast<JsonData>().ToDictionary(e => (string)e["name"], e => Encoding.UTF8.GetString(Fetch(e)));
            Assert.Contains("bgm_title 90", sounds["common_bgm.acb"].Split('\n'));
            Assert.Contains(sounds["system_se.acb"].Split('\n'), line => line.StartsWith("system_se_001 "));
            Assert.Contains(sounds["card_010011.acb"].Split('\n'), line => line.StartsWith("c01_get "));

            var id = "ss001_m001_a";
            // A scenario has its own resource type, "scenario/" plus its id, whose sound list
            // carries "<id>.acb".
            Assert.Contains(List("scenario/" + id, "sound").Cast<JsonData>(), e => (string)e["name"] == id + ".acb");
            // The manifests as AssetManager reads them (JsonUtility into AssetBundleInfoList).
            biscuit.ABControl.AssetBundleInfo[] Manifest(string type) => UnityEngine.JsonUtility.FromJson<biscuit.ABControl.AssetBundleInfoList>(Encoding.UTF8.GetString(
                client.Download((string)client.Ok("GET", "/resource_versions/" + type)["version"]["asset_bundle"]["url"]))).resources;
            // The bundles are the scenario's own, the shared scenario ones, and the first three of
            // the game manifest, which keeps the downloads few.
            var bundles = Manifest("scenario/" + id).Concat(Manifest("scenario_common")).Concat(Manifest("game").Take(3));
            var files = new Dictionary<string, ZipArchive>();
            foreach (var entry in bundles)
            {
                var data = client.Download(entry.url);
                // The hash covers the encrypted bytes as downloaded, and every bundle here must be
                // marked encrypted.
                Assert.Equal(entry.hash, BitConverter.ToString(MD5.HashData(data)).Replace("-", string.Empty));
                Assert.True(entry.encrypt);
                // AssetManager.AssetBundleLoad
                if (entry.encrypt_type == "AES")
                {
                    // "AES" goes through AES.DecryptAes; any other type goes through GK with the
                    // bundle key and IV.
                    data = AES.DecryptAes(data);
                }
                else
                {
                    var gk = new GK();
                    gk.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
                    data = gk.FromLFB(data);
                }
                // The decrypted bytes must form a zip archive, or ZipArchive throws and the test
                // fails; archives are kept by bundle name so later lookups can use that name.
                files[entry.name] = new ZipArchive(new MemoryStream(data));
            }
            var script = files["scenario/" + id].GetEntry(id + "_script.txt");
            // The scenario bundle must hold "<id>_script.txt", and its text must contain
            // "init_end".
            Assert.Contains("init_end", new StreamReader(script.Open()).ReadToEnd());
            Assert.NotNull(files["scenario_common/func"].GetEntry("common.txt"));
            // At least one of the first three game bundles is a card icon bundle.
            Assert.Contains(files.Keys, name => name.StartsWith("card/icon_"));

            // A scenario that no stage, book or the tutorial names has no resources.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, client.Call("GET", "/resource_versions/scenario/zz999").status);
        }
    }
}
