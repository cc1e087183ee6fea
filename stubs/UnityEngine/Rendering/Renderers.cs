// Stand-in for UnityEngine's renderers and their assets (Renderer, SpriteRenderer, SpriteMask, MeshRenderer,
// LineRenderer, TextMesh, Sprite, Material, Shader), written for this project; not Unity's code.
// Plain stores of what is set. SpriteRenderer.bounds is the real world AABB of the sprite's rectangle.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public class Renderer : Component
    {
        static readonly List<string> s_SortingLayers = new List<string> { "Default" };

        bool m_Enabled = true;
        string m_SortingLayerName = "Default";

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value ?? "Default";
        }

        /// <summary>Ids are handed out per layer name on first use; "Default" is 0.</summary>
        public int sortingLayerID
        {
            get
            {
                int id = s_SortingLayers.IndexOf(m_SortingLayerName);
                if (id < 0)
                {
                    s_SortingLayers.Add(m_SortingLayerName);
                    id = s_SortingLayers.Count - 1;
                }
                return id;
            }
            // Ids here are positions in one static list that all renderers share; Unity's are the
            // unique ids of the layers set up in the project settings, not positions.
            set => m_SortingLayerName = value >= 0 && value < s_SortingLayers.Count ? s_SortingLayers[value] : "Default";
        }

        /// <summary>
        /// A plain store: the object that was set comes back, while Unity's getter gives the
        /// renderer its own copy of the shared material on first read.
        /// </summary>
        public Material material { get; set; }

        /// <summary>World-space bounding box; empty at the position unless the renderer has a shape.</summary>
        public Bounds bounds => GetWorldBounds();

        internal virtual Bounds GetWorldBounds() => new Bounds(transform.position, Vector3.zero);

        /// <summary>The axis-aligned box around a local box after the transform's world matrix.</summary>
        internal Bounds ToWorld(Bounds local)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 ext = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Vector2 m_Size;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                if (drawMode == SpriteDrawMode.Simple)
                {
                    m_Size = value != null ? (Vector2)value.bounds.size : Vector2.zero;
                }
            }
        }

        public Color color { get; set; } = Color.white;

        public SpriteDrawMode drawMode { get; set; }

        /// <summary>The sprite's size in units when Simple; the sliced/tiled size otherwise.</summary>
        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public SpriteMaskInteraction maskInteraction { get; set; }

        internal override Bounds GetWorldBounds()
        {
            if (m_Sprite == null)
            {
                return base.GetWorldBounds();
            }
            Bounds local = m_Sprite.bounds;
            if (drawMode != SpriteDrawMode.Simple)
            {
                // Sliced and tiled sprites are drawn at size, around the same pivot.
                Vector2 pivot = m_Sprite.rect.size == Vector2.zero ? new Vector2(0.5f, 0.5f)
                    : new Vector2(m_Sprite.pivot.x / m_Sprite.rect.width, m_Sprite.pivot.y / m_Sprite.rect.height);
                local = new Bounds(new Vector3((0.5f - pivot.x) * m_Size.x, (0.5f - pivot.y) * m_Size.y, 0f),
                    new Vector3(m_Size.x, m_Size.y, local.size.z));
            }
            return ToWorld(local);
        }
    }

    /// <summary>
    /// The sprite is only stored and the bounds stay an empty box at the position, whereas Unity's
    /// SpriteMask bounds follow its sprite.
    /// </summary>
    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>
    /// Its bounds stay an empty box at the transform's position, while Unity's MeshRenderer bounds
    /// cover the mesh of the object's MeshFilter.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Bounds here are an empty box at the position, whereas Unity's enclose the line's points and
    /// width.
    /// </summary>
    public sealed class LineRenderer : Renderer
    {
        // Unity gives a new line two points, (0,0,0) and (0,0,1), and widths of 1.
        Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        float m_StartCurve = 1f;
        float m_EndCurve = 1f;
        float m_WidthMultiplier = 1f;

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, Mathf.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero;

        public float startWidth
        {
            get => m_StartCurve * m_WidthMultiplier;
            set => m_StartCurve = m_WidthMultiplier != 0f ? value / m_WidthMultiplier : value;
        }

        public float endWidth
        {
            get => m_EndCurve * m_WidthMultiplier;
            set => m_EndCurve = m_WidthMultiplier != 0f ? value / m_WidthMultiplier : value;
        }

        public float widthMultiplier
        {
            get => m_WidthMultiplier;
            set => m_WidthMultiplier = value;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Font font { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>pivot is normalized (0..1) over the rect, as in Unity; the sprite's pivot property is in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f
            };
        }

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        public Vector2 pivot => m_Pivot;

        public float pixelsPerUnit => m_PixelsPerUnit;

        /// <summary>Local bounds in units: the rect divided by pixels per unit, offset by the pivot (z extent 0.1 as Unity's sprite meshes).</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }

    /// <summary>
    /// Unlike this stub, Unity's Shader.Find gives null when no shader has the name.
    /// </summary>
    public sealed class Shader : Object
    {
        Shader()
        {
        }

        /// <summary>Every name is found: returns a new shader of that name.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f);

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
    }
}
