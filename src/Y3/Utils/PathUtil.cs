/*
 * Builds file paths by appending a file name, with a slash, to Unity's temporary cache, streaming
 * assets or persistent data folders, and turns a string into an MD5 hex digest.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Y3.Utils
{
    /// <summary>
    /// ファイルパスに関するユーティリティクラス
    /// </summary>
    public class PathUtil
    {
        /// <summary>
        /// 一時キャッシュディレクトリのパス(Application.temporaryCachePath/yuyuyui)
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>一時キャッシュディレクトリのパス</returns>
        public static string ToTemporaryDirectoryPath(string fileName)
        {
            // Places files in a yuyuyui subfolder of the temporary cache; the folder is not
            // created here.
            string subDirectory = Application.temporaryCachePath + "/" + "yuyuyui";
            return subDirectory + "/" + fileName;
        }
        /// <summary>
        /// Streamingディレクトリのパス
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>Streamingディレクトリのパス</returns>
        public static string ToStreamingDirectoryPath(string fileName)
        {
            return Application.streamingAssetsPath + "/" + fileName;
        }

        /// <summary>
        /// 永続ディレクトリのパス
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>永続ディレクトリのパス</returns>
        public static string ToPersistentDataPathDirectoryPath(string fileName)
        {
            return Application.persistentDataPath + "/" + fileName;
        }

        public static string ToMD5Hash(string name)
        {
            var md5 = new MD5CryptoServiceProvider();
            byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(name));
            // MD5 gives 16 bytes, which BitConverter writes as dash-separated uppercase hex pairs,
            // so removing the dashes leaves 32 uppercase hex characters.
            return System.BitConverter.ToString(hashBytes).Replace("-", string.Empty);
        }
    }
}
