/*
 * Checks the frame loop run by Engine against Unity's behaviour. It covers the order of
 * MonoBehaviour messages, deferred destruction and Unity's null for destroyed objects, activation,
 * coroutine waits, how Instantiate copies references, and scene loading with placeholder content
 * for scenes and prefabs. Recorder writes each message it receives into a shared log, which the
 * constructor clears. Holder has one private serialized reference, one public object and a list,
 * for the copy and placeholder checks. Waiter's coroutine waits 0.2 seconds and then waits for
 * gate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.UnityEngineStandIn
{
    public class Recorder : MonoBehaviour
    {
        public static readonly List<string> Log = new List<string>();
        void Awake() => Log.Add("Awake");
        void OnEnable() => Log.Add("OnEnable");
        void Start() => Log.Add("Start");
        void Update() => Log.Add("Update");
        void LateUpdate() => Log.Add("LateUpdate");
        void OnDisable() => Log.Add("OnDisable");
        void OnDestroy() => Log.Add("OnDestroy");
    }

    public class Holder : MonoBehaviour
    {
        [SerializeField] Transform inner;
        public GameObject outside;
        public List<Transform> list = new List<Transform>();
        public Transform Inner { get => inner; set => inner = value; }
    }

    public class Waiter : MonoBehaviour
    {
        public bool gate, passedSeconds, passedGate;
        public IEnumerator Run()
        {
            yield return new WaitForSeconds(0.2f);
            passedSeconds = true;
            yield return new WaitUntil(() => gate);
            passedGate = true;
        }
    }

    public class EngineTests
    {
        public EngineTests() { Engine.Reset(); Recorder.Log.Clear(); }

        [Fact]
        public void MessagesComeInUnityOrderAndADestroyedObjectIsNull()
        {
            var go = new GameObject("a");
            go.AddComponent<Recorder>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, Recorder.Log);
            Engine.Frame();
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate" }, Recorder.Log);
            Recorder.Log.Clear();
            Object.Destroy(go);
            // Destroy is deferred. The object stays alive for the rest of the frame and still gets
            // Update and LateUpdate on the next Frame, followed by OnDisable and OnDestroy. After
            // that it compares equal to null and converts to false, although the C# reference is
            // still held.
            Assert.True(go != null);
            Engine.Frame();
            Assert.Equal(new[] { "Update", "LateUpdate", "OnDisable", "OnDestroy" }, Recorder.Log);
            Assert.True(go == null);
            Assert.False(go);
        }

        [Fact]
        public void AnInactiveObjectWakesOnlyWhenActivated()
        {
            var go = new GameObject("b");
            // Components added to an inactive object get no messages, even across a frame, until
            // activation runs Awake and OnEnable at once.
            go.SetActive(false);
            go.AddComponent<Recorder>();
            Engine.Frame();
            Assert.Empty(Recorder.Log);
            go.SetActive(true);
            Assert.Equal(new[] { "Awake", "OnEnable" }, Recorder.Log);
        }

        [Fact]
        public void CoroutineWaitsForSecondsThenForItsCondition()
        {
            var w = new GameObject("w").AddComponent<Waiter>();
            w.StartCoroutine(w.Run());
            Engine.Frame();
            Assert.False(w.passedSeconds);
            Assert.True(Engine.RunUntil(() => w.passedSeconds, 2f));
            // After the seconds pass, another 0.1 seconds still leaves the coroutine blocked on
            // gate. Once gate is set, a single frame lets it through.
            Engine.Run(0.1f);
            Assert.False(w.passedGate);
            w.gate = true;
            Engine.Frame();
            Assert.True(w.passedGate);
        }

        [Fact]
        public void InstantiateCopiesTheTreeAndPointsInnerReferencesIntoTheCopy()
        {
            var outside = new GameObject("outside");
            var root = new GameObject("root");
            var child = new GameObject("child");
            child.transform.SetParent(root.transform);
            var h = root.AddComponent<Holder>();
            h.Inner = child.transform;
            h.outside = outside;
            h.list.Add(child.transform);

            // References inside the copied tree are pointed at the copy's objects. The list is a
            // new one, with its element pointed into the copy the same way. A reference to an
            // object outside the tree still points at the original.
            var copy = Object.Instantiate(h);
            Assert.Equal("root(Clone)", copy.name);
            Assert.NotSame(child.transform, copy.Inner);
            Assert.Same(copy.transform, copy.Inner.parent);
            Assert.Same(copy.Inner, copy.list[0]);
            Assert.NotSame(h.list, copy.list);
            Assert.Same(outside, copy.outside);
        }

        [Fact]
        public void SceneRootsGetPlaceholderFieldsAndAdditiveScenesComeAndGo()
        {
            Engine.AddScene("Main", 0, typeof(Holder));
            Engine.AddScene("App/Scenes/Extra", 1, typeof(Recorder));
            // Scene 0 is Main by its index. Its root Holder gets Inner filled with a Transform two
            // levels below it, outside set to an object named "outside", and the list left empty.
            SceneManager.LoadScene(0);
            Engine.Frame();
            var h = Object.FindObjectOfType<Holder>();
            Assert.NotNull(h.Inner);
            Assert.Same(h.transform, h.Inner.parent.parent);
            Assert.Equal("outside", h.outside.name);
            Assert.Empty(h.list);

            SceneManager.LoadScene("App/Scenes/Extra", LoadSceneMode.Additive);
            Engine.Frame();
            var r = Object.FindObjectOfType<Recorder>();
            Assert.Equal("App/Scenes/Extra", r.gameObject.scene.name);
            Assert.Equal(2, SceneManager.sceneCount);
            // Unloading an additive scene destroys its objects at once, with no frame in between,
            // and leaves Main loaded.
            Assert.True(SceneManager.UnloadScene("App/Scenes/Extra"));
            Assert.True(r == null);
            Assert.Equal("Main", h.gameObject.scene.name);
        }

        [Fact]
        public void APlaceholderPrefabFillsInTheComponentsAskedOf()
        {
            // Once instantiated, a prefab loaded by path yields the Holder asked of it, with Inner
            // filled, and a Panel/Button child. The text asset path asked for here returns null.
            var prefab = Resources.Load<GameObject>("Layouts/Prefabs/Missing");
            var copy = Object.Instantiate(prefab);
            var h = copy.GetComponent<Holder>();
            Assert.NotNull(h);
            Assert.NotNull(h.Inner);
            Assert.NotNull(copy.transform.Find("Panel/Button"));
            Assert.Null(Resources.Load<TextAsset>("Json/none"));
        }
    }
}
