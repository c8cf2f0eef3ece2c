// Stand-in of the game's server: the master data. Each MasterData/<db>.sql of the seed is one database
// file that the client downloads (<db>.db.compress, RC4 then LHB, as Y3/Data/MasterDataStore.cs decodes
// it); server.sql holds the tables only the server reads (login bonuses, banners, shops...). The server
// queries all of them through one in-memory database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gk;
using Microsoft.Data.Sqlite;

namespace GameServer
{
    public class Row
    {
        readonly Dictionary<string, object> values;

        public Row(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public object this[string column] => values.TryGetValue(column, out var v) && !(v is DBNull) ? v : null;
        public long Long(string column) => this[column] == null ? 0 : Convert.ToInt64(this[column]);
        public long? LongOrNull(string column) => this[column] == null ? (long?)null : Convert.ToInt64(this[column]);
        public int Int(string column) => (int)Long(column);
        public double Double(string column) => this[column] == null ? 0 : Convert.ToDouble(this[column]);
        public string Str(string column) => this[column] == null ? string.Empty : Convert.ToString(this[column]);
        public bool Bool(string column) => Long(column) != 0;
    }

    public class MasterData : IDisposable
    {
        /// <summary>Seed files that stay on the server.</summary>
        const string ServerOnly = "server";

        readonly SqliteConnection query;
        /// <summary>db file name ("cards.db") → the .compress bytes the client downloads.</summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>db file name → the seed script it is made from.</summary>
        public readonly Dictionary<string, string> Scripts = new Dictionary<string, string>();

        public MasterData()
        {
            query = new SqliteConnection("Data Source=:memory:");
            query.Open();
            AddFunctions(query);
            foreach (var (name, sql) in Seeds())
            {
                Execute(query, sql);
                if (name == ServerOnly) continue;
                Files[name + ".db"] = Encode(BuildFile(sql));
                Scripts[name + ".db"] = sql;
            }
        }

        public static IEnumerable<(string name, string sql)> Seeds()
        {
            var asm = typeof(MasterData).Assembly;
            foreach (var res in asm.GetManifestResourceNames().Where(n => n.StartsWith("MasterData/") && n.EndsWith(".sql")).OrderBy(n => n))
            {
                yield return (Path.GetFileNameWithoutExtension(res), Resource(res));
            }
        }

        public static string Resource(string name)
        {
            using (var stream = typeof(MasterData).Assembly.GetManifestResourceStream(name))
            {
                if (stream == null) return null;
                using (var reader = new StreamReader(stream)) return reader.ReadToEnd();
            }
        }

        public static IEnumerable<string> ResourceNames(string prefix)
        {
            return typeof(MasterData).Assembly.GetManifestResourceNames().Where(n => n.StartsWith(prefix)).OrderBy(n => n);
        }

        static void Execute(SqliteConnection connection, string sql)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// enum_of('ItemCategory', 'Card'): the number of a member of the client's enum (named by its simple
        /// name), so the seed stores the numbers the client reads.
        /// </summary>
        static void AddFunctions(SqliteConnection connection)
        {
            connection.CreateFunction("enum_of", (string type, string member) => ClientEnum(type, member));
        }

        public static long ClientEnum(string type, string member)
        {
            var types = typeof(LHBParam).Assembly.GetTypes().Where(t => t.IsEnum && t.Name == type).ToList();
            if (types.Count != 1) throw new InvalidOperationException(types.Count + " client enums are named " + type);
            return Convert.ToInt64(Enum.Parse(types[0], member));
        }

        /// <summary>The SQLite file that the seed script makes.</summary>
        static byte[] BuildFile(string sql)
        {
            var path = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
                {
                    connection.Open();
                    AddFunctions(connection);
                    Execute(connection, sql);
                }
                return File.ReadAllBytes(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>The client's decoding (MasterDataStore.dec) undone: LHB under RC4 with the LHBParam key and IV.</summary>
        public static byte[] Encode(byte[] sqlite)
        {
            return new LHB(new Igarashi(LHBParam.YUYUYU.key, KEY_REQUEST.ALL) { IV = LHBParam.YUYUYU.iv }).Encode(sqlite);
        }

        public List<Row> Rows(string sql, params object[] args)
        {
            using (var cmd = query.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
                var rows = new List<Row>();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < reader.FieldCount; i++) values[reader.GetName(i)] = reader.GetValue(i);
                        rows.Add(new Row(values));
                    }
                }
                return rows;
            }
        }

        public Row Row(string sql, params object[] args) => Rows(sql, args).FirstOrDefault();

        /// <summary>A row of table by id, or null.</summary>
        public Row ById(string table, long id) => Row("SELECT * FROM \"" + table + "\" WHERE id = $1", id);

        public void Dispose()
        {
            query.Dispose();
        }
    }
}
