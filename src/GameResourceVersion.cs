/*
 * Keeps a version record of downloaded resources for each resource type, fetching the server's
 * record and storing the device's copy as encrypted JSON. Every public method first calls
 * SetVersionFileName, which rewrites the shared static versionFile path, so each call works on the
 * file for its own type. Check reads the stored record and reports whether it differs from the
 * server's. ProgressDownload hands the caller an empty local record together with the server's.
 * Save writes a record back to the file.
 */
using System;
using System.IO;
using System.Text;
using biscuit.Network;
using LitJson;
using Y3;
using Y3.Entities;
using Y3.Utils;
using UnityEngine;
using Y3.Download;

public class GameResourceVersion
{
    private static readonly string kLocalVersionFileFormat = "{0}_r_v.json";
    private static string versionFile = string.Empty;
    public const string LIST_DIR_NAME = "v_lists/";
    /// <summary>
    /// Points versionFile at the record for one type. For example, the type string "abc" gives the
    /// v_lists directory path plus "abc_r_v.json". The directory is created first so that later
    /// writes have a folder to land in.
    /// </summary>
    private static void SetVersionFileName(string name)
    {
        var directory = PathUtil.ToPersistentDataPathDirectoryPath(LIST_DIR_NAME);
        Directory.CreateDirectory(directory);

        versionFile = directory + string.Format(kLocalVersionFileFormat, name);
    }

    /// <summary>
    /// サーバ上のクライアントバージョン等確認
    /// </summary>
    public delegate void VersionCheckEndCallback(GameResourceVersionEntity local, GameResourceVersionEntity server);

    public static void ProgressDownload(ResourceType resource_type, VersionCheckEndCallback cb, Action<APIClient.ErrorInfo> error_cb)
    {
        ProgressDownload(ResouceTypeExtension.ToString(resource_type), cb, error_cb);
    }

    public static void ProgressDownload(string resource_type,VersionCheckEndCallback cb,Action<APIClient.ErrorInfo> error_cb)
    {
        SetVersionFileName(resource_type);
        // The local record passed to cb is a fresh, empty entity, not the one stored on disk.
        var localVersion = new GameResourceVersionEntity();
        GameResourceVersionEntity.Get(new GameResourceVersionEntity.Request(resource_type), result =>
        {
            cb(localVersion, result);
        }, error_cb, APICallBack.Timeout);
    }

    //ローカルリソースの保存
    public static void Save(GameResourceVersionEntity version,string resource_type)
    {
        SetVersionFileName(resource_type);
        var json = JsonMapper.ToJson(version);
        // Bytes are encrypted before writing, and GetLocalVersion reverses this with
        // Crypt.Decrypt, so the two directions must stay paired.
        var bytes_value = Crypt.Encrypt(Encoding.UTF8.GetBytes(json));
        string versionFile_dir = "list";
        // If the path contains a '/', the folder part up to and including the last '/' is created.
        // Otherwise a "list" folder under the temporary path is created instead.
        if (versionFile.LastIndexOf("/") != -1)
        {
            versionFile_dir = versionFile.Substring(0, versionFile.LastIndexOf("/") + 1);
            Directory.CreateDirectory(versionFile_dir);
        }
        else
        {
            Directory.CreateDirectory(PathUtil.ToTemporaryDirectoryPath(versionFile_dir));
        }
        
        File.WriteAllBytes(versionFile, bytes_value);
    }

    //ローカルバージョン取得
    private static GameResourceVersionEntity GetLocalVersion(string resource_type)
    {
        GameResourceVersionEntity json = new GameResourceVersionEntity();
        SetVersionFileName(resource_type);
        if (File.Exists(versionFile))
        {
            // Any read, decrypt or parse error is logged and yields an empty entity, so a damaged
            // file is handled like a missing one and the check does not fail.
            try
            {
                var bytes = File.ReadAllBytes(versionFile);
                var decrypt = Crypt.Decrypt(bytes);
                var jsonString = Encoding.UTF8.GetString(decrypt);

                json = JsonMapper.ToObject<GameResourceVersionEntity>(jsonString);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("LocalVersionFile load failed. [{0}]", e.Message);
                json = new GameResourceVersionEntity();
            }
        }
        else
        {
            Debug.LogWarning("local manifest 404 : " + versionFile);
        }
        return json;
    }

    /// <summary>
    /// クライアントバージョンチェック
    /// </summary>
    public static void Check(ResourceType resourceType, System.Action<bool> callback, Action<APIClient.ErrorInfo> errorCallback)
    {
        Check(ResouceTypeExtension.ToString(resourceType), callback, errorCallback);
    }

    public static void Check(string resrouceType, System.Action<bool> callback, Action<APIClient.ErrorInfo> errorCallback)
    {
        var localVersion = GetLocalVersion(resrouceType);
        GameResourceVersionEntity.Get(new GameResourceVersionEntity.Request(resrouceType), serverVersion =>
        {
            var isChanged = false;
            // A null record on either side counts as a change; otherwise the entity's Equals
            // decides.
            if (localVersion == null || serverVersion == null)
            {
                isChanged = true;
            }
            if (!localVersion.Equals(serverVersion))
            {
                isChanged = true;
            }
            callback(isChanged);
        }, errorCallback, APICallBack.Timeout);
    }
}
