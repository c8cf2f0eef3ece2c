// Stand-in for UniRx.Triggers: components that turn a GameObject's messages (OnDestroy, Update, fixed
// steps, RectTransform size changes) into observables, and the extensions that add them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        void OnDestroy() => RaiseOnCompletedOnDestroy();

        protected abstract void RaiseOnCompletedOnDestroy();
    }

    // Tells its GameObject's destruction and disposes what was added to it (AddTo).
    [DisallowMultipleComponent]
    sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        bool woke, watched, raised;
        Subject<Unit> onDestroy;
        List<IDisposable> disposables;

        void Awake() => woke = true;
        void OnDestroy() => Raise();

        internal static ObservableDestroyTrigger Of(GameObject go)
        {
            var t = go.GetComponent<ObservableDestroyTrigger>();
            if (t == null) t = go.AddComponent<ObservableDestroyTrigger>();
            // An object that never woke gets no OnDestroy: watch it until it wakes or is gone.
            if (!t.woke && !t.watched)
            {
                t.watched = true;
                MainThreadDispatcher.Every(Phase.EndOfFrame, () =>
                {
                    if (t.woke) return false;
                    if (go != null) return true;
                    t.Raise();
                    return false;
                });
            }
            return t;
        }

        internal static IObservable<Unit> Signal(GameObject go) => go == null ? Observable.Return(Unit.Default) : Of(go).OnDestroyAsObservable();

        internal IObservable<Unit> OnDestroyAsObservable() => raised ? Observable.Return(Unit.Default) : onDestroy ??= new Subject<Unit>();

        internal void Add(IDisposable d)
        {
            if (raised) d.Dispose();
            else (disposables ??= new List<IDisposable>()).Add(d);
        }

        void Raise()
        {
            if (raised) return;
            raised = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
            if (disposables != null) foreach (var d in disposables.ToArray()) d.Dispose();
        }
    }

    sealed class ObservableUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> update;
        void Update() => update?.OnNext(Unit.Default);
        internal IObservable<Unit> UpdateAsObservable() => update ??= new Subject<Unit>();
        protected override void RaiseOnCompletedOnDestroy() => update?.OnCompleted();
    }

    // The stand-in's loop has no physics step: the fixed step comes once a frame, with Update.
    sealed class ObservableFixedUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> fixedUpdate;
        void Update() => fixedUpdate?.OnNext(Unit.Default);
        internal IObservable<Unit> FixedUpdateAsObservable() => fixedUpdate ??= new Subject<Unit>();
        protected override void RaiseOnCompletedOnDestroy() => fixedUpdate?.OnCompleted();
    }

    // The stand-in has no layout pass to send OnRectTransformDimensionsChange, so the trigger looks at
    // its RectTransform's size once a frame and tells each change.
    sealed class ObservableRectTransformTrigger : ObservableTriggerBase
    {
        Subject<Unit> changed;
        Vector2? size;

        void LateUpdate()
        {
            var now = (transform as RectTransform)?.rect.size;
            if (size != null && now != size) changed?.OnNext(Unit.Default);
            size = now;
        }

        internal IObservable<Unit> OnRectTransformDimensionsChangeAsObservable() => changed ??= new Subject<Unit>();
        protected override void RaiseOnCompletedOnDestroy() => changed?.OnCompleted();
    }

    public static class ObservableTriggerExtensions
    {
        static T Trigger<T>(Component c) where T : Component
        {
            var t = c.GetComponent<T>();
            return t != null ? t : c.gameObject.AddComponent<T>();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component) =>
            ObservableDestroyTrigger.Signal(component == null ? null : component.gameObject);

        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            component == null ? Observable.Empty<Unit>() : Trigger<ObservableUpdateTrigger>(component).UpdateAsObservable();

        public static IObservable<Unit> FixedUpdateAsObservable(this Component component) =>
            component == null ? Observable.Empty<Unit>() : Trigger<ObservableFixedUpdateTrigger>(component).FixedUpdateAsObservable();

        public static IObservable<Unit> OnRectTransformDimensionsChangeAsObservable(this Component component) =>
            component == null ? Observable.Empty<Unit>() : Trigger<ObservableRectTransformTrigger>(component).OnRectTransformDimensionsChangeAsObservable();
    }
}
