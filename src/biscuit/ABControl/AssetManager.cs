/*
 * Loads asset bundle manifests and bundles and hands out assets from them. Instantiate makes a
 * persistent host object, Initialize sets the folder for local manifests, LoadLocalManifest fills
 * infoList, CheckServerManifest fetches the server manifest and compares it with infoList and the
 * MD5 of cached files, MergeManifest folds the differences in, and StartDownload fetches every
 * flagged entry into the cache folder. LoadBundle and LoadBundleAsync then read a cached file,
 * decrypt it per its entry and store the created AssetBundle in loadAssets, from which Get and
 * GetAsync load assets. In the editor with simulation on, manifests are empty lists and no bundle
 * is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;

using biscuit.Data.Crypt;

namespace biscuit.ABControl
{
    /// <summary>
    /// Assetの管理.
    /// </summary>
    public class AssetManager : MonoBehaviour
    {
        /// <summary>
        /// Current manifest; null until a local read, a merge or simulation sets it, and Clean
        /// resets it. LoadBundle, LoadBundleAsync and the download routines need it set.
        /// </summary>
        protected AssetBundleInfoList infoList;

        /// <summary>
        /// 暗号化に使用する鍵取得用.
        /// </summary>
        private GK gk;

        /// <summary>
        /// Set by Initialize; manifest files are read from and saved to this folder, and an empty
        /// value makes LoadLocalManifest report failure.
        /// </summary>
        protected string localPath;

        /// <summary>
        /// Subfolder of the temporary cache path that holds downloaded bundle files; shared by
        /// AssetBundlePath and CacheFilePath.
        /// </summary>
        protected static string cacheDirPrefix = "assets";

        /// <summary>
        /// Only has effect when running in the editor; Instantiate always overwrites this default
        /// with its own argument, which defaults to false.
        /// </summary>
        protected bool isSimulation = true;

        /// <summary>
        /// 読み込んだAssBundle名の一覧.
        /// </summary>
        protected Dictionary<string, AssetBundle> loadAssets = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// AssetManagerを生成.
        /// </summary>
        /// <param name="crypter"></param>
        /// <param name="isSimulation">Editor実行時にシュミレーションモードを利用するか(true=利用する/ false=利用しない).</param>
        /// <returns>生成したAssetManager.</returns>
        public static AssetManager Instantiate(GK crypter, bool isSimulation = false)
        {
            // This static method hides Object.Instantiate for this type; the host is named "_"
            // plus the full type name and survives scene loads through DontDestroyOnLoad.
            var gameObject = new GameObject();
            var component = gameObject.AddComponent<AssetManager>();
            gameObject.name = "_" + typeof(AssetManager).ToString();
            component.isSimulation = isSimulation;
            component.gk = crypter;

            DontDestroyOnLoad(gameObject);

            return component;
        }

        /// <summary>
        /// 読みこまれているアセットバンドル名一覧.
        /// </summary>
        public List<string> LoadAssetBundleNames
        {
            get
            {
                // Returns a new list of the keys, so callers can change it without touching
                // loadAssets.
                return System.Linq.Enumerable.ToList(loadAssets.Keys);
            }
        }

        public static string AssetBundlePath()
        {
            return string.Format("{0}/{1}", Application.temporaryCachePath, cacheDirPrefix);
        }

        protected string CacheFilePath(string fileName)
        {
            string path = string.Format("{0}/{1}/{2}", Application.temporaryCachePath, cacheDirPrefix, fileName);

            // The resolved path must stay inside the cache folder: a name like "../x" resolves
            // outside it and throws, and the appended separator stops a sibling folder such as
            // "assets2" from passing the prefix test.
            string baseDir = Path.GetFullPath(AssetBundlePath()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(path).StartsWith(baseDir, StringComparison.Ordinal))
            {
                throw new ArgumentException("Invalid bundle name: " + fileName);
            }

            return path;
        }

        protected string ToLocalPath(string path)
        {
            // Plain join with no check, so fileName may contain subfolders.
            return string.Format("{0}/{1}", localPath, path);
        }

        /// <summary>
        /// クリーン.
        /// </summary>
        public void Clean()
        {
            // Coroutines stop first so a pending load cannot add a bundle after everything has
            // been unloaded; unloading also destroys objects loaded from the bundles.
            StopAllCoroutines();
            UnloadAllBundles(true);

            infoList = null;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="local">起動時Asset格納先.</param>
        public void Initialize(string local)
        {
            localPath = local;
        }

        /// <summary>
        /// ローカルpathにBundle情報ファイルを保存.
        /// </summary>
        /// <param name="fileName">保存するbundle情報ファイル名.</param>
        public void SaveLocalManifest(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            string json = JsonUtility.ToJson(infoList);
            byte[] data = Encoding.UTF8.GetBytes(json);

            // ReadManifestLocal decodes with gk whenever one is set, so the writer and the reader
            // of a manifest file need the same gk setting.
            if (gk != null)
            {
                data = gk.Encode(data);
            }

            File.WriteAllBytes(ToLocalPath(fileName), data);
        }

        /// <summary>
        /// ローカルpathのbundle情報ファイルから読み込み.
        /// </summary>
        /// <param name="fileName">読み込みbundle情報ファイル名(Json形式のみ対応).</param>
        /// <param name="callback">bundle情報の読み込み後に呼び出すコールバック関数.</param>
        public void LoadLocalManifest(string fileName, Action<bool> callback = null)
        {
            if (string.IsNullOrEmpty(localPath))
            {
                Debug.LogWarning("Invalid LocalManifest path.");

                if (callback != null)
                {
                    callback(false);
                }

                return;
            }

            // The callback reports success only when a list was parsed; a missing file reports
            // failure.
            StartCoroutine(ReadManifestLocal(ToLocalPath(fileName), (AssetBundleInfoList loadList) =>
            {
                // The stored manifest is replaced even when the read fails, leaving infoList null.
                this.infoList = loadList;

                if (callback != null)
                {
                    callback(infoList != null);
                }

                Debug.Log("AssetManager / Load LocalManifest");
            }));
        }

        /// <summary>
        /// サーバー上のbundle情報ファイルから読み込みを行い、差分リストを作成.
        /// </summary>
        /// <param name="serverUrl">bundle情報ファイルURL(Json形式のみ対応).</param>
        /// <param name="callback">差分リスト作成後に呼び出すコールバック関数.</param>
        public void CheckServerManifest(string serverUrl, Action<AssetBundleInfoList> callback = null)
        {
            if (string.IsNullOrEmpty(serverUrl))
            {
                Debug.LogWarning("Invalid ServerlManifest path.");

                if (callback != null)
                {
                    callback(null);
                }

                return;
            }

            StartCoroutine(LoadManifestServer(serverUrl, (AssetBundleInfoList loadList) =>
            {
                // CreateDiffManifest also rewrites needDownload on the matching entries of
                // infoList, so the local list is marked for download before any merge.
                AssetBundleInfoList diffList = loadList != null ? CreateDiffManifest(loadList) : null;
                if (callback != null)
                {
                    callback(diffList);
                }
            }));
        }

        /// <summary>
        /// 指定のbundle情報で、保持しているbundle情報を上書き.
        /// </summary>
        /// <param name="list">差分のあるbundle情報.</param>
        public void MergeManifest(AssetBundleInfoList list)
        {
            // First manifest: the list is adopted as is and every entry flagged, since nothing is
            // cached yet to compare with. Later calls copy each entry into infoList through
            // AddOrUpdate, including the flag the diff set. The list must not be null.
            if (infoList == null)
            {
                infoList = list;

                foreach (AssetBundleInfo info in list.resources)
                {
                    info.needDownload = true;
                }

                return;
            }

            foreach (AssetBundleInfo info in list.resources)
            {
                infoList.AddOrUpdate(info);
            }
        }

        /// <summary>
        /// ローカルpathよりマニフェストファイル読み込み呼出し.
        /// </summary>
        ///<param name="fileName">マニュフェストファイルのパス.</param>
        ///<param name="callback">ファイル読み込み完了後に呼び出す関数.</param>
        /// <returns>IEnumarator.</returns>
        private IEnumerator ReadManifestLocal(string fileName, Action<AssetBundleInfoList> callback)
        {
            if (UnityEngine.Application.isEditor && isSimulation)
            {
                yield return StartCoroutine(LoadManifestSimulation(fileName, callback));
            }
            else
            {
                FileStream stream = null;
                byte[] buffer = null;

                // When the file does not exist the callback receives null.
                if (File.Exists(fileName))
                {
                    // The whole file is read into one buffer sized from its length.
                    stream = File.OpenRead(fileName);
                    buffer = new byte[stream.Length];
                    // The coroutine polls until the read completes, then parses on the main thread.
                    var async_result = stream.BeginRead(buffer, 0, (int)stream.Length, null, null);
                    while (!async_result.IsCompleted)
                    {
                        yield return null;
                    }
                    {
                        if (async_result.IsCompleted)
                        {
                            string json = string.Empty;

                            if (buffer != null)
                            {
                                byte[] encrypted_data = buffer;
                                try
                                {
                                    // Without a key holder the bytes are taken as plain UTF-8
                                    // JSON.
                                    if (gk != null)
                                    {
                                        encrypted_data = gk.Decode(buffer);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError(e.Message);
                                    callback(null);
                                }

                                json = Encoding.UTF8.GetString(encrypted_data);
                            }

                            if (stream != null)
                            {
                                stream.Close();
                            }

                            AssetBundleInfoList list = null;
                            // An empty file gives an empty string and so a null list.
                            if (!string.IsNullOrEmpty(json))
                            {
                                list = JsonUtility.FromJson<AssetBundleInfoList>(json);
                            }

                            if (callback != null)
                            {
                                callback(list);
                            }

                        }
                        else
                        {
                            Debug.LogWarning("Manifest ReadAsync Failed,");
                            if (callback != null)
                            {
                                callback(null);
                            }
                        }
                    }
                }
                else if (callback != null)
                {
                    callback(null);
                }
            }
        }

        /// <summary>
        /// サーバー上のマニフェスト情報とローカル情報を比較し、差分を取得.
        /// </summary>
        /// <param name="serverList">サーバー上のマニフェスト.</param>
        /// <returns>差分のマニフェスト 差分がない場合は、空のマニフェスト.</returns>
        private AssetBundleInfoList CreateDiffManifest(AssetBundleInfoList serverList)
        {
            if (infoList == null)
            {
                // No local manifest: every server entry counts as a difference, returned in a
                // shallow clone that shares the server's entry objects.
                return serverList.Clone();
            }

            List<AssetBundleInfo> diffList = new List<AssetBundleInfo>();

            foreach (AssetBundleInfo data in serverList.resources)
            {
                // Entries are matched by name; a name missing locally is flagged and reported.
                AssetBundleInfo localData = infoList.Find(data.name);

                if (localData == null)
                {
                    data.needDownload = true;

                    diffList.Add(data);
                }
                else
                {
                    // CacheFilePath throws for a name that would leave the cache folder, which
                    // aborts the whole comparison.
                    string tempPath = CacheFilePath(data.name);
                    string checkPath = Path.GetDirectoryName(tempPath);
                    if (!Directory.Exists(checkPath))
                    {
                        Directory.CreateDirectory(checkPath);
                    }

                    //キャッシュにしているかを確認
                    bool cacheExist = false;
                    if (File.Exists(tempPath))
                    {
                        // MakeMD5Hash gives 32 uppercase hex digits without dashes and the
                        // comparison is case-sensitive, so a manifest hash written in lowercase
                        // never matches and the bundle is downloaded again.
                        string hash = MakeMD5Hash(tempPath);
                        cacheExist = hash == data.hash;
                    }

                    if (!cacheExist)
                    {
                        data.needDownload = true;
                        // Both copies are flagged, so DownloadLoop, which walks infoList, fetches
                        // the entry even before the diff is merged.
                        localData.needDownload = true;

                        diffList.Add(data);
                    }
                    else
                    {
                        // A cached file whose hash matches clears the flag on both entries, so the
                        // download skips it.
                        data.needDownload = false;
                        localData.needDownload = false;
                    }
                }
            }

            // With no differences the result has an empty resources array, not null.
            AssetBundleInfoList list = new AssetBundleInfoList();
            if (diffList.Count > 0)
            {
                list.resources = diffList.ToArray();
            }

            return list;
        }

        /// <summary>
        /// サーバーからマニュフェストファイル読み込み呼出し.
        /// </summary>
        ///<param name="url">マニュフェストファイルURI.</param>
        ///<param name="callback">ファイル読み込み完了後に呼び出す関数.</param>
        /// <returns>IEnumarator.</returns>
        protected IEnumerator LoadManifestServer(string url, Action<AssetBundleInfoList> callback)
        {
            if (UnityEngine.Application.isEditor && isSimulation)
            {
                yield return StartCoroutine(LoadManifestSimulation(url, callback));
            }
            else
            {
                using (UnityWebRequest www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET))
                {
                    www.downloadHandler = new DownloadHandlerBuffer();
                    // Waits for the request; the loop below is a second guard that yields a frame
                    // until isDone.
                    yield return www.Send();
                    while (!www.isDone)
                    {
                        yield return 0;
                    }
                    var manifestData = www.downloadHandler.data;

                    // A failed request or an empty body gives a null list.
                    AssetBundleInfoList loadList = null;
                    // A 404, a transport error or an empty body all give a null list, which
                    // CheckServerManifest passes on as null.
                    if (string.IsNullOrEmpty(www.error) && www.responseCode < 400 && manifestData != null && manifestData.Length > 0)
                    {
                        var json = Encoding.UTF8.GetString(manifestData);
                        loadList = JsonUtility.FromJson<AssetBundleInfoList>(json);
                    }
                    if (callback != null)
                    {
                        callback(loadList);
                    }
                }
            }
        }

        /// <summary>
        /// ダミー用マニュフェスト読み込み.
        /// </summary>
        ///<param name="url">マニュフェストファイルのパス.</param>
        ///<param name="callback">ファイル読み込み完了後に呼び出す関数.</param>
        /// <returns>IEnumarator.</returns>
        protected IEnumerator LoadManifestSimulation(string url, Action<AssetBundleInfoList> callback)
        {
            // Whatever path is given, infoList becomes a new empty list and the callback receives
            // that same object; a following CheckServerManifest then compares an empty server list
            // with it and reports no differences.
            infoList = new AssetBundleInfoList();

            if (callback != null)
            {
                callback(infoList);
            }
            yield return null;
        }

        /// <summary>
        /// シュミレーションモードを利用して、指定のBundleを取得.
        /// </summary>
        /// <param name="bundleName">取得対象のBundle名.</param>
        /// <param name="cache">エディター用の呼び出しし引数、特に意味はない.</param>
        /// <param name="callback">完了コールバック.</param>
        public void LoadBundleSimulation(string bundleName, bool cache = false, Action<AssetBundleInfo> callback = null)
        {
            // DLしたとして、情報を返却する.
            var info = infoList.Find(bundleName);
            // No bundle is loaded; the caller only gets the manifest entry, which is null when the
            // name is absent, and a null infoList throws.
            if (callback != null)
            {
                callback(info);
            }
        }

        /// <summary>
        /// アセットバンドルに含まれる指定のファイルを非同期で読み込む.
        /// </summary>
        /// <param name="bundleName">ファイル名(拡張子を除く).</param>
        /// <param name="cache">キャッシュに保存するか.</param>
        /// <param name="callback">終了時にコールバックする関数.</param>
        public void LoadBundleAsync(string bundleName, bool cache = false, Action<AssetBundleInfo> callback = null)
        {
            // Simulation is checked before the manifest, so this path works without one.
            if (UnityEngine.Application.isEditor && isSimulation)
            {
                LoadBundleSimulation(bundleName, cache, callback);
                return;
            }

            if (infoList == null)
            {
                throw new System.Exception("not load manifest.");
            }

            AssetBundleInfo bundleInfo = infoList.Find(bundleName);

            // An already loaded bundle is not loaded again; the callback runs at once, with null
            // if the name is not in the manifest.
            if (loadAssets.ContainsKey(bundleName))
            {
                if (callback != null)
                {
                    callback(bundleInfo);
                }
                return;
            }

            // The result arrives later through the callback from the load coroutines.
            StartCoroutine(AssetBundleLoadAsync(bundleName, cache, callback));
        }

        /// <summary>
        /// アセットバンドルに含まれる指定のファイルを読み込む.
        /// </summary>
        /// <param name="bundleName">アセットバンドル名.</param>
        /// <param name="cache">キャッシュに保存するか.</param>
        public AssetBundleInfo LoadBundle(string bundleName, bool cache = false)
        {
            // Unlike LoadBundleAsync there is no simulation shortcut, so this reads from the cache
            // folder even in simulation.
            if (infoList == null)
            {
                throw new System.Exception("not load manifest.");
            }

            AssetBundleInfo bundleInfo = infoList.Find(bundleName);

            if (loadAssets.ContainsKey(bundleName))
            {
                return bundleInfo;
            }

            return AssetBundleLoad(bundleName, cache);
        }

        /// <summary>
        /// アセットバンドルに含まれる指定のファイルを非同期で読み込む.
        /// </summary>
        /// <param name="bundleName">ファイル名(拡張子を除く).</param>
        /// <param name="callback">終了時にコールバックする関数.</param>
        public void LoadBundleAsync(string bundleName, Action<AssetBundleInfo> callback = null)
        {
            // Same as the three-argument form with cache false.
            LoadBundleAsync(bundleName, false, callback);
        }

        /// <summary>
        /// アセットバンドル情報を削除.
        /// </summary>
        /// <param name="bundleName">アセットバンドル名.</param>
        public void UnLoadBundle(string bundleName, bool unloadAllLoadedObjects = true)
        {
            if (infoList == null)
            {
                // Without a manifest nothing is unloaded, even if bundles are in loadAssets.
                return;
            }

            if (loadAssets.ContainsKey(bundleName))
            {
                // With unloadAllLoadedObjects true, objects already loaded from the bundle are
                // destroyed too.
                loadAssets[bundleName].Unload(unloadAllLoadedObjects);
                loadAssets.Remove(bundleName);
            }
        }

        /// <summary>
        /// ロード済みの全てのbundle情報を削除.
        /// </summary>
        public void UnloadAllBundles(bool unloadAllLoadedObjects = true)
        {
            foreach (KeyValuePair<string, AssetBundle> kvp in loadAssets)
            {
                kvp.Value.Unload(unloadAllLoadedObjects);
            }

            // Cleared after the loop because a dictionary cannot change while being enumerated.
            loadAssets.Clear();
        }

        /// <summary>
        /// ロード済みのAssetBundleからファイルを非同期で取得.
        /// </summary>
        /// <typeparam name="T">取得型.</typeparam>
        /// <param name="bundleName">AssetBunddle名.</param>
        /// <param name="name">ファイル名(拡張子を除く).</param>
        /// <param name="cb">終了時にコールバックする関数.</param>
        public void GetAsync<T>(string bundleName, string name, Action<T> cb) where T : UnityEngine.Object
        {
            if (!loadAssets.ContainsKey(bundleName))
            {
                Debug.LogError("No loaded bundle: " + bundleName);
                if (cb != null)
                {
                    cb(default(T));
                }
                return;
            }

            // In simulation a loaded bundle still gives the callback null instead of an asset.
            if (UnityEngine.Application.isEditor && isSimulation)
            {
                if (cb != null)
                {
                    cb(null);
                }
                return;
            }

            StartCoroutine(LoadAssetAsync<T>(loadAssets[bundleName], name, cb));
        }

        /// <summary>
        /// 非同期でアセットをロード.
        /// </summary>
        /// <typeparam name="T">ロードしたいアセットの型.</typeparam>
        /// <param name="bundle">アセットバンドル.</param>
        /// <param name="name">アセットの名前(拡張子抜き).</param>
        /// <param name="cb">コールバック.</param>
        /// <returns>コルーチン</returns>
        private IEnumerator LoadAssetAsync<T>(AssetBundle bundle, string name, Action<T> cb) where T : UnityEngine.Object
        {
            // A name stored exactly as given loads directly.
            if (bundle.Contains(name))
            {
                AssetBundleRequest req = bundle.LoadAssetAsync<T>(name);
                yield return req;
                if (null != cb)
                {
                    cb((T)req.asset);
                }
                yield return null;
            }
            else
            {
                // Otherwise each stored name is tried with its own extension added to the request:
                // for "icon" and "assets/ui/icon.png", "icon.png" equals the file name and
                // matches.
                foreach (string assetName in bundle.GetAllAssetNames())
                {
                    Debug.Log(assetName);
                    Debug.Log(name + Path.GetExtension(assetName));
                    // Compares the full stored path or the file name, so assets in subfolders match too.
                    if (name + Path.GetExtension(assetName) == assetName || name + Path.GetExtension(assetName) == Path.GetFileName(assetName))
                    {
                        AssetBundleRequest req = bundle.LoadAssetAsync<T>(assetName);
                        yield return req;
                        if (null != cb)
                        {
                            cb((T)req.asset);
                            // Clearing the callback after the first match keeps later matches and
                            // the final null report from calling it again; the scan itself
                            // continues.
                            cb = null;
                        }
                        yield return null;
                    }
                }
                // Reached with cb still set only when nothing matched, so the caller receives
                // null.
                if (null != cb)
                {
                    cb(null);
                }
                yield return null;
            }
        }

        /// <summary>
        /// ロード済みのAssetBundleからファイルを取得.
        /// </summary>
        /// <typeparam name="T">取得型.</typeparam>
        /// <param name="bundleName">AssetBunddle名.</param>
        /// <param name="name">ファイル名(拡張子を除く).</param>
        public T Get<T>(string bundleName, string name) where T : UnityEngine.Object
        {
            if (!loadAssets.ContainsKey(bundleName))
            {
                Debug.LogError("No loaded bundle: " + bundleName);
                return null;
            }

            // Surrounding spaces are trimmed here but not in GetAsync.
            name = name.Trim();

            if (UnityEngine.Application.isEditor && isSimulation)
            {
                return null;
            }

            if (loadAssets[bundleName].Contains(name))
            {
                return loadAssets[bundleName].LoadAsset<T>(name);
            }
            else
            {
                /* 通常とは異なる拡張子で保存している場合、
                 * Unity5で拡張子がない場合の動作が変わった為、対応 */
                foreach (string assetName in loadAssets[bundleName].GetAllAssetNames())
                {
                    // Compares file names only, so assets in subfolders match too, as in the
                    // async path.
                    if (name + Path.GetExtension(assetName) == Path.GetFileName(assetName))
                    {
                        return loadAssets[bundleName].LoadAsset<T>(assetName);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// AssetBundleのダウンロード開始.
        /// </summary>
        /// <param name="progressCallback">Download中に呼び出すコールバック関数.</param>
        /// <param name="completeCallback">Download完了時に呼び出すコールバック関数.</param>
        /// <param name="downloadCallback">Downloadするファイル単位に差し出すコールバック.</param>
        public void StartDownload(Action<string, float> progressCallback, Action completeCallback, Action<AssetBundleInfo> downloadCallback)
        {
            StartCoroutine(DownloadLoop(progressCallback, completeCallback, downloadCallback));
        }

        /// <summary>
        /// ダウンロードループ.
        /// </summary>
        /// <param name="progressCallback">Download中に呼び出すコールバック関数.</param>
        /// <param name="completeCallback">Download完了時に呼び出すコールバック関数.</param>
        /// <param name="downloadCallback">Downloadするファイル単位に差し出すコールバック.</param>
        /// <returns>IEnumarator.</returns>
        private IEnumerator DownloadLoop(Action<string, float> progressCallback, Action completeCallback, Action<AssetBundleInfo> downloadCallback)
        {
            // infoList must be set. Flagged entries download one after another; yielding the
            // nested routine waits for each to finish, and cache is passed as true.
            foreach (AssetBundleInfo abInfo in infoList.resources)
            {
                if (abInfo.needDownload)
                {
                    yield return AssetBundleDownload(abInfo.name, true, downloadCallback, progressCallback);
                }
            }

            // AssetBundleDownload does not clear the flag, so this loop waits one frame per entry
            // still flagged before completion is reported.
            for (int i = 0; i < (infoList.resources.Length); ++i)
            {
                if (infoList.resources[i].needDownload)
                {
                    yield return 0;
                }
            }

            if (completeCallback != null)
            {
                // Called after all entries, even when some failed, since failures are reported
                // only through downloadCallback with null.
                completeCallback();
            }
        }

        /// <summary>
        /// AssetBundleのダウンロード.
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="cache"></param>
        /// <param name="callback"></param>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        protected IEnumerator AssetBundleDownload(string bundleName, bool cache, Action<AssetBundleInfo> callback, Action<string, float> progressCallback)
        {
            // Waits until Unity's Caching system reports ready before touching files.
            while (!Caching.ready)
            {
                yield return null;
            }

            // The name must be in the manifest; a missing entry leaves info null and the next
            // access throws.
            AssetBundleInfo info = infoList.Find(bundleName);

            byte[] data = null;
            // ダウンロード
            if (!cache)
            {
                // Only runs when cache is false; DownloadLoop passes true, so its downloads all go
                // through the hash check below.
                using (UnityWebRequest www = new UnityWebRequest(info.url, UnityWebRequest.kHttpVerbGET))
                {
                    www.downloadHandler = new DownloadHandlerBuffer();
                    var req = www.Send();
                    while (!www.isDone)
                    {
                        if (progressCallback != null)
                        {
                            progressCallback(bundleName, req.progress);
                        }
                        yield return 0;
                    }

                    data = www.downloadHandler.data;
                }
            }

            // キャッシュ保存
            string cachePath = CacheFilePath(info.name);

            string checkPath = Path.GetDirectoryName(cachePath);
            if (!Directory.Exists(checkPath))
            {
                Directory.CreateDirectory(checkPath);
            }

            // キャッシュにしているかを確認
            bool cacheExist = false;
            if (File.Exists(cachePath))
            {
                // Same check as CreateDiffManifest: a cached file is kept only when its MD5 equals
                // the manifest hash.
                string hash = MakeMD5Hash(cachePath);
                cacheExist = hash == info.hash;
            }

            if (!cacheExist)
            {
                using (UnityWebRequest www = new UnityWebRequest(info.url, UnityWebRequest.kHttpVerbGET))
                {
                    www.downloadHandler = new DownloadHandlerBuffer();
                    var req = www.Send();
                    while (!www.isDone)
                    {
                        if (progressCallback != null)
                        {
                            progressCallback(bundleName, req.progress);
                        }
                        // Yields the request each frame while reporting progress as a value from 0
                        // to 1.
                        yield return www;
                    }

                    data = www.downloadHandler.data;
                    // On failure nothing is written, the existing cached file stays, and the
                    // callback receives null.
                    if (!string.IsNullOrEmpty(www.error) || www.responseCode >= 400)
                    {
                        Debug.LogWarningFormat("{0} download failed: {1}", bundleName, www.error);
                        if (callback != null)
                        {
                            callback(null);
                        }
                        yield break;
                    }
                    if (data != null)
                    {
                        Directory.CreateDirectory(checkPath);
                        if (System.IO.File.Exists(cachePath))
                        {
                            // The old file is deleted only after a successful download, then
                            // replaced with the new bytes.
                            System.IO.File.Delete(cachePath);
                        }
                        System.IO.File.WriteAllBytes(cachePath, data);
                    }
                }
            }

            if (callback != null)
            {
                // Also called when the cache was already valid and nothing was fetched.
                callback(info);
            }
        }

        /// <summary>
        /// ダウンロードファイル読み込み → Create.
        /// </summary>
        /// <param name="bundleName">アセットバンドル名.</param>
        /// <param name="cache">キャッシュに保存するか.</param>
        /// <param name="callback">終了時にコールバックする関数.</param>
        /// <returns>IEnumarator.</returns>
        protected IEnumerator AssetBundleLoadAsync(string bundleName, bool cache, Action<AssetBundleInfo> callback)
        {
            while (!Caching.ready)
            {
                yield return null;
            }

            AssetBundleInfo info = infoList.Find(bundleName);

            byte[] data = null;

            // Same path and folder rule as the download, so only files saved by
            // AssetBundleDownload are found.
            string cachePath = CacheFilePath(info.name);
            string checkPath = Path.GetDirectoryName(cachePath);
            if (!Directory.Exists(checkPath))
            {
                Directory.CreateDirectory(checkPath);
            }

            if (File.Exists(cachePath))
            {
                // Cleared once data holds the bytes to load; branches that finish in a callback
                // clear it there, and WaitUntil below waits for it.
                bool wait_flg = true;
                FileStream stream = null;
                byte[] buffer = null;
                // As in the sync path, unencrypted files are used as read and an empty
                // encrypt_type with encrypt set means AES.
                if (!info.encrypt)
                {
                    data = File.ReadAllBytes(cachePath);
                    wait_flg = false;
                }
                else if (string.IsNullOrEmpty(info.encrypt_type))
                {
                    data = AES.DecryptAes(File.ReadAllBytes(cachePath));
                    wait_flg = false;
                }
                else
                {
                    // Enum.Parse is case-sensitive and throws for a value that names no CRYPT_TYPE
                    // member.
                    switch ((CRYPT_TYPE)Enum.Parse(typeof(CRYPT_TYPE), info.encrypt_type))
                    {
                        case CRYPT_TYPE.AES:
                            data = File.ReadAllBytes(cachePath);
                            // Decryption runs through UniRx's Observable.Start, and the
                            // subscription clears the flag when it finishes.
                            Observable.Start(() => { data = AES.DecryptAes(data); }).Subscribe(
                            (res) =>
                            {
                                wait_flg = false;
                            });
                            break;
                        case CRYPT_TYPE.GK:
                            // Without a key holder the data is used as read, as in the sync path.
                            if (gk != null)
                            {
                                stream = File.OpenRead(cachePath);
                                buffer = new byte[stream.Length];
                                // The read callback sets the key from LHBParam.YUYUYU, decodes
                                // with FromLFB and clears the flag; yielding the read result
                                // itself only waits one frame.
                                yield return stream.BeginRead(buffer, 0, buffer.Length, async_result =>
                                {
                                    gk.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
                                    data = gk.FromLFB(buffer);
                                    wait_flg = false;
                                }, null);
                            }
                            else
                            {
                                data = File.ReadAllBytes(cachePath);
                                wait_flg = false;
                            }
                            break;
                        default:
                            data = File.ReadAllBytes(cachePath);
                            wait_flg = false;
                            break;
                    }
                }
                yield return new WaitUntil(() => { return !wait_flg; });

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                    stream = null;
                }
                if (buffer != null)
                {
                    buffer = null;
                }

                // Started, not awaited, so this routine ends at once and the callback comes from
                // LoadBundleDataAsync.
                StartCoroutine(LoadBundleDataAsync(bundleName, data, info.crc, callback));
            }
            else
            {
                // A bundle that has not been downloaded gives the callback null.
                if (callback != null)
                {
                    callback(null);
                }
            }
        }

        /// <summary>
        /// ダウンロードファイル読み込み → Create.
        /// </summary>
        /// <param name="bundleName">アセットバンドル名.</param>
        /// <param name="cache">キャッシュに保存するか.</param>
        /// <returns>AssetBundleInfo.</returns>
        protected AssetBundleInfo AssetBundleLoad(string bundleName, bool cache)
        {
            AssetBundleInfo info = infoList.Find(bundleName);
            // Unknown names and missing cache files both return null.
            if (info == null)
            {
                return null;
            }

            byte[] data = null;

            string cachePath = CacheFilePath(info.name);
            string checkPath = Path.GetDirectoryName(cachePath);
            if (!Directory.Exists(checkPath))
            {
                Directory.CreateDirectory(checkPath);
            }

            if (File.Exists(cachePath))
            {
                data = File.ReadAllBytes(cachePath);
            }
            else
            {
                Debug.LogWarningFormat("{0} is not found.", cachePath);
                return null;
            }

            // Same decryption rules as the async path, run on the calling thread; GK without a key
            // holder leaves data as read.
            if (info.encrypt)
            {
                if (string.IsNullOrEmpty(info.encrypt_type))
                {
                    data = AES.DecryptAes(data);
                }
                else
                {
                    switch ((CRYPT_TYPE)Enum.Parse(typeof(CRYPT_TYPE), info.encrypt_type))
                    {
                        case CRYPT_TYPE.AES:
                            data = AES.DecryptAes(data);
                            break;
                        case CRYPT_TYPE.GK:
                            if (gk != null)
                            {
                                gk.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
                                data = gk.FromLFB(data);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            return LoadBundleData(bundleName, data, info.crc);
        }

        /// <summary>
        /// ファイルからAssetBundle作成.
        /// </summary>
        /// <param name="bundleName">アセットバンドル名.</param>
        /// <param name="data">ダウンロードデータ.</param>
        /// <param name="crc">CRC.</param>
        /// <param name="callback">読み込み後に呼び出すコールバック>.</param>
        /// <returns>IEnumarator.</returns>
        private IEnumerator LoadBundleDataAsync(string bundleName, byte[] data, uint crc, Action<AssetBundleInfo> callback)
        {
            AssetBundleCreateRequest req = AssetBundle.LoadFromMemoryAsync(data);
            yield return req;

            while (!req.isDone)
            {
                yield return req;
            }

            // A failed creation leaves loadAssets unchanged, yet the callback still gets the
            // manifest entry, so success must be checked through LoadAssetBundleNames or a later
            // Get.
            if (req.assetBundle != null)
            {
                loadAssets[bundleName] = req.assetBundle;
            }
            if (callback != null)
            {
                callback(infoList.Find(bundleName));
            }
        }

        /// <summary>
        /// ファイルからAssetBundle作成.
        /// </summary>
        /// <param name="bundleName">アセットバンドル名.</param>
        /// <param name="data">ダウンロードデータ.</param>
        /// <param name="crc">CRC.</param>
        /// <returns>AssetBundleInfo.</returns>
        private AssetBundleInfo LoadBundleData(string bundleName, byte[] data, uint crc)
        {
            AssetBundle bundle = AssetBundle.LoadFromMemory(data);

            if (bundle != null)
            {
                loadAssets[bundleName] = bundle;
            }

            // The entry is returned whether or not the bundle was created.
            return infoList.Find(bundleName);
        }

        /// <summary>
        /// MD5チェックサム.
        /// </summary>
        /// <param name="path">ファイルパス.</param>
        /// <returns>チェックサム文字列.</returns>
        public static string MakeMD5Hash(string path)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            FileStream file = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);

            byte[] check = md5.ComputeHash(file);

            // Bytes 0xAB 0x01 become "AB-01" and then "AB01", giving uppercase hex with no
            // separators.
            string hash = BitConverter.ToString(check).Replace("-", String.Empty);

            file.Close();

            return hash;
        }
    }
}
