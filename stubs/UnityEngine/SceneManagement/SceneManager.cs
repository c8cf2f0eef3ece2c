// Stand-in for UnityEngine.SceneManagement: scenes are loaded from the scene table that the host hands
// to Engine.AddScene (a name or path -> the root component types of that scene).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public int handle, buildIndex;
        public string name;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        /// <summary>
        /// Gives the same string as name here; in Unity, path is the scene's asset path, ending in
        /// .unity.
        /// </summary>
        public string path => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data?.isLoaded ?? false;
        public int handle => data?.handle ?? 0;
        public int rootCount => data?.roots.Count ?? 0;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data?.roots.Where(g => !g.destroyed).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.loaded.Count;
        // Sent when a loaded scene's objects have had Awake and OnEnable, before their Start.
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void Loaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        public static Scene GetActiveScene() => new Scene(Engine.active);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded) return false;
            Engine.active = scene.data;
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(Engine.loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(Engine.LoadedScene(name));
        public static Scene GetSceneByPath(string path) => new Scene(Engine.LoadedScene(path));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(Engine.LoadedScene(null, index));

        // As in Unity, a load takes effect at the start of the next frame.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, -1, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.QueueLoad(null, sceneBuildIndex, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(sceneName, -1, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, -1, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(null, sceneBuildIndex, mode);

        public static bool UnloadScene(string sceneName) => Unload(Engine.LoadedScene(sceneName));
        public static bool UnloadScene(int sceneBuildIndex) => Unload(Engine.LoadedScene(null, sceneBuildIndex));
        public static bool UnloadScene(Scene scene) => Unload(scene.data);
        /// <summary>
        /// The scene goes at once and an already finished operation comes back, where Unity unloads
        /// over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Done(UnloadScene(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Done(UnloadScene(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Done(UnloadScene(scene));

        static bool Unload(SceneData s)
        {
            if (s == null || !s.isLoaded) return false;
            Engine.Unload(s);
            return true;
        }
        static AsyncOperation Done(bool ok) => ok ? new AsyncOperation { isDoneValue = true } : null;
    }
}
