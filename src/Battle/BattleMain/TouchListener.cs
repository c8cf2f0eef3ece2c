/*
 * Contract for touch handlers: each exposes an Order, decides through IsTouchProcess whether it
 * takes a TouchInfo, and gets down, up, drag and flick callbacks.
 */
namespace Battle.BattleMain
{
    using UnityEngine;

    public interface TouchListener
    {
        int Order { get; }
        bool IsTouchProcess(TouchInfo info);
        void OnTouchDown(TouchInfo info);
        void OnTouchUp(TouchInfo info);
        void OnTouchUpWithoutFlick(TouchInfo info);
        void OnDrag(TouchInfo info);
        void OnFlick(TouchInfo info, Vector3 diff);
    }
}
