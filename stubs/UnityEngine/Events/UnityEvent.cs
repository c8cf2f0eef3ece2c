// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with persistent (Inspector-wired) calls
// and runtime listeners, and for the editor's UnityEventTools that wires persistent calls (the player's content
// does the Inspector's part). Persistent calls are serialized: Instantiate's copy has them, aimed at the copy's
// own objects; listeners added at run time are not, so the copy starts with none, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A persistent call: a method (by name) of an object, given the event's arguments.
    [Serializable]
    class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;

        internal void Invoke(Type[] types, object[] args)
        {
            // A call whose target is gone does nothing.
            if (!Object.IsAlive(m_Target)) return;
            for (var t = m_Target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                if (m != null) { m.Invoke(m_Target, args); return; }
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> listeners = new List<Delegate>();
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void Add(Delegate d) { if (d != null) listeners.Add(d); }
        internal void Remove(Delegate d) => listeners.RemoveAll(x => x.Equals(d));
        internal void AddPersistent(Delegate d) =>
            m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)d.Target, m_MethodName = d.Method.Name });
        // A copy, so a listener may add or remove listeners while the event runs.
        internal Delegate[] Calls => listeners.ToArray();
        // The persistent calls first, then the runtime listeners, as Unity calls them.
        internal Delegate[] Prepare(Type[] types, object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(types, args);
            return Calls;
        }
        public void RemoveAllListeners() => listeners.Clear();
        public int GetPersistentEventCount() => m_PersistentCalls.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Prepare(Type.EmptyTypes, null)) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Prepare(new[] { typeof(T0) }, new object[] { arg0 })) a(arg0); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // The Inspector's wiring of a handler: a persistent call to the delegate's method on its target (an Object).
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistent(call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.AddPersistent(call);
    }
}
