// Stand-in for SQLite4Unity3d (the sqlite-net fork for Unity): the connection, table query, command and
// mapping attributes the game calls, over Microsoft.Data.Sqlite. A row maps to the public read-write
// properties of the class by column name; [Table] names the table, [Ignore] drops a property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLite4Unity3d
{
    /// <summary>The game opens ReadOnly; ReadWrite and Create let a writer (tests, the server stand-in) fill a file.</summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }

        public TableAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }

    public class SQLiteConnection : IDisposable
    {
        SqliteConnection connection;
        readonly bool storeDateTimeAsTicks;

        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true)
        {
            var mode = (openFlags & SQLiteOpenFlags.ReadOnly) != 0 ? SqliteOpenMode.ReadOnly
                : (openFlags & SQLiteOpenFlags.Create) != 0 ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
            // No pooling, so Close really releases the file (the game deletes it right after).
            var text = new SqliteConnectionStringBuilder { DataSource = databasePath, Mode = mode, Pooling = false };
            this.storeDateTimeAsTicks = storeDateTimeAsTicks;
            connection = new SqliteConnection(text.ToString());
            connection.Open();
        }

        public TableQuery<T> Table<T>() where T : new()
        {
            return new TableQuery<T>(this);
        }

        /// <summary>
        /// Inserts the row, replacing the one with the same [PrimaryKey] value (the class must have one).
        /// The table must exist: the game never creates one.
        /// </summary>
        public int InsertOrReplace(object obj)
        {
            // A null obj fails here with NullReferenceException, whereas sqlite-net's
            // InsertOrReplace returns 0 for null.
            var type = obj.GetType();
            var columns = Columns(type);
            var key = Array.FindIndex(columns, c => Attribute.IsDefined(c, typeof(PrimaryKeyAttribute)));
            // The stub throws for a class without [PrimaryKey]; sqlite-net's InsertOrReplace has
            // no such check and runs INSERT OR REPLACE anyway.
            if (key < 0) throw new NotSupportedException(type + " has no [PrimaryKey]");
            using (var cmd = connection.CreateCommand())
            {
                var table = Quote(TableName(type));
                cmd.CommandText = string.Format("DELETE FROM {0} WHERE {1} = $p{2}; INSERT OR REPLACE INTO {0} ({3}) VALUES ({4})",
                    table, Quote(columns[key].Name), key,
                    string.Join(",", columns.Select(c => Quote(c.Name))),
                    string.Join(",", columns.Select((c, i) => "$p" + i)));
                for (int i = 0; i < columns.Length; i++)
                {
                    cmd.Parameters.AddWithValue("$p" + i, ToStored(columns[i].GetValue(obj)));
                }
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This overload takes only the SQL text; sqlite-net's CreateCommand also takes parameter
        /// values to bind to ? placeholders, and the stub binds none.
        /// </summary>
        public SQLiteCommand CreateCommand(string cmdText)
        {
            return new SQLiteCommand(this, cmdText);
        }

        public void Close()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        internal SqliteDataReader Read(string sql)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteReader(System.Data.CommandBehavior.Default);
        }

        internal static string TableName(Type type)
        {
            var attr = type.GetCustomAttribute<TableAttribute>(true);
            return attr != null && !string.IsNullOrEmpty(attr.Name) ? attr.Name : type.Name;
        }

        internal static PropertyInfo[] Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                    && !Attribute.IsDefined(p, typeof(IgnoreAttribute)))
                .ToArray();
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        object ToStored(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Enum) return Convert.ToInt64(value);
            if (value is bool b) return b ? 1L : 0L;
            if (value is DateTime d) return storeDateTimeAsTicks ? d.Ticks : (object)d.ToString("o", CultureInfo.InvariantCulture);
            return value;
        }

        internal object FromStored(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, Convert.ToInt64(value));
            if (type == typeof(bool)) return Convert.ToInt64(value) != 0;
            if (type == typeof(DateTime))
                return value is long ticks ? new DateTime(ticks) : DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>All rows of T's table, read when enumerated.</summary>
    public class TableQuery<T> : IEnumerable<T> where T : new()
    {
        readonly SQLiteConnection connection;

        internal TableQuery(SQLiteConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// The stub only reads every row; sqlite-net's TableQuery also turns Where, OrderBy, Take
        /// and Count into SQL, and none of these exist here.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            var byName = SQLiteConnection.Columns(typeof(T)).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            using (var reader = connection.Read("SELECT * FROM " + SQLiteConnection.Quote(SQLiteConnection.TableName(typeof(T)))))
            {
                var props = Enumerable.Range(0, reader.FieldCount)
                    .Select(i => byName.TryGetValue(reader.GetName(i), out var p) ? p : null).ToArray();
                while (reader.Read())
                {
                    var row = new T();
                    for (int i = 0; i < props.Length; i++)
                    {
                        if (props[i] == null || reader.IsDBNull(i)) continue;
                        props[i].SetValue(row, connection.FromStored(reader.GetValue(i), props[i].PropertyType));
                    }
                    yield return row;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// This command only has the two list readers below; sqlite-net's SQLiteCommand also has
    /// ExecuteNonQuery, ExecuteScalar and ExecuteQuery, which the stub lacks.
    /// </summary>
    public class SQLiteCommand
    {
        readonly SQLiteConnection connection;
        readonly string commandText;

        internal SQLiteCommand(SQLiteConnection connection, string commandText)
        {
            this.connection = connection;
            this.commandText = commandText;
        }

        /// <summary>The first column of every row.</summary>
        public List<T> ExecuteScalarList<T>()
        {
            var list = new List<T>();
            using (var reader = connection.Read(commandText))
            {
                while (reader.Read())
                {
                    list.Add((T)connection.FromStored(reader.GetValue(0), typeof(T)));
                }
            }
            return list;
        }

        /// <summary>For the editor's table view: the column names, then each row, every value as text.</summary>
        public List<List<string>> ExecuteEditorList()
        {
            var list = new List<List<string>>();
            using (var reader = connection.Read(commandText))
            {
                list.Add(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList());
                while (reader.Read())
                {
                    list.Add(Enumerable.Range(0, reader.FieldCount)
                        .Select(i => reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)).ToList());
                }
            }
            return list;
        }
    }
}
