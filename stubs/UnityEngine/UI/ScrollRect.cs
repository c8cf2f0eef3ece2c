// Stand-in for UnityEngine.UI.ScrollRect: a drag moves the content inside the viewport on the allowed
// axes; the normalized positions are read from and written to the content's place; onValueChanged fires
// in LateUpdate when the content has moved, as in Unity. No inertia: the content stops where the drag
// ends (pulled back inside the viewport unless the movement is unrestricted).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Moves content by drag and reports its position, but unlike Unity's ScrollRect it never sets
    /// the scrollbars' sizes or listens to them, so moving a scrollbar leaves the content where it
    /// is.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 dragStart, contentStart;
        bool dragging;
        (Vector2, Vector2, Vector2) seen;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set => m_HorizontalScrollbar = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// Always zero here, and StopMovement does nothing; Unity's ScrollRect keeps a velocity for
        /// inertia, which StopMovement clears.
        /// </summary>
        public Vector2 velocity => Vector2.zero;
        public void StopMovement() { }

        RectTransform View => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // A placeholder's scroll view always has content to move, however deep it lies, and is its own viewport.
        protected override void Awake()
        {
            base.Awake();
            if (m_Content == null && gameObject.placeholder) m_Content = (RectTransform)Engine.PlaceholderChild(transform, "Content");
            if (m_Viewport == null && gameObject.placeholder) m_Viewport = (RectTransform)transform;
        }

        // The content's corners in the viewport's space.
        (Vector2 min, Vector2 max) ContentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
            foreach (var c in corners)
            {
                Vector2 p = View.InverseTransformPoint(c);
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
            return (min, max);
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0;
            var (min, max) = ContentBounds();
            var view = View.rect;
            float hidden = max[axis] - min[axis] - view.size[axis];
            if (hidden <= 0) return view.min[axis] > min[axis] ? 1 : 0;
            return (view.min[axis] - min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            var (min, max) = ContentBounds();
            var view = View.rect;
            float hidden = max[axis] - min[axis] - view.size[axis];
            var d = Vector2.zero;
            d[axis] = view.min[axis] - value * hidden - min[axis];
            Move(d);
        }

        // Moves the content by a distance given in the viewport's space.
        void Move(Vector2 d)
        {
            if (d == Vector2.zero) return;
            m_Content.position += View.TransformPoint(d) - View.TransformPoint(Vector3.zero);
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        // How far the content must move to cover the viewport (content smaller than the viewport keeps to
        // its left and top edges).
        Vector2 Overshoot()
        {
            var (min, max) = ContentBounds();
            var view = View.rect;
            var d = Vector2.zero;
            if (m_Horizontal)
                d.x = max.x - min.x <= view.width || min.x > view.xMin ? view.xMin - min.x : max.x < view.xMax ? view.xMax - max.x : 0;
            if (m_Vertical)
                d.y = max.y - min.y <= view.height || max.y < view.yMax ? view.yMax - max.y : min.y > view.yMin ? view.yMin - min.y : 0;
            return d;
        }

        Vector2 Local(Vector2 screen) => View.InverseTransformPoint(screen);

        /// <summary>
        /// No button check here: Unity's ScrollRect ignores drags made with any button but the left
        /// one (in OnDrag too), while this one scrolls for all of them.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null) return;
            dragStart = Local(eventData.position);
            contentStart = m_Content.anchoredPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive() || m_Content == null) return;
            var d = Local(eventData.position) - dragStart;
            var pos = contentStart + d;
            if (!m_Horizontal) pos.x = contentStart.x;
            if (!m_Vertical) pos.y = contentStart.y;
            m_Content.anchoredPosition = pos;
            // Elastic content follows the pointer one to one past the edges here, while Unity's
            // slows it with a rubber-band offset during the drag.
            if (m_MovementType == MovementType.Clamped) Move(Overshoot());
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (!dragging) return;
            dragging = false;
            if (m_Content != null && m_MovementType != MovementType.Unrestricted) Move(Overshoot());
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            var now = (m_Content.anchoredPosition, m_Content.rect.size, View.rect.size);
            if (now == seen) return;
            seen = now;
            var pos = normalizedPosition;
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = pos.x;
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = pos.y;
            m_OnValueChanged.Invoke(pos);
        }
    }
}
