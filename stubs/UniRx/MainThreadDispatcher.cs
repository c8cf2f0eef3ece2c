// Stand-in for UniRx's MainThreadDispatcher: a hidden MonoBehaviour, kept across scene loads, that steps
// UniRx's frame-driven work on the Unity stand-in's frame loop (in Update, LateUpdate and at the end of
// the frame) and runs its coroutines. Engine.Reset() destroys it with everything else; the next use
// makes a new one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    enum Phase { Update, LateUpdate, EndOfFrame }

    sealed class MainThreadDispatcher : MonoBehaviour
    {
        sealed class Step : IDisposable
        {
            internal Func<bool> next;
            internal int from;
            public void Dispose() => next = null;
        }

        static MainThreadDispatcher instance;
        readonly List<Step>[] steps = { new List<Step>(), new List<Step>(), new List<Step>() };

        static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher") { hideFlags = HideFlags.HideAndDontSave };
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        internal static Phase PhaseOf(FrameCountType type) => type == FrameCountType.EndOfFrame ? Phase.EndOfFrame : Phase.Update;

        // Calls next once a frame in the phase until it returns false or the handle is disposed: from the
        // next frame on in Update and LateUpdate, from the end of this frame on at EndOfFrame. The stand-in
        // has no physics step, so FixedUpdate work steps in Update, once a frame.
        internal static IDisposable Every(Phase phase, Func<bool> next)
        {
            var s = new Step { next = next, from = Time.frameCount + (phase == Phase.EndOfFrame ? 0 : 1) };
            Instance.steps[(int)phase].Add(s);
            return s;
        }

        // Calls action once, after the given number of frames (at least the next frame outside EndOfFrame).
        internal static IDisposable AfterFrames(int frames, Phase phase, Action action)
        {
            int due = Time.frameCount + frames;
            return Every(phase, () => { if (Time.frameCount < due) return true; action(); return false; });
        }

        internal static Coroutine StartRoutine(IEnumerator routine) => Instance.StartCoroutine(routine);

        internal static void StopRoutine(Coroutine routine)
        {
            if (instance != null && routine != null) instance.StopCoroutine(routine);
        }

        void Awake() => StartCoroutine(EndOfFrames());

        IEnumerator EndOfFrames()
        {
            var wait = new WaitForEndOfFrame();
            while (true) { yield return wait; Run(Phase.EndOfFrame); }
        }

        void Update() => Run(Phase.Update);
        void LateUpdate() => Run(Phase.LateUpdate);

        void Run(Phase phase)
        {
            var list = steps[(int)phase];
            int frame = Time.frameCount;
            foreach (var s in list.ToArray())
            {
                if (s.next == null || s.from > frame) continue;
                try { if (!s.next()) s.next = null; }
                catch (Exception e) { s.next = null; Debug.LogException(e); }
            }
            list.RemoveAll(s => s.next == null);
        }
    }
}
