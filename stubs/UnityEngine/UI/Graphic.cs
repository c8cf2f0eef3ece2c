// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text, Image and RawImage. Nothing is
// drawn; each keeps what is set (text, sprite, fill, colour) in the fields Unity serializes, so
// Instantiate copies them.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // A serialized Object field that a placeholder leaves null, because a blank there would change what
    // the code does (a toggle group, a sprite the code checks for).
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoPlaceholderAttribute : Attribute { }
}

namespace UnityEngine.UI
{
    // Lookups of the stand-in's own that never fill a placeholder in (GetComponent on one would add).
    internal static class UIState
    {
        internal static T Own<T>(GameObject go) where T : class =>
            go == null ? null : go.components.FirstOrDefault(c => !c.destroyed && c is T) as T;

        internal static T Up<T>(Transform from) where T : class
        {
            for (var t = from; t != null; t = t.parent) { var c = Own<T>(t.gameObject); if (c != null) return c; }
            return null;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField, NoPlaceholder] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
            set => m_Material = value;
        }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => UIState.Up<Canvas>(transform);
        public virtual Texture mainTexture => null;
        public virtual void SetAllDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_BestFit, m_RichText = true;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
        public bool supportRichText { get => m_RichText; set => m_RichText = value; }

        // No font is rasterized: a line is measured as its characters at the font size (wide characters a
        // full em, narrow ones half), without rich-text tags.
        string Plain => m_RichText ? System.Text.RegularExpressions.Regex.Replace(m_Text, "<[^>]*>", "") : m_Text;
        public virtual float preferredWidth =>
            Plain.Split('\n').Select(l => l.Sum(ch => ch < 0x2E80 ? 0.5f : 1f) * m_FontSize).DefaultIfEmpty(0).Max();
        public virtual float preferredHeight => m_Text.Length == 0 ? 0 : Plain.Split('\n').Length * m_FontSize * m_LineSpacing;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField, NoPlaceholder] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_PreserveAspect;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public override Texture mainTexture => m_Sprite == null ? null : m_Sprite.texture;
        public virtual float preferredWidth => m_Sprite == null ? 0 : m_Sprite.rect.width;
        public virtual float preferredHeight => m_Sprite == null ? 0 : m_Sprite.rect.height;
        public override void SetNativeSize()
        {
            // Only sizeDelta changes here; Unity's Image also sets anchorMax to anchorMin and
            // divides the sprite size by its pixels per unit.
            if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField, NoPlaceholder] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
        public override Texture mainTexture => m_Texture;
        public override void SetNativeSize()
        {
            // Only sizeDelta changes here; Unity's RawImage also sets anchorMax to anchorMin.
            if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }
}
