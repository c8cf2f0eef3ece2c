/*
 * Holds the bundle manifest as JsonUtility-serializable data: a plain array of per-bundle entries
 * with name, hash, url, encryption settings, crc and a download flag. Lookups are by exact name
 * and return the first match; AddOrUpdate appends unknown names by growing the array and otherwise
 * copies fields into the existing entry object, so references to that entry held elsewhere see the
 * new values.
 */
using System;
using UnityEngine;

namespace biscuit.ABControl
{
    /// <summary>
    /// バンドル情報.
    /// </summary>
    [Serializable]
    public class AssetBundleInfoList
    {
        /// <summary>
        /// Starts empty rather than null so Find and loops over a fresh list work; parsing JSON
        /// replaces this array.
        /// </summary>
        public AssetBundleInfo[] resources = new AssetBundleInfo[0];

        /// <summary>
        /// bundle情報のリストから名前で検索.
        /// </summary>
        /// <param name="name">bundle情報の名前.</param>
        /// <returns>見つかったbundle情報.</returns>
        public AssetBundleInfo Find(string name)
        {
            // Returns null when no entry has the name.
            return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(resources, (e) => e.name == name));
        }

        /// <summary>
        /// bundle情報リストに新規または、更新を行う.
        /// </summary>
        /// <param name="info">追加する情報.</param>
        public void AddOrUpdate(AssetBundleInfo info)
        {
            if (Find(info.name) == null)
            {
                // 新規登録.
                AssetBundleInfo[] newResources = new AssetBundleInfo[resources.Length + 1];
                // The array grows by copying: three entries become four, with the new one at index
                // 3, so each addition costs a full copy.
                resources.CopyTo(newResources, 0);
                newResources[resources.Length] = info;
                resources = newResources;
            }
            else
            {
                // 情報更新.
                AssetBundleInfo load_data = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(resources, (e) => e.name == info.name));

                // The matched entry is updated in place; its name already equals info.name, and
                // the passed object itself is not stored.
                load_data.name = info.name;
                load_data.hash = info.hash;
                load_data.encrypt = info.encrypt;
                load_data.encrypt_type = info.encrypt_type;
                load_data.crc = info.crc;
                load_data.needDownload = info.needDownload;
                load_data.url = info.url;
            }
        }

        /// <summary>
        /// バンドル情報のリストを複製して返却.
        /// </summary>
        /// <returns>複製したバンドル情報のリスト.</returns>
        public AssetBundleInfoList Clone()
        {
            // Shallow copy: the clone shares the same resources array and entry objects, so
            // changing an entry through either list changes both, while AddOrUpdate on one only
            // swaps that list's own array.
            return (AssetBundleInfoList)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// bundle情報.
    /// </summary>
    [Serializable]
    public class AssetBundleInfo
    {
        /// <summary>
        /// bundle名.
        /// </summary>
        public string name;

        /// <summary>
        /// バージョン.
        /// </summary>
        public string hash;

        /// <summary>
        /// url.
        /// </summary>
        public string url;

        /// <summary>
        /// 暗号化の有無.
        /// </summary>
        public bool encrypt;

        /// <summary>
        /// 暗号化タイプ.
        /// </summary>
        public string encrypt_type;

        /// <summary>
        /// crc.
        /// </summary>
        public uint crc;

        /// <summary>
        /// ダウンロードが必要か.
        /// </summary>
        public bool needDownload;
    }
}
