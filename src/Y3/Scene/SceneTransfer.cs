using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Y3.Scene
{
    using Scene = UnityEngine.SceneManagement.Scene;

    /// <summary>
    /// The game's one scene loader, by the scene paths of ScenePathList. A path with a ":param" suffix loads
    /// the scene before the colon and hands the suffix to OnLoaded when no other data is given.
    /// - A navigation replaces scenes: a single load every scene, an additive load the scenes of the current
    ///   page (those the last navigation loaded); header and footer live on in DontDestroyOnLoad. It is
    ///   pushed on History, which Back pops to reload the entry below; a single load of a scene History
    ///   holds (a scenario's way back to where it was opened) takes that entry's place, those above it dropped.
    /// - An overlay (the shop, the header) opens over the current scenes and leaves History alone; a load
    ///   made while an overlay is open belongs to it (the shop's tabs), until the overlay is unloaded; so does
    ///   one made while a page whose root doesn't unload automatically (autoUnloadScene off) is open.
    /// - A load that waits for StartSceneLoad adds a scene to the current page (a page's additional scenes).
    /// - A scene leaves through its SceneRootController's OnUnload (its transition, then the unload), after
    ///   an ICacheable root's Cache is stored; a loaded scene's root (or the one that moved itself to
    ///   DontDestroyOnLoad as it woke, as the header's does; each root of a scene that holds several, as the
    ///   Home scene holds club activity's) gets OnLoaded(data) before its Start, after its
    ///   Cache is restored when the player went Back to it; then a scene's own root sets up its pages
    ///   (SetupPageViews). Then the load's callback runs.
    /// </summary>
    public static class SceneTransfer
    {
        sealed class Request
        {
            public string path;
            public LoadSceneMode mode;
            public Action<Scene> callback;
            public object data;
            public bool immediately, overlay, addHistory, back, partOfPage;
            public Subject<Scene?> rx;
        }

        sealed class Runner : MonoBehaviour { }

        static readonly Dictionary<Guid, Request> waiting = new Dictionary<Guid, Request>();
        static readonly List<Request> loading = new List<Request>();
        static readonly List<Scene> pageScenes = new List<Scene>(), overlayScenes = new List<Scene>();
        static readonly HashSet<SceneRootController> handed = new HashSet<SceneRootController>();
        static readonly HashSet<string> streamed = new HashSet<string>();
        static int transfers, navigations;
        static Runner runner;

        static SceneTransfer()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>The navigations so far, the current one on top.</summary>
        public static Stack<History> History { get; } = new Stack<History>();

        /// <summary>The path of the latest navigation.</summary>
        public static string LatestScenePath { get; private set; }

        /// <summary>A load has started and its scene hasn't had OnLoaded yet.</summary>
        public static bool SceneIsTransferring => transfers > 0;

        /// <summary>A navigation (a load that replaces scenes) is under way.</summary>
        public static bool DoingTransition => navigations > 0;

        /// <summary>Sent after each load, once the scene's root has had OnLoaded.</summary>
        public static event Action OnLoadComplete;

        /// <param name="immediately">the leaving scenes go without their transition</param>
        /// <param name="overlay">the load isn't pushed on History</param>
        public static void LoadSceneSingle(string scenePath, Action<Scene> callback = null, object data = null, bool immediately = false, bool overlay = false) =>
            Start(new Request { path = scenePath, mode = LoadSceneMode.Single, callback = callback, data = data, immediately = immediately, addHistory = !overlay });

        /// <summary>A single load whose scene is told the path to go on to; previousScenePath, when given, is the History entry to come back to.</summary>
        public static void LoadSceneSingle(string scenePath, string previousScenePath, string nextScenePath, bool immediately)
        {
            if (previousScenePath != null) PushHistory(previousScenePath, LoadSceneMode.Single);
            LoadSceneSingle(scenePath, (Action<Scene>)null, nextScenePath, immediately);
        }

        /// <param name="overlay">the scene opens over the current ones, which stay; History is left alone</param>
        /// <param name="addHistory">a navigation is pushed on History</param>
        /// <param name="autoStartDoload">false: the load waits for StartSceneLoad with the returned id</param>
        public static Guid LoadSceneAdditive(string scenePath, Action<Scene> callback = null, object data = null, bool immediately = false,
            bool overlay = false, bool addHistory = true, bool autoStartDoload = true)
        {
            var request = new Request { path = scenePath, mode = LoadSceneMode.Additive, callback = callback, data = data, immediately = immediately, overlay = overlay, addHistory = addHistory };
            var id = Guid.NewGuid();
            if (autoStartDoload) Start(request);
            else { request.partOfPage = true; waiting[id] = request; }
            return id;
        }

        public static void StartSceneLoad(Guid id)
        {
            if (waiting.Remove(id, out var request)) Start(request);
        }

        /// <summary>
        /// Loads the scene additively unless the object that its scene brings (the header's manager) is there
        /// already, or such a load of the scene is under way; sends the scene, or null when nothing was loaded.
        /// </summary>
        public static IObservable<Scene?> LoadSceneAdditiveRx(UnityEngine.Object instance, string scenePath, object data = null, bool immediately = false, bool overlay = false)
        {
            if (instance != null || !streamed.Add(scenePath)) return Observable.Return<Scene?>(null);
            var request = new Request { path = scenePath, mode = LoadSceneMode.Additive, data = data, immediately = immediately, overlay = overlay, addHistory = true, rx = new Subject<Scene?>() };
            Start(request);
            return request.rx;
        }

        /// <summary>Removes a scene through its root's OnUnload.</summary>
        public static void UnloadScene(Scene scene) => Leave(scene, SceneTransitionRoot.TRANSITION_TYPE.NONE);

        /// <summary>Goes back to the History entry below the current one; does nothing on the first.</summary>
        public static void Back(Action<Scene> callback = null, object data = null)
        {
            if (History.Count < 2) return;
            History.Pop();
            var entry = History.Peek();
            Start(new Request { path = entry.scenePath, mode = entry.mode, callback = callback, data = data, back = true });
        }

        public static void PushHistory(string scenePath, LoadSceneMode mode = LoadSceneMode.Additive) => History.Push(new History(scenePath, mode));

        public static void PopLast()
        {
            if (History.Count > 0) History.Pop();
        }

        public static void ClearHistory() => History.Clear();

        /// <summary>
        /// Drops every load under way or waiting, forgets which scenes are the page's and the overlays', and tears down
        /// the loaded scenes' roots that live on in DontDestroyOnLoad (the header's and the footer's).
        /// </summary>
        public static void KillAll()
        {
            if (runner != null) runner.StopAllCoroutines();
            foreach (var r in loading) r.rx?.OnCompleted();
            foreach (var root in handed.Where(c => c != null && c.gameObject.scene.name == "DontDestroyOnLoad")) UnityEngine.Object.Destroy(root.gameObject);
            waiting.Clear(); loading.Clear(); pageScenes.Clear(); overlayScenes.Clear(); streamed.Clear();
            transfers = navigations = 0;
        }

        public static SceneRootController GetSceneRootController(Scene scene) => GetSceneRootController<SceneRootController>(scene);

        /// <summary>The T on a root object of the scene, or null.</summary>
        public static T GetSceneRootController<T>(Scene scene) where T : SceneRootController =>
            scene.GetRootGameObjects().Select(g => g.GetComponents<T>().FirstOrDefault()).FirstOrDefault(c => c != null);

        static void Start(Request r)
        {
            overlayScenes.RemoveAll(s => !s.isLoaded);
            // A page whose root doesn't unload automatically (the shop, which unloads its tabs' scenes itself) holds
            // the loads made while it is open, as an overlay does.
            bool held = overlayScenes.Count > 0 || pageScenes.Any(s => s.isLoaded && GetSceneRootController(s) is SceneRootController c && !c.autoUnloadScene);
            if (r.mode == LoadSceneMode.Additive && !r.back && !r.partOfPage && held) r.overlay = true;
            transfers++;
            if (Navigation(r)) navigations++;
            if (runner == null)
            {
                runner = new GameObject("SceneTransfer").AddComponent<Runner>();
                UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
            }
            runner.StartCoroutine(Transfer(r));
        }

        static bool Navigation(Request r) => !r.overlay && !r.partOfPage;

        static string ScenePath(string path) => path.Split(':')[0];

        static IEnumerator Transfer(Request r)
        {
            if (Navigation(r))
            {
                if (r.addHistory && !r.back)
                {
                    // A single load of a scene that History holds goes back to its entry (those above it dropped).
                    if (r.mode == LoadSceneMode.Single && History.Any(h => ScenePath(h.scenePath) == ScenePath(r.path)))
                        while (ScenePath(History.Pop().scenePath) != ScenePath(r.path)) { }
                    History.Push(new History(r.path, r.mode));
                }
                LatestScenePath = r.path;
                var type = r.immediately ? SceneTransitionRoot.TRANSITION_TYPE.NONE : SceneTransitionRoot.TRANSITION_TYPE.FADE;
                var leaving = r.mode == LoadSceneMode.Single ? Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).ToList() : pageScenes.ToList();
                pageScenes.Clear();
                foreach (var scene in leaving) Leave(scene, type);
                // The scenes' transitions end before the new scene replaces them (so what the new scene makes
                // doesn't go into a leaving scene that is still the active one).
                var end = Time.realtimeSinceStartup + (r.immediately ? 0f : SceneTransitionRoot.FadeSeconds + 0.1f);
                while (leaving.Any(s => s.isLoaded) && Time.realtimeSinceStartup < end) yield return null;
                if (r.mode == LoadSceneMode.Single) overlayScenes.Clear();
            }
            var op = SceneManager.LoadSceneAsync(ScenePath(r.path), r.mode);
            loading.Add(r);
            yield return op;
            // Still here: the scene isn't in the build, and no OnSceneLoaded took the request.
            if (loading.Remove(r)) Finish(r, false);
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var r = loading.FirstOrDefault(x => ScenePath(x.path) == scene.name && x.mode == mode);
            if (r == null) return;
            loading.Remove(r);
            try
            {
                (r.overlay ? overlayScenes : pageScenes).Add(scene);
                var path = ScenePath(r.path);
                var data = r.data ?? (r.path.Contains(':') ? r.path.Substring(path.Length + 1) : null);
                handed.RemoveWhere(c => c == null);
                var roots = scene.GetRootGameObjects().Select(g => g.GetComponents<SceneRootController>().FirstOrDefault()).Where(c => c != null).ToList();
                if (roots.Count == 0) roots.Add(UnityEngine.Object.FindObjectsOfType<SceneRootController>()
                    .FirstOrDefault(c => c.gameObject.scene.name == "DontDestroyOnLoad" && !handed.Contains(c)));
                roots.RemoveAll(c => c == null);
                foreach (var root in roots)
                {
                    handed.Add(root);
                    if (r.back && root is ICacheable cacheable && SceneCacheStore.HasCache(path)) SceneCacheStore.Restore(cacheable, path);
                    // A root that fails its OnLoaded still lets the load's callback and stream go on.
                    try { root.OnLoaded(data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                // Then its pages: the BaseViews of the scene, the initial one shown (after OnLoaded's page overrides).
                foreach (var root in roots.Where(c => c.gameObject.scene == scene)) root.SetupPageViews();
                r.callback?.Invoke(scene);
                r.rx?.OnNext(scene);
            }
            finally { Finish(r, true); }
        }

        static void Finish(Request r, bool loaded)
        {
            r.rx?.OnCompleted();
            if (r.rx != null) streamed.Remove(r.path);
            transfers = Math.Max(0, transfers - 1);
            if (Navigation(r)) navigations = Math.Max(0, navigations - 1);
            if (loaded) OnLoadComplete?.Invoke();
        }

        static void Leave(Scene scene, SceneTransitionRoot.TRANSITION_TYPE type)
        {
            if (!scene.isLoaded) return;
            pageScenes.Remove(scene);
            overlayScenes.Remove(scene);
            var root = GetSceneRootController(scene);
            if (root == null)
            {
                SceneManager.UnloadScene(scene);
                return;
            }
            if (root is ICacheable cacheable)
            {
                var cache = cacheable.Cache;
                cache.key = scene.name;
                SceneCacheStore.Save(cache);
            }
            root.OnUnload(type);
        }
    }
}
