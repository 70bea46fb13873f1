// Stand-in for UnityEngine's rendering types (the engine is not shipped here): textures keep their
// pixels in memory (PNG encode/decode is real), materials/renderers/cameras keep what is set on
// them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new();
        /// <summary>
        /// Any name gives a shader here, created on first request and kept; Unity's Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name }; return s; }
        /// <summary>
        /// The queue is guessed from the name: a name containing Sprite, Spine, Transparent or UI
        /// gives 3000, any other 2000; Unity takes it from the shader's Queue tag.
        /// </summary>
        public int renderQueue => name.Contains("Sprite") || name.Contains("Spine") || name.Contains("Transparent") || name.Contains("UI") ? 3000 : 2000;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new();
        int queue = -1;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; queue = source.queue; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public Shader shader { get; set; }
        public int renderQueue { get => queue >= 0 ? queue : shader != null ? shader.renderQueue : 2000; set => queue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_offset", Vector2.zero); set => props["_MainTex_offset"] = value; }
        T Get<T>(string key, T def) => props.TryGetValue(key, out var v) && v is T t ? t : def;
        public void SetColor(string n, Color v) => props[n] = v;
        public Color GetColor(string n) => Get(n, n == "_Color" ? Color.white : default(Color));
        public void SetTexture(string n, Texture v) => props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetFloat(string n, float v) => props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> props = new();
        public void Clear() => props.Clear();
        T Get<T>(string key) => props.TryGetValue(key, out var v) && v is T t ? t : default;
        public void SetFloat(string n, float v) => props[n] = v;
        public float GetFloat(string n) => Get<float>(n);
        public void SetColor(string n, Color v) => props[n] = v;
        public Color GetColor(string n) => Get<Color>(n);
        public void SetTexture(string n, Texture v) => props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n);
        internal void CopyTo(MaterialPropertyBlock o) { o.props.Clear(); foreach (var kv in props) o.props[kv.Key] = kv.Value; }
    }

    public class Texture : Object
    {
        protected int w, h;
        public int width => w;
        public int height => h;
        internal Color[] pixels;
        internal void Alloc(int width, int height) { w = width; h = height; pixels = new Color[Math.Max(0, width * height)]; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Alloc(width, height); format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public TextureFormat format { get; private set; }

        /// Out-of-range coordinates repeat, as with Unity's default wrap mode.
        public Color GetPixel(int x, int y) => w == 0 || h == 0 ? default : pixels[Wrap(y, h) * w + Wrap(x, w)];
        static int Wrap(int v, int size) { v %= size; return v < 0 ? v + size : v; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// The mip level is ignored, as only one level of pixels is kept; Unity returns the smaller
        /// pixel set of the level asked for.
        /// </summary>
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        /// <summary>
        /// Coordinates outside the texture are dropped here; Unity's SetPixel repeats or clamps
        /// them according to the wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int width, int height) { Alloc(width, height); return true; }

        /// Copies from RenderTexture.active (blank when none).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var src = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    var c = src != null && sx >= 0 && sy >= 0 && sx < src.width && sy < src.height ? src.pixels[sy * src.width + sx] : default;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        public byte[] EncodeToPNG() => Png.Encode(this);
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// Only PNG is read, and format and markNonReadable are left untouched; Unity's LoadImage
        /// also reads JPG and changes the texture's format to match the image.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable) => Png.Decode(data, this);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { Alloc(width, height); this.depth = depth; }
        public int depth { get; set; }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing; Unity keeps released
        /// temporaries in a pool for reuse.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
        internal void Clear(Color c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new() { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class MeshFilter : Component
    {
        Mesh m;
        /// <summary>
        /// Both properties share one field, so mesh gives the same object as sharedMesh, an empty
        /// one made on first read when unset; Unity's mesh getter gives this filter its own copy of
        /// the shared mesh.
        /// </summary>
        public Mesh mesh { get => m ??= new Mesh(); set => m = value; }
        public Mesh sharedMesh { get => m; set => m = value; }
    }

    public class Renderer : Component
    {
        Material[] mats;
        MaterialPropertyBlock block;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// material and sharedMaterial give the same object here; Unity's material getter makes a
        /// copy for this renderer on first use, leaving the shared one unchanged.
        /// </summary>
        public Material material { get => materials.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => mats ??= new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }; set => mats = value; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block ??= new MaterialPropertyBlock(); properties.CopyTo(block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (block != null) block.CopyTo(dest); else dest.Clear(); }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// Screen/world conversions of an unrotated orthographic camera (position and orthographicSize).
    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == "MainCamera").SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);
        public float orthographicSize { get; set; } = 1f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
        float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;
        float left => targetTexture != null ? 0f : rect.x * Screen.width;
        float bottom => targetTexture != null ? 0f : rect.y * Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(left + ((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth, bottom + ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * pixelHeight, p.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            float vx = pixelWidth == 0 ? 0 : (s.x - left) / pixelWidth, vy = pixelHeight == 0 ? 0 : (s.y - bottom) / pixelHeight;
            return new Vector3(c.x + (vx - 0.5f) * 2f * orthographicSize * aspect, c.y + (vy - 0.5f) * 2f * orthographicSize, c.z + s.z);
        }
        /// Nothing is drawn: the target texture (if any) is cleared.
        public void Render() => targetTexture?.Clear(Color.clear);
    }

    public class GUILayer : Behaviour { }

    // Minimal PNG codec (8-bit grey/RGB/RGBA, all row filters) so textures survive a file round trip.
    static class Png
    {
        static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }).ToArray();
        static uint Crc(byte[] data, int start, int len) { uint c = 0xFFFFFFFFu; for (int i = start; i < start + len; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8); return c ^ 0xFFFFFFFFu; }
        static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            BE(s, (uint)data.Length);
            var buf = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Array.Copy(data, 0, buf, 4, data.Length);
            s.Write(buf, 0, buf.Length);
            BE(s, Crc(buf, 0, buf.Length));
        }

        internal static byte[] Encode(Texture2D t)
        {
            int w = Math.Max(1, t.width), h = Math.Max(1, t.height);
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { Color32 c = t.width == 0 ? default : t.GetPixel(x, y); raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream(); BE(ihdr, (uint)w); BE(ihdr, (uint)h); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(o, "IHDR", ihdr.ToArray());
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        internal static bool Decode(byte[] data, Texture2D t)
        {
            try
            {
                if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
                int p = 8, w = 0, h = 0, depth = 0, ctype = 0; var idat = new MemoryStream();
                while (p + 8 <= data.Length)
                {
                    int len = (data[p] << 24) | (data[p + 1] << 16) | (data[p + 2] << 8) | data[p + 3];
                    string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                    if (type == "IHDR") { w = (data[p + 8] << 24) | (data[p + 9] << 16) | (data[p + 10] << 8) | data[p + 11]; h = (data[p + 12] << 24) | (data[p + 13] << 16) | (data[p + 14] << 8) | data[p + 15]; depth = data[p + 16]; ctype = data[p + 17]; if (data[p + 20] != 0) return false; }
                    else if (type == "IDAT") idat.Write(data, p + 8, len);
                    else if (type == "IEND") break;
                    p += 12 + len;
                }
                // Palette images (colour type 3), bit depths other than 8 and interlaced images
                // are rejected; Unity's LoadImage reads those as well.
                int bpp = ctype switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
                if (depth != 8 || bpp == 0 || w <= 0 || h <= 0) return false;
                var raw = new MemoryStream();
                idat.Position = 0;
                using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
                var b = raw.ToArray(); int stride = w * bpp;
                var prev = new byte[stride]; var cur = new byte[stride];
                t.Resize(w, h);
                for (int row = 0; row < h; row++)
                {
                    int f = b[row * (stride + 1)];
                    Array.Copy(b, row * (stride + 1) + 1, cur, 0, stride);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? cur[i - bpp] : 0, up = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                        int add = f switch { 1 => a, 2 => up, 3 => (a + up) / 2, 4 => Paeth(a, up, c), _ => 0 };
                        cur[i] = (byte)(cur[i] + add);
                    }
                    for (int x = 0; x < w; x++)
                    {
                        int i = x * bpp;
                        Color32 px = ctype switch
                        {
                            0 => new Color32(cur[i], cur[i], cur[i], 255),
                            2 => new Color32(cur[i], cur[i + 1], cur[i + 2], 255),
                            4 => new Color32(cur[i], cur[i], cur[i], cur[i + 1]),
                            _ => new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]),
                        };
                        t.SetPixel(x, h - 1 - row, px);
                    }
                    (prev, cur) = (cur, prev);
                }
                return true;
            }
            catch (Exception) { return false; }
        }
        static int Paeth(int a, int b, int c) { int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c); return pa <= pb && pa <= pc ? a : pb <= pc ? b : c; }
    }
}
