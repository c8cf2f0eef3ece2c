using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace UniRx.Triggers
{
    /// <summary>
    /// Tells true once the pointer has stayed down on this object for LongPressSeconds, and false for a
    /// tap: a click that came before that. A press that went long tells nothing more when it ends. While
    /// disabled the component takes no pointer events and tells nothing.
    /// </summary>
    public class ObservableLongPointerDownTrigger : ObservableTriggerBase, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        const float LongPressSeconds = 1f;

        Subject<bool> onLongPointerDown;
        float? raiseTime;
        bool raised;

        void Update()
        {
            if (raiseTime == null || Time.unscaledTime < raiseTime) return;
            raiseTime = null;
            raised = true;
            if (onLongPointerDown != null) onLongPointerDown.OnNext(true);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            raiseTime = Time.unscaledTime + LongPressSeconds;
            raised = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            raiseTime = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!raised && onLongPointerDown != null) onLongPointerDown.OnNext(false);
        }

        public IObservable<bool> OnLongPointerDownAsObservable()
        {
            return onLongPointerDown ?? (onLongPointerDown = new Subject<bool>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onLongPointerDown != null) onLongPointerDown.OnCompleted();
        }
    }
}
