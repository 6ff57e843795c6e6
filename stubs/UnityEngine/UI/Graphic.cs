// Stand-in for the engine's UI graphics: Graphic, Image, RawImage, Text and the mesh types, holding what the scripts set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;

        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, normal = Vector3.back, color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero };
    }

    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();

        public void Clear()
        {
            vertices.Clear();
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            vertices.AddRange(verts);
        }
    }

    // Alpha a graphic was faded to with CrossFadeAlpha (taking effect at once).
    public class CanvasRenderer
    {
        float alpha = 1;

        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }

    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> dirty = new List<Graphic>();

        [SerializeField] protected Color m_Color = Color.white;
        RectTransform m_RectTransform;
        CanvasRenderer m_CanvasRenderer;

        public virtual Color color { get { return m_Color; } set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
        public RectTransform rectTransform { get { return m_RectTransform ?? (m_RectTransform = GetComponent<RectTransform>()); } }
        public CanvasRenderer canvasRenderer { get { return m_CanvasRenderer ?? (m_CanvasRenderer = new CanvasRenderer()); } }
        public virtual Texture mainTexture { get { return s_WhiteTexture; } }
        protected static Texture2D s_WhiteTexture { get { return Texture2D.whiteTexture; } }

        // The vertices the last rebuild (Canvas.ForceUpdateCanvases) produced through OnPopulateMesh.
        public VertexHelper vertexHelper { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        /// <summary>
        /// Only the vertices are marked here; Unity's SetAllDirty also marks layout and material
        /// dirty.
        /// </summary>
        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
        }

        public virtual void SetVerticesDirty()
        {
            if (!dirty.Contains(this))
                dirty.Add(this);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }

        public Rect GetPixelAdjustedRect()
        {
            return rectTransform.rect;
        }

        /// <summary>
        /// The base only clears here; Unity's Graphic fills a quad covering the rect in its color.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        /// <summary>
        /// Runs only through Canvas.ForceUpdateCanvases here; Unity also rebuilds dirty graphics
        /// every frame before the canvas renders.
        /// </summary>
        internal static void RebuildDirty()
        {
            var graphics = dirty.ToArray();
            dirty.Clear();
            foreach (var graphic in graphics)
            {
                if (graphic != null && graphic.IsActive())
                {
                    var vh = new VertexHelper();
                    graphic.OnPopulateMesh(vh);
                    graphic.vertexHelper = vh;
                }
            }
        }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public int fillOrigin { get; set; }

        public override Texture mainTexture { get { return sprite == null ? s_WhiteTexture : sprite.texture; } }

        public virtual void SetNativeSize()
        {
            if (sprite != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetVerticesDirty(); } }

        public override Texture mainTexture { get { return m_Texture == null ? s_WhiteTexture : m_Texture; } }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
    }
}
