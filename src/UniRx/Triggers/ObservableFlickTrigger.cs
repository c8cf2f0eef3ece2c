/*
 * Turns a drag on a UI object into a flick stream. OnBeginDrag records a deadline. OnEndDrag, if
 * the drag ended by that deadline, compares press and release positions on each axis and publishes
 * the combined FlickType flags. The extension method attaches or reuses the trigger component. The
 * subject is created lazily by OnFlickAsObservable and completed when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using Y3.Utils;

namespace UniRx.Triggers
{
    public static class ObservableFlickExtension
    {
        public static IObservable<FlickType> OnFlickAsObservable(this Transform gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Empty<FlickType>();
            }

            return gameObject.GetOrAddComponent<ObservableFlickTrigger>().OnFlickAsObservable();
        }

    }

    public class ObservableFlickTrigger : ObservableTriggerBase, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        Subject<FlickType> onFlick; 
        float startTime;

        public float DragTresholdTime = .5f;
        public float FlickMagnitudeTreshold = 10;

        /// <summary>
        /// Bitwise test that every flag in contains is also set in from. So Up|Left contains Left,
        /// but Left does not contain Up|Left.
        /// </summary>
        public static bool ContainsFlick(FlickType from, FlickType contains)
        {
            if ((from & contains) == contains)
            {
                return true;
            }

            return false;

        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Stores the deadline rather than the start time. With a start at 10.0s and the
            // default 0.5, any drag ending at or before 10.5s counts as a flick.
            startTime = Time.realtimeSinceStartup + DragTresholdTime;
        }

        public void OnDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (Time.realtimeSinceStartup <= startTime)
            {
                // Despite its name, yDiff holds the horizontal distance and xDiff the vertical
                // one. Each is press minus release, so a release 30 units left of the press gives
                // yDiff = 30.
                var yDiff = eventData.pressPosition.x - eventData.position.x;
                var xDiff = eventData.pressPosition.y - eventData.position.y;

                bool isXAxis = Mathf.Abs(yDiff) >= FlickMagnitudeTreshold;
                bool isYAxis = Mathf.Abs(xDiff) >= FlickMagnitudeTreshold;

                // A positive horizontal difference maps to Right and a positive vertical one to
                // Up. An axis that moved less than FlickMagnitudeTreshold contributes None, and a
                // diagonal move sets one flag per axis.
                FlickType xType = (isXAxis) ? (yDiff > 0) ? FlickType.Right : FlickType.Left : FlickType.None;
                FlickType yType = (isYAxis) ? (xDiff > 0) ? FlickType.Up : FlickType.Down : FlickType.None;

                if (isXAxis || isYAxis)
                {
                    onFlick.OnNext(xType | yType);
                }
            }
        }


        public IObservable<FlickType> OnFlickAsObservable()
        {
            return onFlick ?? (onFlick = new Subject<FlickType>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onFlick != null)
            {
                onFlick.OnCompleted();
            }
        }

    }
}
