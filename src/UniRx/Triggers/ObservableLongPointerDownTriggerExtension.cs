/*
 * Gives any Transform an observable of long-press state by attaching or reusing an
 * ObservableLongPointerDownTrigger component; a null Transform yields an empty stream that
 * completes at once.
 */
using UnityEngine;
using System;
using Y3.Utils;


namespace UniRx.Triggers
{
    public static class ObservableLongPointerDownTriggerExtension
    {
        public static IObservable<bool> OnLongPointerDownAsObservable(this Transform gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Empty<bool>();
            }

            return gameObject.GetOrAddComponent<ObservableLongPointerDownTrigger>().OnLongPointerDownAsObservable();
        }

    }
}
