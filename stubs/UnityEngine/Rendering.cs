// Stand-in for Unity's rendering types: textures, sprites, materials and shaders, fonts aside (Canvas.cs),
// the renderers, Camera and Graphics. Nothing is drawn: each keeps what is set. Missing art is a blank
// placeholder: a 1x1 texture, a sprite covering it, a material with no properties set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
}

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int w = 1, h = 1;
        public virtual int width => w;
        public virtual int height => h;
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        /// <summary>
        /// Only the size is kept, with no pixels or format, so nothing can be read back as it can
        /// from a Unity texture.
        /// </summary>
        public Texture2D(int width, int height) { w = width; h = height; }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
        public int depth { get; set; }
        public bool IsCreated() => created;
        /// <summary>
        /// Create only sets a flag and always returns true. Unity allocates the texture on the GPU
        /// here.
        /// </summary>
        public bool Create() => created = true;
        public void Release() => created = false;
        bool created;
    }

    public sealed class Sprite : Object
    {
        Sprite() : this(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivot) { this.texture = texture; this.rect = rect; this.pivot = pivot; }
        public Texture2D texture { get; }
        public Rect rect { get; }
        // In pixels from the rect's corner, as Unity gives it.
        public Vector2 pivot { get; }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        // No shader is compiled here: any name gives a blank shader by that name.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        Dictionary<string, object> values = new Dictionary<string, object>();
        HashSet<string> keywords = new HashSet<string>();
        Dictionary<string, string> tags = new Dictionary<string, string>();
        int queue = -1;

        Material() { shader = Shader.Find("Standard"); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            queue = source.queue;
            (values, keywords, tags) = (source.values, source.keywords, source.tags);
            AfterCopy();
        }
        internal override void AfterCopy() =>
            (values, keywords, tags) = (new Dictionary<string, object>(values), new HashSet<string>(keywords), new Dictionary<string, string>(tags));

        public Shader shader { get; set; }
        // -1 means the shader's own queue (Geometry for a blank shader).
        public int renderQueue { get => queue < 0 ? (int)Rendering.RenderQueue.Geometry : queue; set => queue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => Get<Texture>("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get<Vector2>("_MainTex_ST_offset"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_ST_scale", Vector2.one); set => values["_MainTex_ST_scale"] = value; }

        T Get<T>(string key, T fallback = default) => values.TryGetValue(key, out var v) && v is T t ? t : fallback;
        public void SetInt(string name, int value) => values[name] = (float)value;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => Get(name, name == "_Color" ? Color.white : default(Color));
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetVectorArray(string name, Vector4[] values) => this.values[name] = values.ToArray();
        public void SetTexture(string name, Texture value) => values[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => values[name + "_ST_offset"] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void SetOverrideTag(string tag, string value) => tags[tag] = value;
    }

    public static class Graphics
    {
        /// <summary>
        /// Nothing is copied, so dest keeps whatever it held. Unity renders source into dest
        /// through mat.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField, NoPlaceholder] Material[] m_Materials = new Material[0];
        bool instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// This is true whenever the renderer is enabled and its object is active. Unity's
        /// isVisible is true only while some camera sees the renderer.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        // A placeholder's renderer has a blank material, as a renderer in a real prefab would.
        Material[] Mats
        {
            get
            {
                if (m_Materials.Length == 0 && gameObject.placeholder) m_Materials = new[] { (Material)Engine.Blank(typeof(Material), name) };
                return m_Materials;
            }
        }
        public Material sharedMaterial { get => Mats.FirstOrDefault(); set { m_Materials = value == null ? new Material[0] : new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => Mats.ToArray(); set => m_Materials = value?.ToArray() ?? new Material[0]; }
        // As in Unity, reading the material gives this renderer its own copy of the shared one, once.
        public Material material
        {
            get { Instance(); return m_Materials.FirstOrDefault(); }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials { get { Instance(); return m_Materials.ToArray(); } set { m_Materials = value?.ToArray() ?? new Material[0]; instanced = true; } }

        void Instance()
        {
            if (instanced) return;
            instanced = true;
            m_Materials = Mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField, NoPlaceholder] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        [SerializeField] Color m_StartColor = Color.white, m_EndColor = Color.white;
        [SerializeField] float m_StartWidth = 1f, m_EndWidth = 1f;
        public Color startColor => m_StartColor;
        public Color endColor => m_EndColor;
        public float startWidth => m_StartWidth;
        public float endWidth => m_EndWidth;
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public float depth { get; set; }
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField, NoPlaceholder] public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // The first enabled camera tagged MainCamera, as in Unity.
        public static Camera main => (Camera)FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera"));

        // A screen point (pixels, z = distance from the camera) into world space, orthographic or perspective.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            var local = new Vector3((p.x / pixelWidth * 2 - 1) * halfH * aspect, (p.y / pixelHeight * 2 - 1) * halfH, p.z);
            return transform.position + transform.rotation * local;
        }

        // A world point into screen pixels (z = distance from the camera), the inverse of ScreenToWorldPoint.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            return new Vector3((local.x / (halfH * aspect) + 1) / 2 * pixelWidth, (local.y / halfH + 1) / 2 * pixelHeight, local.z);
        }
    }
}
