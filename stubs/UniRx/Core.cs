// Stand-in for UniRx's core types over System.IObservable<T>/IObserver<T>: Unit, FrameCountType, Subject,
// ReactiveProperty, Subscribe and AddTo.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    public interface ISubject<T> : IObserver<T>, IObservable<T> { }

    // An observer from delegates that ignores everything after it stops (completed, failed or disposed).
    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> next;
        readonly Action<Exception> error;
        readonly Action completed;
        internal bool stopped;
        internal Observer(Action<T> next, Action<Exception> error, Action completed) { this.next = next; this.error = error; this.completed = completed; }
        public void OnNext(T value) { if (!stopped) next(value); }
        public void OnError(Exception e) { if (stopped) return; stopped = true; error(e); }
        public void OnCompleted() { if (stopped) return; stopped = true; completed?.Invoke(); }
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        internal AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer) ?? Disposable.Empty;
    }

    // Runs its action once on the first Dispose; Set hands it an inner disposable (disposed at once if
    // the holder already was).
    sealed class Disposable : IDisposable
    {
        public static IDisposable Empty => new Disposable(null);
        Action action;
        IDisposable inner;
        bool disposed;
        internal Disposable(Action action) { this.action = action; }
        internal void Set(IDisposable d) { if (disposed) d?.Dispose(); else inner = d; }
        public bool IsDisposed => disposed;
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var a = action; action = null;
            inner?.Dispose(); inner = null;
            a?.Invoke();
        }
    }

    public class Subject<T> : ISubject<T>, IDisposable
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped, disposed;
        Exception error;

        public bool HasObservers => observers.Count > 0;

        public void OnNext(T value)
        {
            if (disposed) throw new ObjectDisposedException(nameof(Subject<T>));
            if (stopped) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public void OnError(Exception e)
        {
            if (disposed) throw new ObjectDisposedException(nameof(Subject<T>));
            if (stopped) return;
            stopped = true; error = e;
            var os = observers.ToArray(); observers.Clear();
            foreach (var o in os) o.OnError(e);
        }

        public void OnCompleted()
        {
            if (disposed) throw new ObjectDisposedException(nameof(Subject<T>));
            if (stopped) return;
            stopped = true;
            var os = observers.ToArray(); observers.Clear();
            foreach (var o in os) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // A null observer is accepted here and fails only when a value is sent; UniRx's
            // Subject throws ArgumentNullException at Subscribe.
            if (disposed) throw new ObjectDisposedException(nameof(Subject<T>));
            if (stopped)
            {
                if (error != null) observer.OnError(error); else observer.OnCompleted();
                return Disposable.Empty;
            }
            observers.Add(observer);
            return new Disposable(() => observers.Remove(observer));
        }

        public void Dispose() { disposed = true; observers.Clear(); }
    }

    // A value that tells its subscribers its current value at once, then each change (SetValueAndForceNotify
    // tells even an equal value); Dispose completes them.
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;
        T value;
        Subject<T> publisher;
        bool disposed;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set { if (!comparer.Equals(this.value, value)) SetValueAndForceNotify(value); }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            if (!disposed) publisher?.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (disposed) { observer.OnCompleted(); return Disposable.Empty; }
            var d = (publisher ??= new Subject<T>()).Subscribe(observer);
            observer.OnNext(value);
            return d;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            publisher?.OnCompleted();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    public static class ObservableExtensions
    {
        /// <summary>
        /// The stub only has overloads that take onNext; UniRx also has Subscribe overloads with
        /// onError and onCompleted handlers.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source) => source.Subscribe(_ => { });

        // An error that reaches a subscription without a handler is thrown, as UniRx does.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            var observer = new Observer<T>(onNext, e => ExceptionDispatchInfo.Capture(e).Throw(), null);
            var d = new Disposable(() => observer.stopped = true);
            d.Set(source.Subscribe(observer));
            return d;
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            // The stub makes no null checks, so a null container fails inside Add and a null
            // disposable is stored; UniRx throws ArgumentNullException for either.
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the GameObject is destroyed; at once when it already is.
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            ObservableDestroyTrigger.Of(gameObject).Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable =>
            disposable.AddTo(gameObjectComponent == null ? null : gameObjectComponent.gameObject);
    }
}
