/*
 * Checks the reactive helpers against the engine's frame loop: ReactiveVariable notification,
 * Observable.Timer and FromCoroutine, the countdown extensions on Transform, click subscriptions
 * tied to an owner with AddTo, and the long-press trigger. Recording collects what an observer
 * receives and rethrows errors, so a failing stream fails the test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Y3.Utils;
using Xunit;

namespace Tests.UniRxStandIn
{
    sealed class Recording<T> : IObserver<T>
    {
        public readonly List<T> Values = new List<T>();
        public bool Completed;
        public void OnNext(T value) => Values.Add(value);
        public void OnError(Exception error) => throw error;
        public void OnCompleted() => Completed = true;
    }

    public class UniRxTests
    {
        public UniRxTests() { Engine.Reset(); }

        [Fact]
        public void AReactiveVariableTellsItsValueThenOnlyChanges()
        {
            var v = new ReactiveVariable<int>(1);
            var seen = new List<int>();
            // Subscribing hands over the current value 1 at once. Setting a value equal to the
            // current one sends nothing, so the sets 1, 2, 2 add only 2. OldValue keeps the value
            // from before the last change.
            v.Subscribe(seen.Add);
            v.Value = 1;
            v.Value = 2;
            v.Value = 2;
            Assert.Equal(1, v.OldValue);
            // Forcing sends 2 again although the value is unchanged, which gives the third entry.
            v.SetValueAndForceNotify(2);
            Assert.Equal(new[] { 1, 2, 2 }, seen);
        }

        static IEnumerator Steps(List<string> log)
        {
            log.Add("start");
            yield return new WaitForSeconds(0.1f);
            // One extra frame after the wait, so the coroutine ends on a later frame than the 0.1
            // seconds alone would give.
            yield return null;
            log.Add("end");
        }

        [Fact]
        public void ATimerAndACoroutineEndOnTheFrameLoop()
        {
            var timer = new Recording<long>();
            Observable.Timer(TimeSpan.FromSeconds(0.1)).Subscribe(timer);
            var log = new List<string>();
            var routine = new Recording<Unit>();
            Observable.FromCoroutine(() => Steps(log)).Subscribe(routine);
            // The coroutine runs up to its first yield as soon as it is subscribed, before any
            // frame.
            Assert.Equal(new[] { "start" }, log);
            Engine.Frame();
            Assert.False(timer.Completed || routine.Completed);
            Assert.True(Engine.RunUntil(() => timer.Completed && routine.Completed, 2f));
            // The timer sends 0 once and then completes. The coroutine sends one Unit when it
            // ends.
            Assert.Equal(new[] { 0L }, timer.Values);
            Assert.Equal(new[] { "start", "end" }, log);
            Assert.Single(routine.Values);
        }

        [Fact]
        public void ACountdownTicksDownToZeroAndTellsItsEnd()
        {
            var t = new GameObject("timer").transform;
            var ticks = new List<double>();
            int finished = 0;
            t.OnCountdownAsObservable(0.1).Subscribe(x => ticks.Add(Math.Round(x.TotalSeconds, 2)));
            t.OnCountdownFinishAsObservable().Subscribe(_ => finished++);
            // Starting at 0.25 seconds with a 0.1 interval, the ticks fall 0.25, 0.15, 0.05 and
            // end at 0. They are rounded to two places so float drift can't break the match. The
            // extra 0.3 seconds show that no further tick or end arrives.
            t.StartCountdown(0.25);
            Assert.True(Engine.RunUntil(() => finished > 0, 2f));
            Engine.Run(0.3f);
            Assert.Equal(new[] { 0.25, 0.15, 0.05, 0 }, ticks);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void AClickSubscriptionEndsWithItsOwnerEvenOneThatNeverWoke()
        {
            var button = new GameObject("button").AddComponent<Button>();
            var owner = new GameObject("owner");
            var sleeper = new GameObject("sleeper");
            // The sleeper is never activated, so its components never wake, yet destroying it must
            // still end its subscription.
            sleeper.SetActive(false);
            int clicks = 0, sleeperClicks = 0;
            button.OnClickAsObservable().Subscribe(_ => clicks++).AddTo(owner);
            button.OnClickAsObservable().Subscribe(_ => sleeperClicks++).AddTo(sleeper);
            Assert.True(EventSystem.Click(button.gameObject));
            Assert.Equal((1, 1), (clicks, sleeperClicks));
            UnityEngine.Object.Destroy(owner);
            UnityEngine.Object.Destroy(sleeper);
            // Two frames let the deferred destroys take effect before the next click.
            Engine.Frame();
            Engine.Frame();
            EventSystem.Click(button.gameObject);
            Assert.Equal((1, 1), (clicks, sleeperClicks));
        }

        [Fact]
        public void ALongPressTellsTrueATapFalseAndADisabledTriggerNothing()
        {
            var target = new GameObject("thumb").AddComponent<Button>();
            var seen = new List<bool>();
            target.transform.OnLongPointerDownAsObservable().Subscribe(seen.Add);
            // A plain click is a tap and sends false. A pointer down with no up is held until the
            // trigger sends true, which the wait of up to 3 seconds allows for.
            EventSystem.Click(target.gameObject);
            var press = new PointerEventData(null);
            ExecuteEvents.Execute(target.gameObject, press, ExecuteEvents.pointerDownHandler);
            Assert.True(Engine.RunUntil(() => seen.Count == 2, 3f));
            EventSystem.Click(target.gameObject);
            // With the trigger component disabled, a click adds nothing.
            target.GetComponent<ObservableLongPointerDownTrigger>().enabled = false;
            EventSystem.Click(target.gameObject);
            Assert.Equal(new[] { false, true, false }, seen);
        }
    }
}
