// Stand-in for UnityEngine.GameObject: components, the active state and the scene an object lies in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal SceneData sceneData;
        // Objects the stand-in made for missing scene content or prefabs: GetComponent and Find fill them in.
        internal bool placeholder;
        internal int placeholderDepth;
        // An object of the scene table: its components are the ones the table names, so GetComponent
        // and Find don't fill it in.
        internal bool sceneObject;
        internal bool FillsIn => placeholder && !sceneObject;
        // A prefab asset: it lies in no scene and gets no messages until instantiated.
        internal bool asset;

        public GameObject() : this(null) { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name ?? "New Game Object";
            Engine.Register(this, typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect, SceneData scene, bool asset)
        {
            this.name = name;
            this.asset = asset;
            Engine.Register(this, rect ? typeof(RectTransform) : typeof(Transform), scene);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Compares the strings only, with no check that the tag is defined, unlike Unity, which
        /// reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && !asset && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActiveChanged(this, was);
        }

        public static GameObject Find(string name) => Engine.Find(name);

        public Component AddComponent(Type type) => Engine.AddComponent(this, type);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // When nothing matches, Unity returns null, but this stub asks Engine.FillIn for a
            // component whenever FillsIn holds.
            return FillsIn ? Engine.FillIn(this, type) : null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in Engine.Tree(this, includeInactive))
                foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return FillsIn && (includeInactive || activeInHierarchy) ? Engine.FillIn(this, type) : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Engine.Tree(this, includeInactive).SelectMany(g => g.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Engine.Tree(this, includeInactive).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            // Searches every ancestor whatever its active state, unlike Unity, whose
            // GetComponentInParent skips inactive objects by default.
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.components.OfType<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) Engine.Send(mb, methodName, value == null ? null : new[] { value });
        }
    }
}
