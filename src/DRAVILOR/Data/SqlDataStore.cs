/*
 * Opens read-only SQLite databases and keeps one store per database name in a static map, so
 * classes tagged with SQLRegistery can be queried by type. FetchMap asks OpenConnection for the
 * tag's database name. On first use, LoadDatabase copies the file from StreamingAssets into
 * persistentDataPath, and Load opens that copy and registers the store and a hash of its table
 * names under the name. Later calls for any type tagged with the same name reuse that store.
 */
using UnityEngine;
using System.Collections.Generic;
using System;                                    // Type
using System.IO;                                 // Path
using System.Linq;                               // System.Linq.ToList, ToArray
using System.Reflection;                         // MemberInfo
using System.Text;                               // Encoding
using System.Security.Cryptography;              // SHA1
using LitJson;                                   // LitJson.JsonMapper
using SQLite4Unity3d;                            // SQLiteConnection

using Debug = UnityEngine.Debug;

namespace DRAVILOR.Data {
    /// <summary>
    /// DatabaseName serves as the file name under both StreamingAssets and persistentDataPath, and
    /// as the key in connectionMap and hashTable.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class)]
    public class SQLRegisteryAttribute : Attribute {
        public SQLRegisteryAttribute(string db_name) {
            DatabaseName = db_name;
        }
        
        public string DatabaseName { get; set; }
    }
    
    
    
    
    
    
    // #################################################################################################################
    // データストアクラス
    // #################################################################################################################

    public class SqlDataStore {
        SQLiteConnection _connection = null;
        
        public SqlDataStore(string databasePath) {
            _connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.ReadOnly, false);
        }

        /// <summary>
        /// Static and keyed by database name. Only Load fills it, and only when a key is given;
        /// nothing here removes entries, so a registered store stays for the rest of the process.
        /// </summary>
        private static Dictionary<string, SqlDataStore> connectionMap = new Dictionary<string, SqlDataStore>();
        private static Dictionary<string, string> hashTable = new Dictionary<string, string>();
        
        
        
        /// <summary>
        /// 任意のクラスにマッピング(RDBの1レコード相当にマッピング)する
        /// </summary>
        /// <typeparam name="T">マッピング先の型</typeparam>
        /// <param name="text">マスターデータのJSON</param>
        static T[] Parse <T> (string text) {
            Dictionary<string, T> jsonDictionary = JsonMapper.ToObject<Dictionary<string, T>> (text);
            // The JSON must be an object whose keys are integer strings. A non-numeric key makes
            // int.Parse throw, and keys such as "1" and "01" parse to the same int, so
            // ToDictionary throws on the duplicate.
            Dictionary<int, T> dictionary = jsonDictionary.ToDictionary (arg => int.Parse (arg.Key), arg => arg.Value);
            T[] result = dictionary.Values.ToArray ();
            return result;
        }
        
        /// <summary>
        /// 任意のクラスの1レコードを特定して挿入
        /// 既に主キーに一致するものがあれば置換する
        /// 主キー属性の定義必須
        /// </summary>
        /// <param name="data">1レコードのデータ</param>
        public void InsertOrReplace <T> (T data)
            where T : class, new() {
            if(data != null) {
                _connection.InsertOrReplace(data);
            }
        }
        
        /// <summary>
        /// 任意のクラスの全レコードを取得
        /// </summary>
        public TableQuery<T> Fetch <T> ()
            where T : class, new() {
            return _connection.Table<T> ();
        }
        
        /// <summary>
        /// 任意のクラスの全レコードを取得（簡易クエリ）
        /// </summary>
        public static TableQuery <T> FetchMap <T> ()
            where T : class, new() {
            // OpenConnection returns the name even when loading failed, so the map lookup decides
            // the result: a missing attribute or a failed load both end in a null return.
            string dbname = OpenConnection <T> ();
            if (dbname != null) {
                SqlDataStore store = null;
                if (connectionMap.TryGetValue (dbname, out store)) {
                    return store.Fetch <T> ();
                }
            }
            return null;
        }


        /// <summary>
        /// 任意のクラスのハッシュ値を取得
        /// </summary>
        public static string GetHash <T> ()
            where T : class, new() {
            return string.Empty;
        }
        
