/*
 * Creates an empty table with Microsoft.Data.Sqlite, fills it through SQLite4Unity3d's
 * InsertOrReplace and reads it back read-only as MasterNoodleData rows, checking that a second
 * write of id 1 replaced the first and that no other table appeared.
 */
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using SQLite4Unity3d;
using Xunit;
using Y3.Data;

namespace Tests.Data
{
    public class SqliteTests
    {
        [Fact]
        public void MasterRowsWrittenByPrimaryKeyReadBackAsTheirClass()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Pooling=False makes disposing this connection close the file; with pooling on, the
            // pooled connection would keep the file open during the later connections and the
            // final delete.
            using (var db = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                db.Open();
                var create = db.CreateCommand();
                create.CommandText = "CREATE TABLE noodles (id INTEGER, name TEXT, exp_coefficient INTEGER, image_id INTEGER, note TEXT)";
                create.ExecuteNonQuery();
            }

            using (var writer = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite, false))
            {
                writer.InsertOrReplace(new MasterNoodleData { id = 1, name = "udon", exp_coefficient = 10, image_id = 100 });
                writer.InsertOrReplace(new MasterNoodleData { id = 2, name = "soba", exp_coefficient = 20, image_id = 200 });
                // This row has the same id as the first: ToDictionary below throws on a duplicate
                // key, so if this added a row instead of replacing one, the test would fail there.
                writer.InsertOrReplace(new MasterNoodleData { id = 1, name = "kitsune udon", exp_coefficient = 15, image_id = 101 });
            }

            // Read the way MasterDataStore.FileToMemory does, through a read-only connection.
            var reader = new SQLiteConnection(path, SQLiteOpenFlags.ReadOnly, false);
            var rows = reader.Table<MasterNoodleData>().ToDictionary(n => n.id, n => n);
            var tables = reader.CreateCommand("SELECT name FROM sqlite_master WHERE type = 'table'").ExecuteScalarList<string>();
            reader.Close();
            reader.Dispose();
            // Close and Dispose run first so that no connection holds the file open when it is
            // deleted.
            File.Delete(path);

            Assert.Equal(new long[] { 1, 2 }, rows.Keys.OrderBy(k => k));
            Assert.Equal("kitsune udon", rows[1].name);
            Assert.Equal(15, rows[1].exp_coefficient);
            Assert.Equal(200, rows[2].image_id);
            Assert.Equal(new[] { "noodles" }, tables);
        }
    }
}
