// Stand-in for UniRx's Observable: the factories and operators the game calls. Time- and frame-based
// ones run on the Unity stand-in's frame loop through MainThreadDispatcher: time is Time.time (scaled,
// as UniRx's main-thread scheduler), and work scheduled in a frame starts from the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
    public static class Observable
    {
        static IObservable<T> Make<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        // Subscribes observer to source through a holder that the observer's own callbacks may dispose
        // (to stop early), even while source is still subscribing.
        static IDisposable Link<T>(IObservable<T> source, Func<Disposable, IObserver<T>> observer)
        {
            var d = new Disposable(null);
            d.Set(source.Subscribe(observer(d)));
            return d;
        }

        static IObserver<T> On<T, TR>(IObserver<TR> down, Action<T> next) => new Observer<T>(next, down.OnError, down.OnCompleted);

        // ---- factories ----

        public static IObservable<T> Empty<T>() => Make<T>(o => { o.OnCompleted(); return null; });

        public static IObservable<T> Return<T>(T value) => Make<T>(o => { o.OnNext(value); o.OnCompleted(); return null; });

        // Runs action on a worker thread and tells Unit there.
        public static IObservable<Unit> Start(Action action) => Make<Unit>(o =>
        {
            Task.Run(() =>
            {
                // An exception from action is only logged, so the observer gets neither OnError
                // nor OnCompleted; UniRx's Start passes the exception to OnError.
                try { action(); o.OnNext(Unit.Default); o.OnCompleted(); }
                catch (Exception e) { Debug.LogException(e); }
            });
            return null;
        });

        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion,
            Action<TDelegate> addHandler, Action<TDelegate> removeHandler) => Make<TEventArgs>(o =>
        {
            var handler = conversion(o.OnNext);
            addHandler(handler);
            return new Disposable(() => removeHandler(handler));
        });

        public static IObservable<long> Timer(TimeSpan dueTime) => Make<long>(o =>
        {
            float due = Time.time + (float)dueTime.TotalSeconds;
            return MainThreadDispatcher.Every(Phase.Update, () =>
            {
                if (Time.time < due) return true;
                o.OnNext(0L); o.OnCompleted();
                return false;
            });
        });

        public static IObservable<long> Interval(TimeSpan period) => Make<long>(o =>
        {
            float step = (float)period.TotalSeconds, next = Time.time + step;
            long n = 0;
            return MainThreadDispatcher.Every(Phase.Update, () =>
            {
                if (Time.time >= next) { next += step; o.OnNext(n++); }
                return true;
            });
        });

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Make<long>(o => MainThreadDispatcher.AfterFrames(dueTimeFrameCount, MainThreadDispatcher.PhaseOf(frameCountType), () => { o.OnNext(0L); o.OnCompleted(); }));

        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update) => Make<long>(o =>
        {
            int count = 0; long n = 0;
            return MainThreadDispatcher.Every(MainThreadDispatcher.PhaseOf(frameCountType), () =>
            {
                if (++count >= intervalFrameCount) { count = 0; o.OnNext(n++); }
                return true;
            });
        });

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) =>
            Make<Unit>(o => MainThreadDispatcher.AfterFrames(1, MainThreadDispatcher.PhaseOf(frameCountType), () => { o.OnNext(Unit.Default); o.OnCompleted(); }));

        public static IObservable<long> EveryUpdate() => EveryFrame(Phase.Update);
        public static IObservable<long> EveryLateUpdate() => EveryFrame(Phase.LateUpdate);

        static IObservable<long> EveryFrame(Phase phase) => Make<long>(o =>
        {
            long n = 0;
            return MainThreadDispatcher.Every(phase, () => { o.OnNext(n++); return true; });
        });

        // Runs the coroutine on the dispatcher (with every yield instruction the stand-in honours) and
        // tells Unit when it ends; disposing stops it.
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) =>
            Make<Unit>(o => RunRoutine(coroutine(), o, null));

        /// <summary>
        /// The stub ignores publishEveryYield and frameCountType: the body runs as an ordinary
        /// routine on the dispatcher and sends Unit once at its end. UniRx sends Unit on every
        /// yield when publishEveryYield is true, and it runs the body on the micro-coroutine loop
        /// of the chosen frame type.
        /// </summary>
        public static IObservable<Unit> FromMicroCoroutine(Func<CancellationToken, IEnumerator> coroutine, bool publishEveryYield = false,
            FrameCountType frameCountType = FrameCountType.Update) => Make<Unit>(o =>
        {
            var cancel = new CancellationTokenSource();
            return RunRoutine(coroutine(cancel.Token), o, cancel);
        });

        static IDisposable RunRoutine(IEnumerator body, IObserver<Unit> o, CancellationTokenSource cancel)
        {
            var routine = MainThreadDispatcher.StartRoutine(Wrap(body, o));
            return new Disposable(() => { cancel?.Cancel(); MainThreadDispatcher.StopRoutine(routine); });
        }

        static IEnumerator Wrap(IEnumerator body, IObserver<Unit> o)
        {
            yield return body;
            o.OnNext(Unit.Default);
            o.OnCompleted();
        }

        // ---- combining ----

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Make<T>(o =>
        {
            var all = new[] { first }.Concat(seconds).ToArray();
            int left = all.Length;
            var subs = all.Select(s => s.Subscribe(new Observer<T>(o.OnNext, o.OnError, () => { if (--left == 0) o.OnCompleted(); }))).ToList();
            return new Disposable(() => subs.ForEach(s => s.Dispose()));
        });

        // Tells selector(left, right) once both have told a value, then on each new value of either.
        public static IObservable<TR> CombineLatest<TL, TRi, TR>(this IObservable<TL> left, IObservable<TRi> right, Func<TL, TRi, TR> selector) => Make<TR>(o =>
        {
            TL l = default; TRi r = default;
            bool hasL = false, hasR = false; int done = 0;
            Action completed = () => { if (++done == 2) o.OnCompleted(); };
            var a = left.Subscribe(new Observer<TL>(x => { l = x; hasL = true; if (hasR) o.OnNext(selector(l, r)); }, o.OnError, completed));
            var b = right.Subscribe(new Observer<TRi>(x => { r = x; hasR = true; if (hasL) o.OnNext(selector(l, r)); }, o.OnError, completed));
            return new Disposable(() => { a.Dispose(); b.Dispose(); });
        });

        // Pairs the n-th values of both; ends when one side has ended and its values are used up.
        public static IObservable<TR> Zip<TL, TRi, TR>(this IObservable<TL> left, IObservable<TRi> right, Func<TL, TRi, TR> selector) => Make<TR>(o =>
        {
            var ql = new Queue<TL>(); var qr = new Queue<TRi>();
            bool endL = false, endR = false;
            Action pump = () =>
            {
                while (ql.Count > 0 && qr.Count > 0) o.OnNext(selector(ql.Dequeue(), qr.Dequeue()));
                if (endL && ql.Count == 0 || endR && qr.Count == 0) o.OnCompleted();
            };
            var a = left.Subscribe(new Observer<TL>(x => { ql.Enqueue(x); pump(); }, o.OnError, () => { endL = true; pump(); }));
            var b = right.Subscribe(new Observer<TRi>(x => { qr.Enqueue(x); pump(); }, o.OnError, () => { endR = true; pump(); }));
            return new Disposable(() => { a.Dispose(); b.Dispose(); });
        });

        // Tells the last value of each source, in order, once all have ended.
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) => Make<T[]>(o =>
        {
            var values = new T[sources.Length];
            int left = sources.Length;
            if (left == 0) { o.OnNext(values); o.OnCompleted(); return null; }
            var subs = sources.Select((s, i) => s.Subscribe(new Observer<T>(x => values[i] = x, o.OnError,
                () => { if (--left == 0) { o.OnNext(values); o.OnCompleted(); } }))).ToList();
            return new Disposable(() => subs.ForEach(s => s.Dispose()));
        });

        // Waits for source to end, then follows selector(its last value); ends at once if it told none.
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Make<TR>(o =>
        {
            T last = default; bool seen = false;
            var next = new Disposable(null);
            var first = source.Subscribe(new Observer<T>(x => { last = x; seen = true; }, o.OnError,
                () => { if (seen) next.Set(selector(last).Subscribe(o)); else o.OnCompleted(); }));
            return new Disposable(() => { first.Dispose(); next.Dispose(); });
        });

        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other) => source.ContinueWith(_ => other);

        // ---- filtering and projection ----

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Make<T>(o => source.Subscribe(o));

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => source.Select(_ => Unit.Default);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Make<T>(o => source.Subscribe(On<T, T>(o, x => { if (predicate(x)) o.OnNext(x); })));

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) =>
            Make<TR>(o => source.Subscribe(On<T, TR>(o, x => o.OnNext(selector(x)))));

        public static IObservable<TR> Cast<T, TR>(this IObservable<T> source) => source.Select(x => (TR)(object)x);

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) =>
            Make<T>(o => source.Subscribe(On<T, T>(o, x => { onNext(x); o.OnNext(x); })));

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Make<T>(o =>
        {
            var cmp = EqualityComparer<T>.Default;
            T last = default; bool has = false;
            return source.Subscribe(On<T, T>(o, x => { if (has && cmp.Equals(last, x)) return; has = true; last = x; o.OnNext(x); }));
        });

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Make<IList<T>>(o =>
        {
            var list = new List<T>();
            return source.Subscribe(new Observer<T>(x =>
            {
                list.Add(x);
                if (list.Count < count) return;
                var full = list; list = new List<T>();
                o.OnNext(full);
            }, o.OnError, () => { if (list.Count > 0) o.OnNext(list); o.OnCompleted(); }));
        });

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Make<T>(o =>
        {
            int left = count;
            if (left <= 0) { o.OnCompleted(); return null; }
            return Link(source, d => On<T, T>(o, x =>
            {
                if (left <= 0) return;
                left--;
                o.OnNext(x);
                if (left == 0) { o.OnCompleted(); d.Dispose(); }
            }));
        });

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Make<T>(o => Link(source, d => On<T, T>(o, x =>
            {
                if (d.IsDisposed) return;
                if (predicate(x)) o.OnNext(x);
                else { o.OnCompleted(); d.Dispose(); }
            })));

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Make<T>(o =>
        {
            bool open = false;
            return source.Subscribe(On<T, T>(o, x =>
            {
                if (!open && predicate(x)) return;
                open = true;
                o.OnNext(x);
            }));
        });

        // Ends when the GameObject is destroyed.
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) => Make<T>(o =>
        {
            var d = new Disposable(null);
            var end = ObservableDestroyTrigger.Signal(target).Subscribe(_ => { o.OnCompleted(); d.Dispose(); });
            if (!d.IsDisposed) d.Set(source.Subscribe(o));
            return new Disposable(() => { end.Dispose(); d.Dispose(); });
        });

        // Subscribes again each time source ends, as long as it told a value since the last subscription.
        public static IObservable<T> RepeatSafe<T>(this IObservable<T> source) => Make<T>(o =>
        {
            var current = new Disposable(null);
            bool stopped = false;
            void Next()
            {
                bool told = false;
                var d = new Disposable(null);
                current = d;
                d.Set(source.Subscribe(new Observer<T>(x => { told = true; o.OnNext(x); }, o.OnError, () =>
                {
                    if (stopped) return;
                    if (told) Next(); else o.OnCompleted();
                })));
            }
            Next();
            return new Disposable(() => { stopped = true; current.Dispose(); });
        });

        // ---- time and frames ----

        // Tells a value, then ignores the values that come within dueTime of it.
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) => Make<T>(o =>
        {
            float open = float.MinValue;
            return source.Subscribe(On<T, T>(o, x =>
            {
                if (Time.time < open) return;
                open = Time.time + (float)dueTime.TotalSeconds;
                o.OnNext(x);
            }));
        });

        // Tells a value, then ignores the values of the next frameCount frames.
        public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) => Make<T>(o =>
        {
            bool closed = false;
            var gate = new Disposable(null);
            var sub = source.Subscribe(On<T, T>(o, x =>
            {
                if (closed) return;
                closed = true;
                o.OnNext(x);
                gate = new Disposable(null);
                gate.Set(MainThreadDispatcher.AfterFrames(frameCount, MainThreadDispatcher.PhaseOf(frameCountType), () => closed = false));
            }));
            return new Disposable(() => { sub.Dispose(); gate.Dispose(); });
        });

        // Tells the latest value once frameCount frames pass without a new one.
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) => Make<T>(o =>
        {
            IDisposable pending = null;
            T latest = default; bool has = false;
            var sub = source.Subscribe(new Observer<T>(x =>
            {
                latest = x; has = true;
                pending?.Dispose();
                pending = MainThreadDispatcher.AfterFrames(frameCount, MainThreadDispatcher.PhaseOf(frameCountType), () => { has = false; o.OnNext(latest); });
            }, o.OnError, () => { pending?.Dispose(); if (has) o.OnNext(latest); o.OnCompleted(); }));
            return new Disposable(() => { sub.Dispose(); pending?.Dispose(); });
        });

        // Tells each value frameCount frames later (at the end of this frame for 0 at EndOfFrame).
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) => Make<T>(o =>
        {
            var pending = new List<IDisposable>();
            bool ended = false;
            var sub = source.Subscribe(new Observer<T>(x =>
            {
                IDisposable p = null;
                p = MainThreadDispatcher.AfterFrames(frameCount, MainThreadDispatcher.PhaseOf(frameCountType), () =>
                {
                    pending.Remove(p);
                    o.OnNext(x);
                    if (ended && pending.Count == 0) o.OnCompleted();
                });
                pending.Add(p);
            }, o.OnError, () => { ended = true; if (pending.Count == 0) o.OnCompleted(); }));
            return new Disposable(() => { sub.Dispose(); pending.ForEach(p => p.Dispose()); });
        });

        // Tells the selected value at once, then each change, checked once a frame; ends when a Unity
        // source is destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector,
            FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false) where TSource : class => Make<TProperty>(o =>
        {
            // A source that is not a UnityEngine.Object is held by a strong reference here, so its
            // stream never ends; UniRx holds such a source by weak reference and completes once it
            // has been collected.
            var unity = source as UnityEngine.Object;
            bool isUnity = !ReferenceEquals(unity, null);
            var cmp = EqualityComparer<TProperty>.Default;
            var last = propertySelector(source);
            o.OnNext(last);
            return MainThreadDispatcher.Every(MainThreadDispatcher.PhaseOf(frameCountType), () =>
            {
                // The stub ignores fastDestroyCheck, so a destroyed object is noticed only at the
                // next per-frame check; in UniRx, setting it also ends the stream from the
                // object's OnDestroy.
                if (isUnity && unity == null) { o.OnCompleted(); return false; }
                var v = propertySelector(source);
                if (!cmp.Equals(v, last)) { last = v; o.OnNext(v); }
                return true;
            });
        });
    }
}
