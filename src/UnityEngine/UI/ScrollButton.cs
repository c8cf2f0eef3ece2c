/*
 * A Button placed inside a ScrollRect that passes its drag events up to that ScrollRect. A short
 * drag still counts as a tap. Drag start records the pointer position, drag moves past a distance
 * threshold scroll the list, and drag end either fires onClick or only finishes the scroll.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace UnityEngine.UI
{
    public class ScrollButton : Button,IBeginDragHandler , IEndDragHandler, IPointerClickHandler ,IDragHandler
	{
        private ScrollRect parentScrollRect = null;
        private bool isDragging = false;
        private Vector2 start;
        /// <summary>
        /// Compared against squared distance, so the threshold is 30 pixels: a move from (0,0) to
        /// (20,20) gives 800 and stays a tap.
        /// </summary>
        private float clickToDragOffset = 900f;

        /// <summary>
        /// Walks up from this object and stops at the first transform holding an enabled
        /// ScrollRect; the loop ends when it reaches a transform with no parent.
        /// </summary>
        protected override void Awake()
        {
            Transform viewPort = this.transform;
            do
            {
                parentScrollRect = viewPort.GetComponent<ScrollRect>();
                if (null != parentScrollRect && parentScrollRect && parentScrollRect.enabled)
                {
                    break;
                }
                viewPort = viewPort.parent;
            }
            while (null != viewPort && viewPort && null != viewPort.parent && viewPort.parent);  // do while loop will until parentScrollRect is found
		    base.Awake();
        }

        public void OnDrag(PointerEventData eventData)
        {
            isDragging = true;
            if ((start - eventData.position).sqrMagnitude >= clickToDragOffset && parentScrollRect != null)
            {
                parentScrollRect.OnDrag(eventData);
            }
        }

        /// <summary>
        /// A click that arrives while isDragging is set is dropped; OnEndDrag fires onClick itself
        /// when the pointer stayed under the threshold.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (parentScrollRect != null && isDragging)
            {
                return;
            }
            base.OnPointerClick(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
            if (parentScrollRect != null)
            {
                // Moving 20 pixels and releasing gives 400 < 900, so onClick fires if the button
                // is active and interactable.
                if ((start - eventData.position).sqrMagnitude < clickToDragOffset && IsActive() && IsInteractable())
                {
                    onClick.Invoke();
                }
                parentScrollRect.OnEndDrag(eventData);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = true;
            start = eventData.position;
            if (parentScrollRect != null)
            {
                parentScrollRect.OnBeginDrag(eventData);
            }
        }
    }
}
