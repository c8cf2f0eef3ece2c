// Stand-in for the Unity engine's player loop: what Unity itself does around the scripts. The frame loop
// (Start, Update, coroutines, Invoke, LateUpdate, end of frame, deferred Destroy), the lifecycle messages
// called by reflection, scene loading from a scene table, Instantiate's deep copy, and the placeholders
// that stand for scene content and prefabs that don't exist here. The host (the player, or a test)
// registers the scenes and drives the loop through this class.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // One object of a scene in the scene table: the component it carries, its children, and the
    // values the scene would have serialized (set before Awake).
    public sealed class SceneObject
    {
        public Type Component { get; }
        public SceneObject[] Children { get; }
        public Action<Component> Setup { get; set; }
        public SceneObject(Type component, params SceneObject[] children) { Component = component; Children = children; }
    }

    public static class Engine
    {
        // How deep the blank objects for a placeholder's serialized fields go.
        public const int PlaceholderDepth = 3;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<(string key, int index, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(string, int, LoadSceneMode, AsyncOperation)>();
        static readonly Dictionary<string, (int index, SceneObject[] roots)> sceneTable = new Dictionary<string, (int, SceneObject[])>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        internal static SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        static int suspend, sceneHandles;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastTick = -1;

        internal static float time, deltaTime, unscaledTime, unscaledDeltaTime, timeScale = 1f;
        internal static float RealTime => (float)clock.Elapsed.TotalSeconds;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }

        sealed class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

        // ---- the host's side ----

        // Adds a scene to the table that SceneManager loads from: a name or path, its build index and
        // the component types its root objects carry.
        public static void AddScene(string nameOrPath, int buildIndex, params Type[] rootComponents) =>
            AddScene(nameOrPath, buildIndex, rootComponents.Select(t => new SceneObject(t)).ToArray());
        public static void AddScene(string nameOrPath, int buildIndex, params SceneObject[] roots) =>
            sceneTable[nameOrPath] = (buildIndex, roots);

        // Called when a placeholder object gets a component (its fields filled, before Awake): the host
        // adds there what the missing scene or prefab would have held.
        public static event Action<Component> PlaceholderComponentAdded;

        // Called with its path when Resources makes a blank prefab or ScriptableObject for an asset the
        // project doesn't ship: the host adds what the asset held.
        public static event Action<string, Object> PlaceholderAssetMade;
        internal static void AssetMade(string path, Object asset) => PlaceholderAssetMade?.Invoke(path, asset);

        // A blank child like those of a missing prefab, for the host to put prefab content in.
        public static GameObject AddPlaceholderChild(Transform parent, string name) => PlaceholderChild(parent, name).gameObject;

        // Moves the one pointer (a finger or the mouse) that Input reports from the next frame on.
        public static void SetPointer(Vector2 position, bool pressed) => Input.SetPointer(position, pressed);

        public static IEnumerable<Scene> Scenes => loaded.Concat(new[] { dontDestroy }).Select(s => new Scene(s));

        // Runs an action on the main thread at the start of the next frame.
        public static void Post(Action action) => posted.Enqueue(action);

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = lastTick < 0 ? 0.016f : (float)Math.Min(now - lastTick, 1.0 / 3.0);
            lastTick = now;
            unscaledDeltaTime = dt; deltaTime = dt * timeScale; time += deltaTime; unscaledTime += dt;
            FrameCount++;
            while (posted.TryDequeue(out var a)) Guard(a, null);
            LoadPendingScenes();
            RunStarts();
            TriggerStep.Step(objects);
            // Only Update and LateUpdate are sent on each frame, so no FixedUpdate message ever
            // reaches a script from this loop, whereas Unity calls it on its fixed time step.
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) SendIfDefined(mb, "Update");
            foreach (var animator in objects.Where(g => !g.destroyed && !g.asset).SelectMany(g => g.components.OfType<Animator>()).ToArray())
                animator.Step();
            StepRoutines(false);
            RunInvokes();
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) SendIfDefined(mb, "LateUpdate");
            StepRoutines(true);
            ProcessDestroys();
        }

        // Runs frames at about 60 a second for the given real time.
        public static void Run(float seconds) => RunUntil(() => false, seconds);

        // Runs frames until the condition holds or the time is up; tells whether it held.
        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            var end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                var start = clock.Elapsed.TotalMilliseconds;
                Frame();
                if (done()) return true;
                int rest = (int)(16 - (clock.Elapsed.TotalMilliseconds - start));
                if (rest > 0) System.Threading.Thread.Sleep(rest);
            }
            return done();
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed) SendIfDefined(mb, message, args);
        }

        // Forgets every object, scene, queue and the scene table, so a test starts afresh.
        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); startQueue.Clear(); routines.Clear(); destroyQueue.Clear(); invokes.Clear();
            pendingLoads.Clear(); loaded.Clear(); sceneTable.Clear(); active = null; while (posted.TryDequeue(out _)) { }
            TriggerStep.Reset();
            dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            time = unscaledTime = 0; timeScale = 1f; lastTick = -1; FrameCount = 0; QuitRequested = false;
            Resources.ClearCache();
            Application.ResetPaths();
        }

        // ---- objects ----

        internal static void Register(GameObject go, Type transformType, SceneData scene = null)
        {
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.go = go;
            go.components.Add(t);
            go.transform = t;
            if (go.asset) return;
            objects.Add(go);
            go.sceneData = scene ?? ActiveScene();
            go.sceneData.roots.Add(go);
        }

        internal static SceneData ActiveScene()
        {
            if (active == null)
            {
                active = new SceneData { name = "", buildIndex = -1, isLoaded = true, handle = ++sceneHandles };
                loaded.Add(active);
            }
            return active;
        }

        internal static IEnumerable<GameObject> Tree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                foreach (var g in Tree(c.gameObject, includeInactive)) yield return g;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return MakeRect(go);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && go.components.All(c => !need.IsInstanceOfType(c))) AddComponent(go, need);
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.go = go;
            go.components.Add(comp);
            if (comp is MonoBehaviour mb) behaviours.Add(mb);
            if (go.placeholder) { FillFields(comp, go.placeholderDepth); PlaceholderComponentAdded?.Invoke(comp); }
            if (comp is MonoBehaviour m && suspend == 0 && go.activeInHierarchy) Wake(m);
            return comp;
        }

        static RectTransform MakeRect(GameObject go)
        {
            if (go.transform is RectTransform rt) return rt;
            var old = go.transform;
            rt = new RectTransform { go = go };
            rt.CopyPose(old);
            rt.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
            foreach (var c in old.children) { c.parentValue = rt; rt.children.Add(c); }
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            old.destroyed = true;
            return rt;
        }

        internal static void SetParent(Transform t, Transform p, bool stays)
        {
            if (ReferenceEquals(t.parentValue, p)) return;
            // As Unity: a transform is not put under itself or one of its own children.
            if (p != null && p.IsChildOf(t)) return;
            var go = t.gameObject;
            bool was = go.activeInHierarchy;
            var scene = t.root.gameObject.sceneData;
            Vector3 wp = t.position, ws = t.lossyScale;
            Quaternion wr = t.rotation;
            if (t.parentValue != null) t.parentValue.children.Remove(t);
            else go.sceneData?.roots.Remove(go);
            t.parentValue = p;
            if (p != null) { p.children.Add(t); go.sceneData = null; }
            else if (!go.asset) { go.sceneData = scene ?? ActiveScene(); go.sceneData.roots.Add(go); }
            if (stays)
            {
                t.position = wp; t.rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                t.localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            ActiveChanged(go, was);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            // A child object is left where it is without a word, where Unity logs a warning that
            // DontDestroyOnLoad only works for root objects.
            if (go.transform.parent != null || go.asset || go.sceneData == dontDestroy) return;
            go.sceneData?.roots.Remove(go);
            go.sceneData = dontDestroy;
            dontDestroy.roots.Add(go);
        }

        internal static GameObject Find(string name)
        {
            foreach (var s in loaded.Concat(new[] { dontDestroy }))
                foreach (var root in s.roots.ToArray())
                    foreach (var go in Tree(root, false))
                        if (go.name == name || name.Contains('/') && PathOf(go).EndsWith(name.TrimStart('/')) && (!name.StartsWith("/") || PathOf(go) == name.TrimStart('/')))
                            return go;
            return null;
        }

        static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- lifecycle messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return methodCache[(type, name)] = m;
            }
        }

        internal static object Send(MonoBehaviour mb, string name, object[] args)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            // A method that takes one parameter but gets no single argument is called with that
            // parameter type's default (0, false or null); Unity reports that the function needs a
            // parameter and doesn't call it.
            object[] a = ps.Length == 0 ? null : args != null && args.Length == 1 ? args : new[] { Default(ps[0].ParameterType) };
            try { return m.Invoke(mb, a); }
            catch (TargetInvocationException e) { Report(e.InnerException, mb); }
            catch (ArgumentException e) { Report(e, mb); }
            return null;
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        static void SendIfDefined(MonoBehaviour mb, string name, params object[] args)
        {
            if (mb.destroyed) return;
            var r = Send(mb, name, args.Length == 0 ? null : args);
            if (r is IEnumerator e && name == "Start") StartCoroutine(mb, e);
        }

        internal static void Report(Exception e, Object context)
        {
            Console.Error.WriteLine($"Exception in {context}: {e}");
            Application.Notify(e.ToString(), e.StackTrace, LogType.Exception);
        }

        static void Guard(Action a, Object context)
        {
            try { a(); } catch (Exception e) { Report(e, context); }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake", null); }
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (mb.enabled && !mb.enableNotified) { mb.enableNotified = true; Send(mb, "OnEnable", null); }
            if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.enableNotified) { mb.enableNotified = false; Send(mb, "OnDisable", null); }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (suspend > 0 || go.activeInHierarchy == was) return;
            if (was) Deactivate(go); else Activate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
            foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) { Sleep(mb); StopCoroutines(mb); }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || suspend > 0 || !mb.go.activeInHierarchy) return;
            if (mb.enabled) Wake(mb); else Sleep(mb);
        }

        static void RunStarts()
        {
            foreach (var mb in startQueue.ToArray())
            {
                if (mb.destroyed) { startQueue.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled) continue;
                startQueue.Remove(mb);
                mb.started = true;
                SendIfDefined(mb, "Start");
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, time + delay));

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= time).ToList();
            destroyQueue.RemoveAll(d => d.at <= time);
            foreach (var d in due) DestroyNow(d.obj);
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyTree(go); break;
                // Destroying a Transform here destroys its whole object tree; Unity refuses to
                // destroy a Transform component and logs an error that asks for the GameObject to
                // be destroyed instead.
                case Transform t: DestroyTree(t.gameObject); break;
                case Component c:
                    if (c is MonoBehaviour mb) { Sleep(mb); if (mb.awoken) Send(mb, "OnDestroy", null); StopCoroutines(mb); }
                    c.go.components.Remove(c);
                    c.destroyed = true;
                    break;
                // Any other object is only marked destroyed, so a ScriptableObject gets no
                // OnDisable or OnDestroy here, though Unity sends it both.
                default: obj.destroyed = true; break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            var tree = Tree(go, true).ToList();
            foreach (var g in tree) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Sleep(mb);
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) { if (mb.awoken) Send(mb, "OnDestroy", null); StopCoroutines(mb); }
            var t = go.transform;
            if (t.parentValue != null) t.parentValue.children.Remove(t);
            else go.sceneData?.roots.Remove(go);
            foreach (var g in tree) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) routines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e, c.owner); c.done = true; return; }
                if (!moved) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.frame = FrameCount;
                if (y is WaitForSeconds w) c.until = time + w.seconds;
                return;
            }
            c.done = true;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return time >= c.until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return c.frame < FrameCount;
            }
        }

        static void StepRoutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!Object.IsAlive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool ready;
                try { ready = Ready(c, endOfFrame); }
                catch (Exception e) { Report(e, c.owner); c.done = true; continue; }
                if (ready) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == owner) c.done = true;
        }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            foreach (var c in routines) if (c.owner == owner && c.root == e) c.done = true;
        }
        internal static void StopCoroutine(MonoBehaviour owner, string method)
        {
            foreach (var c in routines)
                if (c.owner == owner && c.root.GetType().Name.StartsWith("<" + method + ">")) c.done = true;
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in routines) if (c.owner == owner) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add(new Invocation { owner = owner, method = method, at = time + delay, rate = rate });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => i.owner == owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.at > time || !i.owner.gameObject.activeInHierarchy) continue;
                if (i.rate < 0) invokes.Remove(i); else i.at += Math.Max(i.rate, 0.001f);
                Send(i.owner, i.method, null);
            }
        }

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string key, int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((key, index, mode, op));
            return op;
        }

        // Loads the scenes asked for since the last frame (the player calls it once before its first frame).
        // Scenes loaded together all wake before each is reported loaded, in the order asked.
        public static void LoadPendingScenes()
        {
            var done = new List<(SceneData, LoadSceneMode)>();
            try { LoadPendingScenes(done); }
            finally { foreach (var (scene, mode) in done) Guard(() => SceneManager.Loaded(new Scene(scene), mode), null); }
        }

        static void LoadPendingScenes(List<(SceneData, LoadSceneMode)> done)
        {
            while (pendingLoads.Count > 0)
            {
                // Loads run first-asked first whatever the operation's priority, which Unity uses
                // to order pending asynchronous operations.
                var (key, index, mode, op) = pendingLoads[0];
                if (!op.allowSceneActivation) return;
                pendingLoads.RemoveAt(0);
                if (key == null) key = sceneTable.FirstOrDefault(e => e.Value.index == index).Key;
                if (key == null || !sceneTable.TryGetValue(key, out var entry))
                {
                    Debug.LogError($"Scene '{key ?? index.ToString()}' couldn't be loaded because it has not been added to the build settings");
                    op.isDoneValue = true;
                    continue;
                }
                if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
                var scene = new SceneData { name = key, buildIndex = entry.index, isLoaded = true, handle = ++sceneHandles };
                loaded.Add(scene);
                if (mode == LoadSceneMode.Single || active == null) active = scene;
                var roots = new List<GameObject>();
                suspend++;
                try
                {
                    foreach (var root in entry.roots) roots.Add(Build(root, null, scene));
                }
                finally { suspend--; }
                foreach (var r in roots) Activate(r);
                op.isDoneValue = true;
                done.Add((scene, mode));
            }
        }

        static GameObject Build(SceneObject o, Transform parent, SceneData scene)
        {
            var go = new GameObject(o.Component.Name, true, parent == null ? scene : null, false) { placeholder = true, sceneObject = true };
            if (parent != null) { go.placeholderDepth = parent.gameObject.placeholderDepth + 1; SetParent(go.transform, parent, false); }
            var c = AddComponent(go, o.Component);
            foreach (var child in o.Children) Build(child, go.transform, scene);
            o.Setup?.Invoke(c);
            return go;
        }

        internal static void Unload(SceneData s)
        {
            foreach (var root in s.roots.ToArray()) DestroyTree(root);
            s.isLoaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded.FirstOrDefault();
        }

        internal static SceneData LoadedScene(string key, int index = -2) =>
            loaded.FirstOrDefault(s => key != null ? s.name == key || s.name.EndsWith("/" + key) : s.buildIndex == index);

        // ---- placeholders ----

        internal static Transform PlaceholderChild(Transform parent, string name)
        {
            var go = new GameObject(name, true, null, parent.gameObject.asset)
            {
                placeholder = true,
                placeholderDepth = parent.gameObject.placeholderDepth + 1,
            };
            SetParent(go.transform, parent, false);
            return go.transform;
        }

        internal static Component FillIn(GameObject go, Type type) =>
            typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface ? AddComponent(go, type) : null;

        static void FillFields(Component comp, int depth)
        {
            foreach (var f in SerializedFields(comp.GetType()))
            {
                var t = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(t) && f.GetValue(comp) == null) f.SetValue(comp, Deserialized(t, 0));
                if (!typeof(Object).IsAssignableFrom(t) || !ReferenceEquals(f.GetValue(comp), null) || t.IsAbstract
                    || f.IsDefined(typeof(NoPlaceholderAttribute), false)) continue;
                // Unity leaves an unassigned Object field null. On a placeholder this fills it
                // instead, with a script of that type from the root, a fresh child object while
                // depth is below PlaceholderDepth, or a blank instance. Only abstract types and
                // fields marked NoPlaceholder stay null.
                Object value = null;
                // A field of the type of a script on the tree's root (the scene's controller, say)
                // refers to that script, as such a field does in a scene.
                var onRoot = typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Engine).Assembly
                    ? comp.transform.root.gameObject.components.FirstOrDefault(c => t.IsInstanceOfType(c) && c != comp) : null;
                if (onRoot != null) value = onRoot;
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    if (depth >= PlaceholderDepth) continue;
                    // Each sits in a panel of its own, as scene objects sit under the controller's
                    // canvas rather than on it, so a field's parent is never the controller itself.
                    var panel = PlaceholderChild(comp.transform, f.Name + "Panel");
                    panel.gameObject.placeholderDepth--;
                    var child = PlaceholderChild(panel, f.Name);
                    value = t == typeof(GameObject) ? (Object)child.gameObject : child.gameObject.GetComponent(t);
                }
                else value = Blank(t, f.Name);
                if (!ReferenceEquals(value, null)) f.SetValue(comp, value);
            }
        }

        // What Unity's deserializer leaves in a serialized field that holds no data: never null but
        // for Object references (an empty string, array or list, a new serializable class).
        static object Deserialized(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            // Objects nested more than eight levels down stay null here, while Unity's serializer
            // allows ten levels before it stops with a warning.
            if (t.IsValueType || t.IsAbstract || t.IsInterface || depth > 7) return null;
            object o;
            try { o = Activator.CreateInstance(t, true); } catch (MissingMethodException) { return null; }
            if (!(o is IList))
                foreach (var f in SerializedFields(t))
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(o) == null) f.SetValue(o, Deserialized(f.FieldType, depth + 1));
            return o;
        }

        internal static Object Blank(Type t, string name)
        {
            Object o = null;
            try
            {
                o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException) { }
            if (ReferenceEquals(o, null)) return o;
            o.name = name;
            // A blank asset's own data fields hold what the deserializer leaves (as a scene object's do).
            if (o is ScriptableObject)
                foreach (var f in SerializedFields(t))
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(o) == null) f.SetValue(o, Deserialized(f.FieldType, 0));
            return o;
        }

        internal static GameObject PlaceholderPrefab(string name) => new GameObject(name, true, null, true) { placeholder = true };

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.ShallowCopy();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            suspend++;
            try
            {
                root = CopyTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
                root.name = source.name + "(Clone)";
                if (parent != null) SetParent(root.transform, parent, worldStays);
                if (pose != null) { root.transform.position = pose.Value.pos; root.transform.rotation = pose.Value.rot; }
            }
            finally { suspend--; }
            Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.name, s.transform is RectTransform, null, false)
            {
                activeSelfValue = s.activeSelfValue, layer = s.layer, tag = s.tag,
                placeholder = s.placeholder, placeholderDepth = s.placeholderDepth,
            };
            map[s] = d;
            map[s.transform] = d.transform;
            d.transform.CopyPose(s.transform);
            foreach (var c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = d;
                d.components.Add(n);
                if (n is Behaviour nb) nb.enabled = ((Behaviour)c).enabled;
                if (n is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = n;
            }
            foreach (var child in s.transform.children)
            {
                var cd = CopyTree(child.gameObject, map);
                SetParent(cd.transform, d.transform, false);
            }
            return d;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                     && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                            list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition) return false;
            // List<List<T>>, arrays of arrays and [Serializable] library types such as Dictionary
            // all pass this test, though Unity serializes none of them.
            return t.IsValueType && t.Namespace == "UnityEngine" || t.IsSerializable;
        }

        // Unity's Instantiate serializes the original and deserializes the copy, so both hear of it.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null string, array, list or serializable-class value stays null in the copy,
                // whereas Unity's deserializer gives an empty string, array or list or a new
                // object, as Deserialized does for placeholders.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(CopyValue(e, map, depth));
                    return list;
            }
            var t = v.GetType();
            // Boxed structs are returned as they are, so an Object reference inside a serialized
            // struct still points into the original tree; Unity remaps such references to the copy
            // as well.
            if (t.IsValueType || depth > 7) return v;
            object inst;
            try { inst = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { inst = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, inst, map, depth + 1);
            return inst;
        }
    }
}
