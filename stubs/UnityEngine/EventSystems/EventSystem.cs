// Stand-in for UnityEngine.EventSystems: the handler interfaces, event data, ExecuteEvents, UIBehaviour
// and the EventSystem. There is no screen to cast rays into, so the input module's part is done by the
// host: EventSystem.Click, Drag and Type name the object the pointer is over, and the events go out as
// Unity's input module sends them (down, drag, up, click to the first handler up the parent chain).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public bool used { get; private set; }
        public void Use() => used = true;
        public GameObject selectedObject { get => system?.currentSelectedGameObject; set => system?.SetSelectedGameObject(value); }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public int clickCount { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);

        // The handlers on an active object: its components of type T that are enabled (if they are Behaviours).
        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler =>
            go == null || !go.activeInHierarchy ? new List<T>()
            : go.components.Where(c => !c.destroyed && c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();

        // Calls every handler of T on the target; an exception in one is logged and the others still run.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var list = Handlers<T>(target);
            foreach (var h in list)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return list.Count > 0;
        }

        // Sends to the first object up the parent chain that handles T, and returns it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, callbackFunction);
            return go;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        static readonly List<EventSystem> all = new List<EventSystem>();
        GameObject selected;

        public EventSystem() { all.Add(this); }

        // The first enabled EventSystem, as in Unity.
        public static EventSystem current
        {
            get { enabledSystems.RemoveAll(s => !s); return enabledSystems.FirstOrDefault(); }
            set { enabledSystems.Remove(value); enabledSystems.Insert(0, value); }
        }
        public GameObject currentSelectedGameObject => selected;
        public int pixelDragThreshold { get; set; } = 5;
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        protected override void OnEnable() { base.OnEnable(); enabledSystems.Add(this); }
        protected override void OnDisable() { enabledSystems.Remove(this); base.OnDisable(); }

        // ---- the host's side: what the input module does for a pointer over `target` ----

        // A tap on the target: pointer down, up and click. Tells whether a click handler took it (an
        // interactable one, if it is a Selectable).
        public static bool Click(GameObject target) => Press(target, Vector2.zero).Last();

        // A press on the target that moves by `move` before it is released, a step for each frame of the
        // finger's: down; begin drag and drag; up, click (if the pressed handler still takes it) and end
        // drag. Each MoveNext is the next step; the last one's Current tells whether a click went out.
        public static IEnumerator<bool> Drag(GameObject target, Vector2 move) => Press(target, move).GetEnumerator();

        // Typing into an InputField: the text is set (onValueChanged) and the edit ends (onEndEdit).
        public static bool Type(GameObject target, string text)
        {
            var field = target == null ? null : target.GetComponentInParent<InputField>();
            if (!Reachable(target) || field == null || !field.IsActive() || !field.IsInteractable()) return false;
            current?.SetSelectedGameObject(field.gameObject);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        // No input reaches an inactive object, or anything while every EventSystem there is is switched off,
        // or an object under a CanvasGroup that blocks raycasts.
        static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            all.RemoveAll(s => !s);
            if (all.Any(s => !s.gameObject.asset) && current == null) return false;
            for (var t = target.transform; t != null; t = t.parent)
            {
                var g = UIState.Own<CanvasGroup>(t.gameObject);
                if (g != null && g.enabled && !g.blocksRaycasts) return false;
                if (g != null && g.enabled && g.ignoreParentGroups) break;
            }
            return true;
        }

        static IEnumerable<bool> Press(GameObject target, Vector2 move)
        {
            if (!Reachable(target)) { yield return false; yield break; }
            var es = current;
            Vector2 at = target.transform.position;
            var e = new PointerEventData(es) { position = at, pressPosition = at, eligibleForClick = true, clickCount = 1 };
            var selectable = target.GetComponentInParent<Selectable>();
            if (es != null && es.selected != (selectable == null ? null : selectable.gameObject)) es.SetSelectedGameObject(null);
            e.pointerPress = ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerDownHandler)
                             ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            float threshold = es == null ? 5 : es.pixelDragThreshold;
            bool moves = move != Vector2.zero;
            if (moves) yield return false;
            if (e.pointerDrag != null && move.sqrMagnitude >= threshold * threshold)
            {
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
                e.dragging = true;
                if (e.pointerPress != e.pointerDrag)
                {
                    ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
                    e.eligibleForClick = false;
                    e.pointerPress = null;
                }
                e.position = at + move;
                e.delta = move;
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
            }
            if (moves) yield return false;
            ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
            var up = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            bool clicked = false;
            if (up != null && e.pointerPress == up && e.eligibleForClick)
            {
                // A control takes the click if it was interactable when pressed (the click may switch it off).
                var s = UIState.Own<Selectable>(up);
                bool takes = s == null || s.IsInteractable();
                clicked = ExecuteEvents.Execute(up, e, ExecuteEvents.pointerClickHandler) && takes;
            }
            if (e.dragging) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.endDragHandler);
            yield return clicked;
        }
    }
}
