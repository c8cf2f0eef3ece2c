using UnityEngine;

namespace Y3.Utils
{
    public class StringUtil
    {
        /// <summary>
        /// Sceneの表記をアクティブSceneのとチェックする関数
        /// </summary>
        /// <returns><c>true</c>, if compare active scene name to scene path name was activeed, <c>false</c> otherwise.</returns>
        /// <param name="scenePath">Scene path.</param>
        public static bool CompareActiveSceneNameToScenePathName(string scenePath)
        {
            string splitWord = "/";
            var folders = scenePath.Split(splitWord.ToCharArray());
            // Compares only the last path segment, so "Scenes/Title" matches a scene named
            // "Title"; an extension such as ".unity" would stop it matching.
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == folders[folders.Length - 1] ? true : false;
        }

        /// <summary>
        /// 文字列制限関数
        /// </summary>
        /// <returns>limit文字以上入力されていれば末尾に…を追加</returns>
        public static string LimitString(string input, int limit)
        {
            // A limit of zero or less disables truncation; a null input throws.
            if (input.Length <= limit || limit <= 0) return input;
            // One character is kept back for the ellipsis, so the result is exactly limit
            // characters long: "abcdef" with 4 gives "abc…".
            input = input.Substring(0, limit - 1);
            input += "…";
            return input;
        }
    }
}