        /// <summary>
        ///  テーブル一覧を取得
        /// </summary>
        public List<string> DatabaseTables() {
            // Table names come back in the order sqlite_master yields them, and CalculateHash
            // depends on that order.
            List<string> tables = _connection.CreateCommand("SELECT name FROM sqlite_master WHERE type = 'table'").ExecuteScalarList<string>();
            return tables;
        }

        /// <summary>
        ///  テーブルを指定してデータ一覧を取得
        /// </summary>
        public List<List<string>> TableData(string tablename) {
            // The name is wrapped in double quotes and any embedded quote is doubled, so a"b
            // becomes "a""b". A null name becomes the empty identifier "".
            string quotedName = "\"" + (tablename ?? string.Empty).Replace("\"", "\"\"") + "\"";
            List<List<string>> data = _connection.CreateCommand("SELECT * FROM " + quotedName).ExecuteEditorList();
            return data;
        }

        /// <summary>
        /// コネクションを閉じる
        /// </summary>
        public void Close() {
            // Setting the field to null makes a second Close do nothing.
            if (_connection != null) {
                _connection.Close();
                _connection.Dispose();
                _connection = null;
            }
        }

        /// <summary>
        /// テーブル一覧からハッシュ値を計算
        /// </summary>
        public string CalculateHash() {
            // Only table names feed the hash, not rows. Tables A and B give the input A|B, so
            // changed data under the same tables yields the same value.
            string concat = string.Join("|", DatabaseTables().ToArray());
            
            byte[] data = Encoding.UTF8.GetBytes (concat);
            string hash;
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider()) {
                hash = Convert.ToBase64String (sha1.ComputeHash (data));
            }
            return hash;
        }
        

        /// <summary>
        /// DBをロードして connectionMap に登録
        /// dbkey未指定時は接続オブジェクトを取得できないので、以降の処理では直接 connectionMap[dbkey] で接続オブジェクトを取得
        /// </summary>
        public static void Load(string databasePath, string dbkey = null) {
            var store = new SqlDataStore(databasePath);
            Debug.Log ("loaded " + databasePath);
            // Without a key, the store is opened and logged but kept nowhere.
            if( dbkey != null ) {
                connectionMap[dbkey] = store;
                hashTable [dbkey] = store.CalculateHash();
            }
        }

        public static string ToPersistentDataPath(string dbName) {
            return string.Format ("{0}/{1}", Application.persistentDataPath, dbName);
        }

        public static string ToStreamingAssetsPath(string dbName) {
            return string.Format ("{0}/{1}", Application.streamingAssetsPath, dbName);
        }

        // オープン可能なデータベースコネクションを取得（未ロードならロードする）
        public static string OpenConnection<T>() {
            var attribute = Attribute.GetCustomAttribute(typeof(T), typeof(SQLRegisteryAttribute)) as SQLRegisteryAttribute;
            if (attribute == null) {
                Debug.LogError("SQLRegisteryのAttributeとして追加してください");
                return null;
            }
            
            // Only an unseen name triggers a load. A failed load leaves the name absent, so the
            // next call tries again.
            if (!connectionMap.ContainsKey(attribute.DatabaseName)) {
                LoadDatabase(attribute.DatabaseName);
            }

            return attribute.DatabaseName;
        }
        

        // ロード（その後にLoad処理に入る）
        static void LoadDatabase(string dbname) {
            // Spins until the request finishes, so the calling thread stays blocked for the whole
            // read.
            WWW www = new WWW( ToStreamingAssetsPath(dbname) );
            while (!www.isDone) ;
            
            // On error, nothing is written or registered.
            if (!string.IsNullOrEmpty(www.error)) {
                Debug.LogError("failed to read " + dbname + ": " + www.error);
                return;
            }
            
            // Any earlier copy in persistentDataPath is overwritten, and Load opens this copy, not
            // the StreamingAssets file.
            File.WriteAllBytes( ToPersistentDataPath(dbname), www.bytes );
            Load( ToPersistentDataPath(dbname), dbname );
        }
    }
}
