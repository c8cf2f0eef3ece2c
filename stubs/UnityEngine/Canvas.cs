// Stand-in for the UI types that live in UnityEngine itself: Canvas, CanvasGroup, Font, TextAnchor,
// RectTransformUtility, and the immediate-mode GUI (GUI, GUIUtility), which draws nothing here.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField, NoPlaceholder] public Camera worldCamera { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool isRootCanvas => rootCanvas == this;
        // The topmost Canvas above this one (itself if none).
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = UI.UIState.Own<Canvas>(t.gameObject); if (c != null) root = c; }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
        [field: SerializeField] public bool ignoreParentGroups { get; set; }
    }

    public sealed class Font : Object
    {
        Font() { }
        public Font(string name) { this.name = name; }
    }

    public static class RectTransformUtility
    {
        // Screen points are the canvases' own units here (nothing projects them), so the camera changes
        // nothing: the point is taken into the rectangle's local space as it is.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public static class GUI
    {
        public static bool enabled { get; set; } = true;
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text) => false;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
