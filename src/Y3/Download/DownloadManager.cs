/*
 * Checks which master data, sound and asset bundle files differ from the server, downloads them,
 * and then lets callers load the downloaded bundles. Setup must run first, because it derives the
 * local list file names from a prefix and starts loading the local asset bundle manifest.
 * ResourceListCheck then runs an asynchronous chain (master list, sound list, asset bundle
 * manifest) and adds each step's file count into one total for the caller. ExecuteDownload
 * downloads the categories in the same order, one at a time, and calls itself again after each one
 * until the asset bundles finish or nothing is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using biscuit;
using biscuit.Network;
using biscuit.ABControl;
using LitJson;
using Y3.Entities;
using Y3.Utils;
using AssetBundleInfoList = biscuit.ABControl.AssetBundleInfoList;

namespace Y3.Download {


    public class DownloadManager : MonoBehaviour {

        /// <summary>
        /// コールバック
        /// </summary>
        public delegate void ListCheckendCallback(int updateNum);
        public delegate void FileDownloadCallback(ResourceInfo info);

        /// <summary>
        /// Set by ResourceListCheck; the error callback is given to both list requests and is also
        /// called when the asset bundle manifest cannot be read.
        /// </summary>
        private ListCheckendCallback onListCheckEnd;
        private Action<biscuit.Network.APIClient.ErrorInfo> onApiErrorCallback;

        //---------

        /// <summary>
        /// リソースファイルのプレフィックス
        /// </summary>
        private readonly string LOCAL_ASSET_LIST_FILE = "{0}_asset_bundle.json";
        private readonly string LOCAL_MASTER_LIST_FILE = "{0}_master_data.json";
        private readonly string LOCAL_SOUND_LIST_FILE = "{0}_sound.json";
        private string resourcePrefix = String.Empty;

        /// <summary>
        /// ローカルマニフェストファイル名
        /// </summary>
        private string localAssetListFile = String.Empty;
        private string localMasterListFile = String.Empty;
        private string localSoundListFile = String.Empty;

        /// <summary>
        /// ダウンロード対象のマスターデータ
        /// </summary>
        private ResourceInfo[] masterDataTarget = null;
        private ResourceInfo[] soundTarget = null;

        /// <summary>
        /// AssetManager
        /// </summary>
        private AssetManager asset = null;
        /// <summary>
        /// Created on first use with the crypter from the Y3GK singleton, so any member that
        /// touches AssetManager, Clean included, can trigger the creation.
        /// </summary>
        private AssetManager AssetManager {
            get {
                if (asset == null) {
                    asset = AssetManager.Instantiate(biscuit.Utils.SingletonMonoBehaviour<Y3GK>.Instance.GetBinaryCrypter(), false);
                }

                return asset;
            }
        }

        /// <summary>
        /// ダウンロード対象
        /// </summary>
        private AssetBundleInfoList assetBundleTarget = null;
        private FileDownloadCallback fileDownloadCallback = null;
        private Action<AssetBundleInfo> assetDownloadCallback = null;
        private Action allCompleteCallback = null;
        private Action disconnectCallback = null;
        private Action<string, float> progressCallback = null;
        
        /// <summary>
        /// ダウンロード対象数
        /// </summary>
        private int donwloadTargetNum = 0;

        /// <summary>
        /// Becomes true when the local manifest load reports back or when a manifest is saved;
        /// callers poll it through IsLoadLocalManifest.
        /// </summary>
        private bool loadedLocalManifest = false;

        private GameResourceVersionEntity newVersion = null;
        //----------
        /// <summary>
        /// リソースファイル情報
        /// </summary>
        public class ResourceInfo {
            public ResourceInfo() { }
            /// <summary>
            /// One entry of a server or local file list; the update check compares name and hash,
            /// and url and name go to DownloadQueue.
            /// </summary>
            public string url = String.Empty;
            public string name = String.Empty;
            public string hash = String.Empty;
            public long crc;
            public bool encrypt = true;// default: 暗号化有り
        }

        /// <summary>
        /// Resets the count, the manifest flag and the stored version, and clears the AssetManager;
        /// the download targets and callbacks keep their values.
        /// </summary>
        public void Clean() {
            donwloadTargetNum = 0;
            loadedLocalManifest = false;
            newVersion = null;
            AssetManager.Clean();
        }

        //初期化してローカルマニフェストを読み込む
        public void Setup(string prefix) {

            // Every list file name comes from the prefix, so Setup must run before
            // ResourceListCheck and ExecuteDownload.
            resourcePrefix = prefix;
            localAssetListFile = String.Format(LOCAL_ASSET_LIST_FILE, resourcePrefix);
            localMasterListFile = String.Format(LOCAL_MASTER_LIST_FILE, resourcePrefix);
            localSoundListFile = String.Format(LOCAL_SOUND_LIST_FILE, resourcePrefix);

            AssetManager.Initialize(PathUtil.ToTemporaryDirectoryPath(resourcePrefix));
            // CreateDirectory does nothing when the directory already exists, so calling Setup
            // again does not fail here.
            Directory.CreateDirectory(PathUtil.ToTemporaryDirectoryPath(resourcePrefix));
            // The load is asynchronous; IsLoadLocalManifest stays false until bundleLoad runs.
            AssetManager.LoadLocalManifest(localAssetListFile, bundleLoad);
        }

        /// <summary>
        /// The result flag is ignored: the manifest counts as loaded whatever the load reported.
        /// </summary>
        private void bundleLoad(bool obj) {
            loadedLocalManifest = true;
            Debug.LogFormat(">>> Loaded LocalManifestFile[{0}]. <<<", resourcePrefix);
        }
        public bool IsLoadLocalManifest() {
            return loadedLocalManifest;
        }

        //一応保存だけしとく
        public void SaveVersionInfo(bool clearLocalReference = false) {
            if (newVersion != null) {
                GameResourceVersion.Save(newVersion, resourcePrefix);
                if (clearLocalReference) newVersion = null;
            }
        }
        
        public void ResourceListCheck(GameResourceVersionEntity local,GameResourceVersionEntity server, ListCheckendCallback checkCallback, Action<biscuit.Network.APIClient.ErrorInfo> errorCallback) {
            // Reset here because each step of the chain adds its own count to it.
            donwloadTargetNum = 0;
            this.onListCheckEnd = checkCallback;
            this.onApiErrorCallback = errorCallback;
            this.newVersion = server;

            //マスターデータのリストを取る
            if (!String.IsNullOrEmpty(server.version.master_data.url) && local.version.master_data.version != server.version.master_data.version) {
                // Only the first category whose server url is set and whose version differs
                // decides where the chain starts, but later steps run whatever their versions: the
                // master success handler always moves on to the sound list, and the sound handler
                // to the bundle manifest. For example, if master changed and sound did not, the
                // sound list is still fetched and filtered against the files on disk.
                MasterDataListCheck(server.version.master_data.url);
            } else if (!String.IsNullOrEmpty(server.version.sound.url) && local.version.sound.version != server.version.sound.version) {
                SoundDataListCheck(server.version.sound.url);
            } else if (!String.IsNullOrEmpty(server.version.asset_bundle.url) && local.version.asset_bundle.version != server.version.asset_bundle.version) {
                AssetBundleListCheck(server.version.asset_bundle.url);
            } else if (onListCheckEnd != null) {
                // Reached only when no category changed, so the callback receives 0.
                onListCheckEnd(donwloadTargetNum);
            }
        }

        /// <summary>
        /// An empty url skips straight to the sound step, so the chain still reaches its last step.
        /// </summary>
        private void MasterDataListCheck(string url) {
            if (String.IsNullOrEmpty(url)) {
                SoundDataListCheck(newVersion.version.sound.url);
            } else {
                var req = new MasterDataListEntity.Request(url);
                MasterDataListEntity.Get(req, MasterDataListDownloadSuccess, onApiErrorCallback, null);
            }
        }

        private void SoundDataListCheck(string url) {
            if (String.IsNullOrEmpty(url)) {
                AssetBundleListCheck(newVersion.version.asset_bundle.url);
            } else {
                var req = new SoundListEntity.Request(url);
                SoundListEntity.Get(req, SoundListDownloadSuccess, onApiErrorCallback, null);
            }
        }

        /// <summary>
        /// Last step of the chain and the one that reports the final count to onListCheckEnd; it
        /// also runs when the url is empty.
        /// </summary>
        private void AssetBundleListCheck(string listUrl) {
            AssetManager.CheckServerManifest(listUrl, list => {
                 // A list that could not be read goes to the error callback; only an empty url means no bundles.
                 if (list == null && !String.IsNullOrEmpty(listUrl)) {
                     onApiErrorCallback(new APIClient.ErrorInfo(0, string.Empty));
                     return;
                 }
                 // A null list with an empty url leaves assetBundleTarget null, so no bundles are
                 // counted or downloaded.
                 this.assetBundleTarget = list;
                 if (assetBundleTarget != null) donwloadTargetNum += assetBundleTarget.resources.Length;
                 onListCheckEnd(donwloadTargetNum);
            });
        }

        private void MasterDataListDownloadSuccess(MasterDataListEntity result) {

            // Master files are checked against the mdb directory, the same directory
            // StartMDBDownload writes into and ToMasterDBPath points at.
            masterDataTarget = CreateDownloadList(PathUtil.ToTemporaryDirectoryPath(localMasterListFile), result.resources, PathUtil.ToTemporaryDirectoryPath("mdb"));
            if (masterDataTarget != null) donwloadTargetNum += masterDataTarget.Length;
            SoundDataListCheck(newVersion.version.sound.url);
        }

        private void SoundListDownloadSuccess(SoundListEntity result) {

            // Sound files are checked under the persistent data path, matching where
            // StartSoundDownload saves them.
            soundTarget = CreateDownloadList(PathUtil.ToTemporaryDirectoryPath(localSoundListFile), result.resources, PathUtil.ToPersistentDataPathDirectoryPath("snd"));
            if (soundTarget != null) donwloadTargetNum += soundTarget.Length;

            AssetBundleListCheck(newVersion.version.asset_bundle.url);
        }

        /// <summary>
        /// ダウンロードする
        /// </summary>
        /// <param name="callback">ファイル単位のコールバック</param>
        /// <param name="assetbundle_callback">AssetBundle単位のコールバック</param>
        /// <param name="progress">進捗のコールバック</param>
        /// <param name="allComplete">完了時のコールバック</param>
        /// <param name="disconnect">切断時のコールバック</param>
        public void ExecuteDownload(FileDownloadCallback callback, Action<AssetBundleInfo> assetbundle_callback, Action<string, float> progress, Action allComplete, Action disconnect) {
            bool targetExsits = false;
            this.fileDownloadCallback = callback;
            this.assetDownloadCallback = assetbundle_callback;
            this.allCompleteCallback = allComplete;
            this.disconnectCallback = disconnect;
            this.progressCallback = progress;

            // Categories run strictly one at a time: each branch returns, and each completion
            // handler sets its target to null and calls RestartNext, which comes back here and
            // picks the next non-empty category.
            if (masterDataTarget != null && masterDataTarget.Length > 0) {
                targetExsits = true;
                StartMDBDownload();
                return;
            }

            if (soundTarget != null && soundTarget.Length > 0) {
                targetExsits = true;
                StartSoundDownload();
                return;
            }

            // Asset bundles come last and finish the run themselves: their completion saves the
            // manifest and calls allComplete without coming back here.
            if (assetBundleTarget != null && assetBundleTarget.resources.Length > 0) {
                targetExsits = true;
                StartAssetBundleDownload();
                return;
            }

            // With nothing to fetch, the manifest is still saved, which sets loadedLocalManifest,
            // and then completion is reported.
            if (!targetExsits) {
                SaveAssetBundleManifest();
                if (allCompleteCallback != null) allCompleteCallback();
            }
        }

        /// <summary>
        /// Reuses the callbacks stored by the earlier ExecuteDownload call.
        /// </summary>
        private void RestartNext() {
            ExecuteDownload(fileDownloadCallback, assetDownloadCallback, progressCallback, allCompleteCallback, disconnectCallback);
        }

        #region Start Downloads
        private void StartMDBDownload() {
            string saveDirPath = PathUtil.ToTemporaryDirectoryPath("mdb");

            Directory.CreateDirectory(saveDirPath);
            StartDownload(masterDataTarget,
                    saveDirPath,
                    "mdb",
                    progressCallback,
                    fileDownloadCallback,
                    delegate() {
                        masterDataTarget = null;
                        RestartNext();
                    });
        }

        private void StartSoundDownload() {

            string saveDirPath = PathUtil.ToPersistentDataPathDirectoryPath("snd");

            Directory.CreateDirectory(saveDirPath);
            StartDownload(soundTarget,
                    saveDirPath,
                    "snd",
                    progressCallback,
                    fileDownloadCallback,
                    delegate () {
                        soundTarget = null;
                        RestartNext();
                    });
        }

        private void StartAssetBundleDownload() {
            // The server manifest is merged into the AssetManager before the download, and
            // SaveAssetBundleManifest later writes the merged result to the local list file.
            AssetManager.MergeManifest(assetBundleTarget);
            AssetManager.StartDownload(progressCallback,
                                       delegate() {
                                          SaveAssetBundleManifest();
                                          if (allCompleteCallback != null) allCompleteCallback();
                                    },
                                    assetDownloadCallback);
        }

        #endregion

        //---

        //ダウンロードするものを取捨選択
        private ResourceInfo[] CreateDownloadList(string localListPath, ResourceInfo[] serverList, string filePath) {
            // Picks the files to fetch in two passes. Without a local list, every server entry is
            // a candidate; with one, only new names or changed hashes are. A candidate is then
            // dropped if a file with the same base name in filePath has an MD5 equal to its hash.
            // For example, a.bin listed with hash H is skipped if the saved a.bin hashes to H, and
            // kept if that file is missing or differs.
            ResourceInfo[] updateTarget = null;

            if (!File.Exists(localListPath)) {
                updateTarget = serverList;
            } else {
                // The saved list is parsed as a SoundListEntity for both master and sound lists,
                // and only its resources array is used.
                SoundListEntity oldEntity = JsonMapper.ToObject<SoundListEntity>(File.ReadAllText(localListPath));

                updateTarget = CreateUpdateList(oldEntity.resources, serverList);
            }
            var tmp = new List<ResourceInfo>();
            foreach (var info in updateTarget) {
                string saveFilePath = filePath + "/" + Path.GetFileName(info.name);
                if (File.Exists(saveFilePath)) {
                    string md5 = AssetManager.MakeMD5Hash(saveFilePath);
                    if (info.hash == md5) {
                        continue;
                    }
                }
                tmp.Add(info);
            }
            return tmp.ToArray();
        }

        /// <summary>
        /// Names are dictionary keys, so a duplicate name in either list makes ToDictionary throw
        /// ArgumentException. Entries that exist only in the old list are left out of the result.
        /// </summary>
        private ResourceInfo[] CreateUpdateList(ResourceInfo[] oldList, ResourceInfo[] newList) {
            var oldInfo = oldList.ToDictionary(arg => arg.name, arg => arg);
            var newInfo = newList.ToDictionary(arg => arg.name, arg => arg);

            var resultList = new List<ResourceInfo>();
            foreach (var each in newInfo.Values) {
                ResourceInfo old = null;
                if (oldInfo.TryGetValue(each.name, out old)) {
                    if (each.hash != old.hash) resultList.Add(each);
                } else {
                    resultList.Add(each);
                }
            }

            return resultList.ToArray();
        }

        private void StartDownload(ResourceInfo[] downloadList,
                                    string saveDirPath,
                                    string typePrefix,
                                    Action<string, float> progressCallback,
                                    FileDownloadCallback callback,
                                    Action nextAction) {

            // A null or empty list adds no agent and never calls nextAction.
            if (downloadList != null && downloadList.Length > 0) {

                // Each call adds a new DownloadAgent component to this GameObject.
                var dl = gameObject.AddComponent<DownloadAgent>();
                dl.SetCompleteCallback(delegate() {
                    Debug.Log(typePrefix + " dl complete!");
                    if (nextAction != null)
                        nextAction();
                });

                foreach (var info in downloadList) {
                    // The local function below captures the info of this iteration, so the file
                    // callback reports the entry that was saved.
                    var q = new DownloadQueue(info.url,info.name);

                    void callbackLocalLoacl(DownloadQueue obj,string filaneme) {

                        string saveFileName = Path.GetFileName(filaneme);
                        // A name with no file part is neither saved nor reported.
                        if (String.IsNullOrEmpty(saveFileName)) {
                            return;
                        }
                        string saveFilePath = saveDirPath + "/" + saveFileName;
                        // Without data nothing is written and the file callback is skipped.
                        if(obj.rowData != null) {
                            // File.OpenWrite does not truncate an existing file, so deleting it
                            // first stops bytes of a longer old file from remaining after the new
                            // data.
                            if(File.Exists(saveFilePath)) {
                                File.Delete(saveFilePath);
                            }
                            BinaryWriter writer = new BinaryWriter(File.OpenWrite(saveFilePath));
                            writer.Write(obj.rowData);
                            if(callback != null) callback(info);
                            writer.Close();
                            writer = null;
                        }

                    }

                    dl.AddQueue(q, callbackLocalLoacl);
                }
                // The disconnect handler comes from the field set by ExecuteDownload, not from a
                // parameter.
                dl.StartDownload(disconnectCallback, progressCallback);
            }
        }

        /// <summary>
        /// Writes the AssetManager's current manifest to the asset list file for this prefix, and
        /// marks the manifest as loaded.
        /// </summary>
        public void SaveAssetBundleManifest() {
            AssetManager.SaveLocalManifest(localAssetListFile);
            loadedLocalManifest = true;
        }

        public void LoadAssetBundleAsync(string bundleName, Action<string>callback) {

            // On failure only a warning is logged and callback is not invoked, so a caller waiting
            // on it gets no signal.
            AssetManager.LoadBundleAsync(bundleName, false, info => {
                if (info != null) {
                    callback(info.name);
                } else {
                    Debug.LogWarningFormat("LoadFailed : {0}", bundleName);
                }
            });
        }

        /// <summary>
        /// Returns the loaded bundle's name, or an empty string when the load fails.
        /// </summary>
        public string LoadAssetBundle(string bundleName) {
            var info = AssetManager.LoadBundle(bundleName, false);
            if (info != null) {
                return info.name;
            } else {
                return String.Empty;
            }
        }

        public T GetResource<T>(string bundleName, string resourceName) where T : UnityEngine.Object {
            return AssetManager.Get<T>(bundleName, resourceName);
        }

        public void GetResourceAsync<T>(string bundleName, string resourceName, Action<T>cb) where T : UnityEngine.Object {
            AssetManager.GetAsync<T>(bundleName, resourceName, cb);
        }

        public void UnloadAssetBundle(string bundleName) {
            AssetManager.UnLoadBundle(bundleName, true);
        }

        public void UnloadAllAssetBundles() {
            AssetManager.UnloadAllBundles(true);
        }

        /// <summary>
        /// Builds the path of a downloaded master database inside the mdb directory that
        /// StartMDBDownload fills; for example, "x.db" gives that directory plus "/x.db".
        /// </summary>
        public static string ToMasterDBPath(string db_name) {
            var filePath = PathUtil.ToTemporaryDirectoryPath("mdb");
            var DBPath = filePath + "/" + db_name;
            return DBPath;
        }

    }
}
