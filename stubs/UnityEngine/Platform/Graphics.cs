// Stand-in for the engine's textures, sprites, render textures and cameras: pixels in memory, PNG through BigGustave, nothing is rendered.
using System;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        internal Color32[] m_Pixels = new Color32[0];

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }

        internal void Allocate(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            m_Pixels = new Color32[w * h];
        }
    }

    public class Texture2D : Texture
    {
        static Texture2D s_White;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored here, so there is only one pixel level; Unity builds mipmap levels
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(205, 205, 205, 205);
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4);
                    for (int i = 0; i < 16; i++) s_White.m_Pixels[i] = new Color32(255, 255, 255, 255);
                }
                return s_White;
            }
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    var c = new Color32(0, 0, 0, 0);
                    if (src != null && sx >= 0 && sy >= 0 && sx < src.m_Width && sy < src.m_Height) c = src.m_Pixels[sy * src.m_Width + sx];
                    m_Pixels[dy * m_Width + dx] = c;
                }
        }

        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(Math.Max(m_Width, 1), Math.Max(m_Height, 1), true);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var c = m_Pixels[y * m_Width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, m_Height - 1 - y);
                }
            return builder.Save();
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// markNonReadable is ignored here, so the pixels stay readable; in Unity, true frees the
        /// CPU copy after upload.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            Allocate(png.Width, png.Height);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var p = png.GetPixel(x, m_Height - 1 - y);
                    m_Pixels[y * m_Width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth) { Allocate(width, height); this.depth = depth; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
        /// <summary>
        /// extrude and meshType are ignored here; Unity uses them to build the sprite's mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// Nothing is drawn here: a set targetTexture is only cleared to transparent black, where
        /// Unity renders the scene into it.
        /// </summary>
        public void Render()
        {
            var t = targetTexture;
            if (t != null) t.m_Pixels = new Color32[t.m_Width * t.m_Height];
        }
    }
}
