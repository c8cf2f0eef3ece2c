/*
 * Runs a countdown on a GameObject and publishes the remaining time as TimeSpan values. The
 * extension methods attach or reuse one ObservableCountdownTimer per object. The interval set by
 * OnCountdownAsObservable applies to countdowns started afterwards. StartCountdown stops any
 * running ticks, emits the start value on the next frame, then emits one value per interval. The
 * finish stream is derived from the same subject and fires whenever a zero value passes through.
 */
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Y3.Utils
{
    public static class ObservableCountdownTimerExtension
    {

        public static IObservable<TimeSpan> OnCountdownAsObservable(this Transform gameObject, double intervalInSeconds = 1.0f)
        {
            // A zero or negative interval yields an empty stream and leaves the component
            // untouched, so no Interval with a non-positive period is created.
            if (gameObject == null || intervalInSeconds <= .0f)
            {
                return Observable.Empty<TimeSpan>();
            }

            return gameObject.GetOrAddComponent<ObservableCountdownTimer>().AsObservable(intervalInSeconds);
        }

        public static IObservable<Unit> OnCountdownFinishAsObservable(this Transform gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Empty<Unit>();
            }

            return gameObject.GetOrAddComponent<ObservableCountdownTimer>().TimerFinishAsObservable();
        }

        public static void StartCountdown(this Transform gameObject, double startingTimeInSeconds)
        {
            if (gameObject == null)
            {
                return;
            }

            gameObject.GetOrAddComponent<ObservableCountdownTimer>().StarCountdown(startingTimeInSeconds);
        }
    }

    public class ObservableCountdownTimer : UniRx.Triggers.ObservableTriggerBase
    {

        Subject<TimeSpan> updateObserver = new Subject<TimeSpan>();
        TimeSpan startVal;
        TimeSpan currentVal;
        List<IDisposable> disposable = new List<IDisposable>();
        /// <summary>
        /// Defaults to one second. Every subscriber shares it, so the last AsObservable call sets
        /// the step for the next StarCountdown.
        /// </summary>
        TimeSpan intervalSpan = TimeSpan.FromSeconds(1);
        
        public IObservable<TimeSpan> AsObservable(double intervalInSeconds)
        {
            intervalSpan = TimeSpan.FromSeconds(intervalInSeconds);
            return updateObserver.AsObservable();
        }

        public void StarCountdown(double value)
        {
            // Disposes earlier tick subscriptions so ticks from a previous countdown stop before
            // the new one begins.
            RaiseOnCompletedOnDestroy();

            startVal = currentVal = TimeSpan.FromSeconds(value);

            Observable.NextFrame().Subscribe(_ => {
                updateObserver.OnNext(currentVal);
            });

            // TakeWhile checks the value before each tick, so the tick after reaching zero ends
            // the subscription. Starting at 2.5s with a 1s step emits 2.5 on the next frame, then
            // 1.5, 0.5 and a clamped 0.
            Observable.Interval(intervalSpan).TakeWhile(cnt => currentVal.TotalSeconds > 0)
                .Subscribe(x =>
        {
            TimeSpan tmp = currentVal.Subtract(intervalSpan);
            if (tmp.TotalSeconds < 0)
            {
                currentVal = TimeSpan.FromSeconds(0f);
            }
            else {
                currentVal = tmp;
            }

            updateObserver.OnNext(currentVal);
        }).AddTo(disposable);
        }

        /// <summary>
        /// Restores the start value and emits it. It does not restart ticking if the interval
        /// stream already ended at zero.
        /// </summary>
        public void Reset()
        {
            currentVal = startVal;
            updateObserver.OnNext(currentVal);
        }

        public IObservable<Unit> TimerFinishAsObservable()
        {
            // Emits for every zero value, so StartCountdown(0) or a Reset with a zero start also
            // fires it.
            return updateObserver.AsObservable().Where(arg => { return Math.Abs(arg.TotalSeconds) <= .0d; }).AsUnitObservable();
        }

        /// <summary>
        /// Only disposes the tick subscriptions and never completes updateObserver. It runs on
        /// destroy and at the start of each StarCountdown.
        /// </summary>
        protected override void RaiseOnCompletedOnDestroy()
        {
            foreach (var d in disposable)
            {
                d.Dispose();
            }
        }
    }
}
