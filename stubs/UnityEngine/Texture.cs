// Stands in for Unity's textures: Texture, Texture2D (real pixels, PNG in and out, baseline JPEG out), RenderTexture,
// Sprite, SpriteAtlas, ImageConversion and Graphics.Blit. Nothing is drawn: a camera render fills its target with the clear colour.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, YUY2 = 21, BC4 = 26, BC5 = 27, BC6H = 24, BC7 = 25, DXT1Crunched = 28, DXT5Crunched = 29, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47, ASTC_4x4 = 48, ASTC_6x6 = 50, ASTC_8x8 = 51, R8 = 63, RG16 = 62 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, BGRA32 = 20, RG16 = 25 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum SpriteMeshType { FullRect, Tight }

    public partial class Texture : Object
    {
        protected int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public TextureWrapMode wrapMode { get; set; }
        public virtual bool isReadable => true;
        public uint updateCount { get; protected set; }
        // The pixel store (row 0 at the bottom, as in Unity).
        internal Color32[] pixels = new Color32[0];
        internal void Alloc(int width, int height) { w = Math.Max(0, width); h = Math.Max(0, height); pixels = new Color32[w * h]; }
        internal override void OnCloned() { pixels = (Color32[])pixels.Clone(); }
    }

    public partial class Texture2D : Texture
    {
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        bool readable = true;
        public override bool isReadable => readable;
        public Texture2D(int width, int height) { Alloc(width, height); }
        /// <summary>
        /// The mip chain flag is ignored and no mip levels exist. Pixels are held as 8-bit RGBA
        /// whatever format is given, so float and half formats lose precision, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Alloc(width, height); format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height, textureFormat, true) { }
        /// <summary>
        /// The GraphicsFormat is ignored, so format stays RGBA32.
        /// </summary>
        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags) { Alloc(width, height); }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge, whatever wrapMode holds,
        /// whereas Unity clamps or repeats according to the texture's wrap mode.
        /// </summary>
        int Index(int x, int y) => Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1);
        public Color GetPixel(int x, int y) => w * h == 0 ? Color.clear : (Color)pixels[Index(x, y)];
        /// <summary>
        /// The mip level is ignored and level 0 is read.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public Color[] GetPixels(int mip) => GetPixels();
        public Color[] GetPixels(int x, int y, int bw, int bh)
        {
            var r = new Color[bw * bh];
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
        public void SetPixels(Color[] colors, int mip) => SetPixels(colors);
        public void SetPixels(int x, int y, int bw, int bh, Color[] colors)
        {
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) SetPixel(x + i, y + j, colors[j * bw + i]);
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public Color32[] GetPixels32(int mip) => GetPixels32();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void SetPixels32(Color32[] colors, int mip) => SetPixels32(colors);
        public void Apply() => Apply(true, false);
        /// <summary>
        /// Nothing is uploaded, only updateCount grows. A texture made non-readable here still
        /// serves GetPixel and GetPixels, whereas Unity throws for a texture that is not readable.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { updateCount++; if (makeNoLongerReadable) readable = false; }
        public bool Resize(int width, int height) { Alloc(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
        // Reads from RenderTexture.active, as Unity does.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            // With no active RenderTexture every pixel is written opaque black, whereas Unity
            // reads from the screen. Source pixels outside the active texture also come out opaque
            // black.
            var rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    Color32 c = rt != null && sx < rt.width && sy < rt.height && sx >= 0 && sy >= 0 ? rt.pixels[sy * rt.width + sx] : new Color32(0, 0, 0, 255);
                    SetPixel(destX + i, destY + j, c);
                }
        }
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // A PNG that is interlaced or has 16-bit samples makes this return false and leaves
            // the texture unchanged. A progressive JPEG loads at its size but all mid-grey. Unity
            // decodes these files.
            if (!ImageCodec.Decode(data, out int dw, out int dh, out var px)) return false;
            // The format becomes RGBA32 for JPEG input too, whereas Unity loads a JPEG as RGB24.
            w = dw; h = dh; pixels = px; format = TextureFormat.RGBA32;
            if (markNonReadable) readable = false;
            return true;
        }
        public byte[] EncodeToPNG() => ImageCodec.EncodePng(w, h, pixels);
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) => ImageCodec.EncodeJpg(w, h, pixels, quality);
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        bool created;
        public override int width { get => w; set { w = value; Alloc(w, h); } }
        public override int height { get => h; set { h = value; Alloc(w, h); } }
        public RenderTexture(int width, int height, int depth) { Alloc(width, height); this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public RenderTexture(int width, int height, int depth, GraphicsFormat format) : this(width, height, depth) { }
        public RenderTexture(RenderTexture other) : this(other.width, other.height, other.depth, other.format) { }
        public bool Create() { created = true; return true; }
        /// <summary>
        /// Only a flag changes and the pixels survive, whereas Unity frees the texture's memory and
        /// its contents are lost.
        /// </summary>
        public void Release() { created = false; }
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
        {
            // A pooled texture is reused when width, height and format match, even if its depth,
            // read/write mode or antiAliasing differ, whereas Unity matches on all the parameters.
            // The reused texture keeps its old pixels and antiAliasing.
            var rt = pool.FirstOrDefault(r => r.w == width && r.h == height && r.format == format);
            if (rt != null) { pool.Remove(rt); return rt; }
            return new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing };
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !pool.Contains(temp)) pool.Add(temp); }
        internal void Fill(Color c) { Color32 k = c; for (int i = 0; i < pixels.Length; i++) pixels[i] = k; }
    }

    public static partial class Graphics
    {
        // Copies pixels (nearest sample) from source to dest; a material is not applied.
        public static void Blit(Texture source, RenderTexture dest) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) => Copy(source, dest);
        /// <summary>
        /// The scale and offset are ignored and the whole source is copied.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) => Copy(source, dest);
        /// <summary>
        /// With no active RenderTexture, Copy returns at once and nothing is written, whereas Unity
        /// blits to the screen.
        /// </summary>
        public static void Blit(Texture source, Material mat, int pass = -1) => Copy(source, RenderTexture.active);
        static void Copy(Texture s, Texture d)
        {
            if (s == null || d == null || s.width == 0 || s.height == 0) return;
            for (int y = 0; y < d.height; y++)
                for (int x = 0; x < d.width; x++)
                    d.pixels[y * d.width + x] = s.pixels[(y * s.height / d.height) * s.width + x * s.width / d.width];
        }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        /// <summary>
        /// The UVs are always the four corners of the rect, whatever meshType was asked for,
        /// whereas a Tight sprite in Unity can have more vertices.
        /// </summary>
        public Vector2[] uv => new[] { new Vector2(rect.xMin / Math.Max(1, texture.width), rect.yMax / Math.Max(1, texture.height)), new Vector2(rect.xMax / Math.Max(1, texture.width), rect.yMax / Math.Max(1, texture.height)), new Vector2(rect.xMin / Math.Max(1, texture.width), rect.yMin / Math.Max(1, texture.height)), new Vector2(rect.xMax / Math.Max(1, texture.width), rect.yMin / Math.Max(1, texture.height)) };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// The extrude, meshType and generateFallbackPhysicsShape arguments are ignored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default, bool generateFallbackPhysicsShape = false)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture.name };
        }
    }

    internal static partial class AssetFactory
    {
        static partial void IsImage(Type t, ref bool result) => result = t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(Sprite);
        static partial void Read(Type t, string file, ref Object result)
        {
            var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
            if (t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(Sprite)) tex.LoadImage(File.ReadAllBytes(file));
            else return;
            result = t == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
            result.name = tex.name;
        }
        static partial void Make(Type t, ref Object result)
        {
            if (t == typeof(Texture2D) || t == typeof(Texture)) result = new Texture2D(2, 2);
            else if (t == typeof(Sprite)) result = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            else if (t == typeof(AudioClip)) result = AudioClip.Create("", 1, 1, 44100, false);
            else if (t == typeof(Material)) result = new Material(Shader.Find("Standard"));
            else if (t == typeof(Shader)) result = Shader.Find("Standard");
            else if (t == typeof(RenderTexture)) result = new RenderTexture(2, 2, 0);
        }
    }

    // PNG (8-bit grey/RGB/RGBA/palette, non-interlaced) in and out; baseline JPEG in (any sampling) and out (4:4:4).
    internal static class ImageCodec
    {
        static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; return c; }).ToArray();
        static uint Crc(byte[] b, int o, int n) { uint c = 0xFFFFFFFF; for (int i = o; i < o + n; i++) c = crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8); return c ^ 0xFFFFFFFF; }
        static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            BE(s, (uint)data.Length);
            var b = new byte[4 + data.Length]; for (int i = 0; i < 4; i++) b[i] = (byte)type[i]; Array.Copy(data, 0, b, 4, data.Length);
            s.Write(b, 0, b.Length); BE(s, Crc(b, 0, b.Length));
        }
        static uint Adler(byte[] d) { uint a = 1, b = 0; foreach (var x in d) { a = (a + x) % 65521; b = (b + a) % 65521; } return b << 16 | a; }

        internal static byte[] EncodePng(int w, int h, Color32[] px)
        {
            var raw = new byte[(w * 4 + 1) * h];
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * w, o = y * (w * 4 + 1);
                for (int x = 0; x < w; x++) { var c = px[row + x]; raw[o + 1 + x * 4] = c.r; raw[o + 2 + x * 4] = c.g; raw[o + 3 + x * 4] = c.b; raw[o + 4 + x * 4] = c.a; }
            }
            var z = new MemoryStream(); z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionLevel.Optimal, true)) d.Write(raw, 0, raw.Length);
            BE(z, Adler(raw));
            var s = new MemoryStream();
            s.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream(); BE(ihdr, (uint)w); BE(ihdr, (uint)h); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(s, "IHDR", ihdr.ToArray()); Chunk(s, "IDAT", z.ToArray()); Chunk(s, "IEND", new byte[0]);
            return s.ToArray();
        }

        static int RdBE(byte[] b, int o) => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];
        internal static bool Decode(byte[] data, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (data == null || data.Length < 8) return false;
            if (data[0] == 0xFF && data[1] == 0xD8) return JpegSize(data, out w, out h, out px);
            if (data[0] != 137 || data[1] != 80) return false;
            int depth = 0, ctype = 0, interlace = 0; byte[] pal = null, trns = null;
            var idat = new MemoryStream();
            for (int o = 8; o + 8 <= data.Length;)
            {
                int len = RdBE(data, o); string type = System.Text.Encoding.ASCII.GetString(data, o + 4, 4); int p = o + 8;
                if (type == "IHDR") { w = RdBE(data, p); h = RdBE(data, p + 4); depth = data[p + 8]; ctype = data[p + 9]; interlace = data[p + 12]; }
                else if (type == "PLTE") pal = data.Skip(p).Take(len).ToArray();
                else if (type == "tRNS") trns = data.Skip(p).Take(len).ToArray();
                else if (type == "IDAT") idat.Write(data, p, len);
                else if (type == "IEND") break;
                o = p + len + 4;
            }
            // 8-bit samples, or 1/2/4-bit grey or palette indices packed into bytes.
            if ((depth != 8 && (depth > 4 || ctype % 3 != 0)) || interlace != 0 || w <= 0 || h <= 0) return false;
            int ch = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 3 ? 1 : ctype == 4 ? 2 : 4, stride = (w * ch * depth + 7) / 8, bpp = Math.Max(1, ch * depth / 8);
            var raw = new MemoryStream();
            idat.Position = 2;
            using (var d = new DeflateStream(idat, CompressionMode.Decompress)) d.CopyTo(raw);
            var r = raw.ToArray();
            if (r.Length < (stride + 1) * h) return false;
            var prev = new byte[stride]; var cur = new byte[stride];
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = r[y * (stride + 1)]; Array.Copy(r, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int add = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + add);
                }
                int row = (h - 1 - y) * w;
                var packed = cur;
                if (depth < 8) { cur = new byte[w]; for (int x = 0; x < w; x++) cur[x] = (byte)((packed[x * depth / 8] >> (8 - depth - x * depth % 8) & (1 << depth) - 1) * (ctype == 0 ? 255 / ((1 << depth) - 1) : 1)); }
                for (int x = 0; x < w; x++)
                {
                    int i = x * ch;
                    px[row + x] = ctype == 0 ? new Color32(cur[i], cur[i], cur[i], 255) : ctype == 4 ? new Color32(cur[i], cur[i], cur[i], cur[i + 1])
                        : ctype == 2 ? new Color32(cur[i], cur[i + 1], cur[i + 2], 255) : ctype == 6 ? new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3])
                        : new Color32(pal[cur[i] * 3], pal[cur[i] * 3 + 1], pal[cur[i] * 3 + 2], trns != null && cur[i] < trns.Length ? trns[cur[i]] : (byte)255);
                }
                cur = prev; prev = packed;
            }
            return true;
        }
        static int Paeth(int a, int b, int c) { int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c); return pa <= pb && pa <= pc ? a : pb <= pc ? b : c; }
        // Baseline (sequential, Huffman) JPEG, any sampling; a progressive file gives its size with grey pixels.
        static bool JpegSize(byte[] d, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            var qt = new int[4][]; var hts = new Dictionary<int, (int[] max, int[] ptr, int[] min, byte[] val)>();
            (int id, int h, int v, int tq, int td, int ta, int[] plane, int pred)[] comps = null;
            int ri = 0, o = 2; bool progressive = false;
            while (o + 4 <= d.Length)
            {
                if (d[o] != 0xFF) return false;
                int m = d[o + 1]; if (m == 0xD8 || (m >= 0xD0 && m <= 0xD7) || m == 0x01) { o += 2; continue; }
                int len = d[o + 2] << 8 | d[o + 3], p = o + 4, end = o + 2 + len;
                if (m == 0xDB) for (; p < end; p += 65) { var t = new int[64]; for (int i = 0; i < 64; i++) t[zig[i]] = d[p + 1 + i]; qt[d[p] & 3] = t; }
                else if (m == 0xC4)
                    while (p < end)
                    {
                        int tc = d[p], n = 0; var cnt = new int[17]; for (int i = 1; i <= 16; i++) n += cnt[i] = d[p + i];
                        var val = d.Skip(p + 17).Take(n).ToArray(); var max = new int[18]; var ptr = new int[17]; var min = new int[17];
                        for (int l = 1, code = 0, k = 0; l <= 16; l++, code <<= 1) { ptr[l] = k; min[l] = code; code += cnt[l]; k += cnt[l]; max[l] = cnt[l] > 0 ? code - 1 : -1; }
                        hts[tc] = (max, ptr, min, val); p += 17 + n;
                    }
                else if (m == 0xDD) ri = d[p] << 8 | d[p + 1];
                else if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[p + 1] << 8 | d[p + 2]; w = d[p + 3] << 8 | d[p + 4]; progressive = m != 0xC0 && m != 0xC1;
                    comps = Enumerable.Range(0, d[p + 5]).Select(i => ((int)d[p + 6 + i * 3], d[p + 7 + i * 3] >> 4, d[p + 7 + i * 3] & 15, (int)d[p + 8 + i * 3], 0, 0, (int[])null, 0)).ToArray();
                    if (progressive) { px = Enumerable.Repeat(new Color32(128, 128, 128, 255), w * h).ToArray(); return w > 0 && h > 0; }
                }
                else if (m == 0xDA && comps != null)
                {
                    for (int i = 0; i < d[p]; i++) { int k = Array.FindIndex(comps, c => c.id == d[p + 1 + i * 2]); comps[k].td = d[p + 2 + i * 2] >> 4; comps[k].ta = d[p + 2 + i * 2] & 15; }
                    return Scan(d, end, w, h, comps, qt, hts, ri, out px);
                }
                o = end;
            }
            return false;
        }
        static bool Scan(byte[] d, int pos, int w, int h, (int id, int h, int v, int tq, int td, int ta, int[] plane, int pred)[] cs, int[][] qt, Dictionary<int, (int[] max, int[] ptr, int[] min, byte[] val)> hts, int ri, out Color32[] px)
        {
            int hm = cs.Max(c => c.h), vm = cs.Max(c => c.v), mx = (w + 8 * hm - 1) / (8 * hm), my = (h + 8 * vm - 1) / (8 * vm);
            for (int i = 0; i < cs.Length; i++) cs[i].plane = new int[mx * cs[i].h * 8 * my * cs[i].v * 8];
            int bits = 0, nb = 0;
            int Bit()
            {
                if (nb == 0)
                {
                    if (pos >= d.Length) return 0;
                    bits = d[pos++]; if (bits == 0xFF) { if (d[pos] == 0) pos++; else { bits = 0; pos--; } }
                    nb = 8;
                }
                return bits >> --nb & 1;
            }
            int Recv(int s) { int v = 0; for (int i = 0; i < s; i++) v = v << 1 | Bit(); return s > 0 && v < 1 << (s - 1) ? v - (1 << s) + 1 : v; }
            int Dec((int[] max, int[] ptr, int[] min, byte[] val) t) { int code = 0; for (int l = 1; l <= 16; l++) { code = code << 1 | Bit(); if (code <= t.max[l]) return t.val[t.ptr[l] + code - t.min[l]]; } return 0; }
            var blk = new double[64]; var tmp = new double[64];
            for (int mcu = 0; mcu < mx * my; mcu++)
            {
                if (ri > 0 && mcu > 0 && mcu % ri == 0) { nb = 0; while (pos + 1 < d.Length && !(d[pos] == 0xFF && d[pos + 1] >= 0xD0 && d[pos + 1] <= 0xD7)) pos++; pos += 2; for (int i = 0; i < cs.Length; i++) cs[i].pred = 0; }
                for (int ci = 0; ci < cs.Length; ci++)
                    for (int by = 0; by < cs[ci].v; by++)
                        for (int bx = 0; bx < cs[ci].h; bx++)
                        {
                            var q = qt[cs[ci].tq]; Array.Clear(blk, 0, 64);
                            int s = Dec(hts[cs[ci].td]); cs[ci].pred += Recv(s); blk[0] = cs[ci].pred * q[0];
                            for (int k = 1; k < 64;)
                            {
                                int rs = Dec(hts[16 | cs[ci].ta]), r = rs >> 4; s = rs & 15;
                                if (s == 0) { if (r != 15) break; k += 16; continue; }
                                k += r; if (k > 63) break; blk[zig[k]] = Recv(s) * q[zig[k]]; k++;
                            }
                            for (int y = 0; y < 8; y++) for (int x = 0; x < 8; x++) { double v = 0; for (int u = 0; u < 8; u++) v += (u == 0 ? Math.Sqrt(0.5) : 1) * blk[y * 8 + u] * cosT[u * 8 + x]; tmp[y * 8 + x] = v / 2; }
                            int pw = mx * cs[ci].h * 8, ox = (mcu % mx * cs[ci].h + bx) * 8, oy = (mcu / mx * cs[ci].v + by) * 8;
                            for (int x = 0; x < 8; x++) for (int y = 0; y < 8; y++) { double v = 0; for (int u = 0; u < 8; u++) v += (u == 0 ? Math.Sqrt(0.5) : 1) * tmp[u * 8 + x] * cosT[u * 8 + y]; cs[ci].plane[(oy + y) * pw + ox + x] = (int)Math.Round(v / 2) + 128; }
                        }
            }
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int S(int i) => cs[i].plane[(y * cs[i].v / vm) * mx * cs[i].h * 8 + x * cs[i].h / hm];
                    byte B(double v) => (byte)Mathf.Clamp((float)Math.Round(v), 0, 255);
                    double Y = S(0), cb = cs.Length > 2 ? S(1) - 128 : 0, cr = cs.Length > 2 ? S(2) - 128 : 0;
                    px[(h - 1 - y) * w + x] = new Color32(B(Y + 1.402 * cr), B(Y - 0.344136 * cb - 0.714136 * cr), B(Y + 1.772 * cb), 255);
                }
            return true;
        }
        // Baseline JPEG with the standard tables (ITU T.81 annex K), 4:4:4 sampling.
        static readonly double[] cosT = Enumerable.Range(0, 64).Select(i => Math.Cos((2 * (i % 8) + 1) * (i / 8) * Math.PI / 16)).ToArray();
        static readonly byte[] zig = { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
        static readonly byte[] lumQ = { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
        static readonly byte[] chrQ = { 17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
        static readonly byte[] dcLumBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 }, dcVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        static readonly byte[] dcChrBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        static readonly byte[] acLumBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        static readonly byte[] acLumVals = Hex("01020300041105122131410613516107227114328191a1082342b1c11552d1f02433627282090a161718191a25262728292a3435363738393a434445464748494a535455565758595a636465666768696a737475767778797a838485868788898a92939495969798999aa2a3a4a5a6a7a8a9aab2b3b4b5b6b7b8b9bac2c3c4c5c6c7c8c9cad2d3d4d5d6d7d8d9dae1e2e3e4e5e6e7e8e9eaf1f2f3f4f5f6f7f8f9fa");
        static readonly byte[] acChrBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        static readonly byte[] acChrVals = Hex("000102031104052131061241510761711322328108144291a1b1c109233352f0156272d10a162434e125f11718191a262728292a35363738393a434445464748494a535455565758595a636465666768696a737475767778797a82838485868788898a92939495969798999aa2a3a4a5a6a7a8a9aab2b3b4b5b6b7b8b9bac2c3c4c5c6c7c8c9cad2d3d4d5d6d7d8d9dae2e3e4e5e6e7e8e9eaf2f3f4f5f6f7f8f9fa");
        static byte[] Hex(string s) => Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
        static (int code, int len)[] Codes(byte[] bits, byte[] vals)
        {
            var t = new (int, int)[256]; int code = 0, k = 0;
            for (int l = 1; l <= 16; l++) { for (int i = 0; i < bits[l - 1]; i++) t[vals[k++]] = (code++, l); code <<= 1; }
            return t;
        }
        sealed class Bits
        {
            public MemoryStream s = new MemoryStream(); int acc, n;
            public void Put(int code, int len) { for (int i = len - 1; i >= 0; i--) { acc = acc << 1 | (code >> i & 1); if (++n == 8) { s.WriteByte((byte)acc); if (acc == 0xFF) s.WriteByte(0); acc = n = 0; } } }
            public void Flush() { while (n != 0) Put(1, 1); }
        }
        internal static byte[] EncodeJpg(int w, int h, Color32[] px, int quality)
        {
            quality = Mathf.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            byte[] Q(byte[] b) => b.Select(v => (byte)Mathf.Clamp((v * scale + 50) / 100, 1, 255)).ToArray();
            var ql = Q(lumQ); var qc = Q(chrQ);
            var dcl = Codes(dcLumBits, dcVals); var dcc = Codes(dcChrBits, dcVals); var acl = Codes(acLumBits, acLumVals); var acc = Codes(acChrBits, acChrVals);
            var o = new MemoryStream();
            void W(params byte[] b) => o.Write(b, 0, b.Length);
            W(0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0);
            W(0xFF, 0xDB, 0, 132, 0); foreach (var i in zig) W(ql[i]); W(1); foreach (var i in zig) W(qc[i]);
            W(0xFF, 0xC0, 0, 17, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1);
            void Dht(int cls, byte[] bits, byte[] vals) { W(0xFF, 0xC4, (byte)((19 + vals.Length) >> 8), (byte)(19 + vals.Length), (byte)cls); W(bits); W(vals); }
            Dht(0x00, dcLumBits, dcVals); Dht(0x10, acLumBits, acLumVals); Dht(0x01, dcChrBits, dcVals); Dht(0x11, acChrBits, acChrVals);
            W(0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0);
            var bw = new Bits(); var pred = new int[3]; var blk = new float[64];
            for (int by = 0; by < h; by += 8)
                for (int bx = 0; bx < w; bx += 8)
                    for (int comp = 0; comp < 3; comp++)
                    {
                        for (int y = 0; y < 8; y++)
                            for (int x = 0; x < 8; x++)
                            {
                                var c = w * h == 0 ? default : px[(h - 1 - Math.Min(by + y, h - 1)) * w + Math.Min(bx + x, w - 1)];
                                float r = c.r, g = c.g, b = c.b;
                                blk[y * 8 + x] = comp == 0 ? 0.299f * r + 0.587f * g + 0.114f * b - 128 : comp == 1 ? -0.168736f * r - 0.331264f * g + 0.5f * b : 0.5f * r - 0.418688f * g - 0.081312f * b;
                            }
                        var q = comp == 0 ? ql : qc; var dc = comp == 0 ? dcl : dcc; var ac = comp == 0 ? acl : acc;
                        var coef = new int[64]; var tmp = new double[64];
                        for (int y = 0; y < 8; y++) for (int u = 0; u < 8; u++) { double s = 0; for (int x = 0; x < 8; x++) s += blk[y * 8 + x] * cosT[u * 8 + x]; tmp[y * 8 + u] = s; }
                        for (int v = 0; v < 8; v++)
                            for (int u = 0; u < 8; u++)
                            {
                                double sum = 0;
                                for (int y = 0; y < 8; y++) sum += tmp[y * 8 + u] * cosT[v * 8 + y];
                                sum *= 0.25 * (u == 0 ? Math.Sqrt(0.5) : 1) * (v == 0 ? Math.Sqrt(0.5) : 1);
                                coef[v * 8 + u] = (int)Math.Round(sum / q[v * 8 + u]);
                            }
                        int diff = coef[0] - pred[comp]; pred[comp] = coef[0];
                        Emit(bw, dc, diff, 0);
                        int run = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int v = coef[zig[k]];
                            if (v == 0) { run++; continue; }
                            while (run > 15) { bw.Put(ac[0xF0].code, ac[0xF0].len); run -= 16; }
                            Emit(bw, ac, v, run); run = 0;
                        }
                        if (run > 0) bw.Put(ac[0].code, ac[0].len);
                    }
            bw.Flush();
            var body = bw.s.ToArray(); o.Write(body, 0, body.Length);
            W(0xFF, 0xD9);
            return o.ToArray();
        }
        static void Emit(Bits bw, (int code, int len)[] table, int v, int run)
        {
            int a = Math.Abs(v), size = 0; while (a > 0) { size++; a >>= 1; }
            var e = table[run << 4 | size]; bw.Put(e.code, e.len);
            if (size > 0) bw.Put(v < 0 ? v - 1 + (1 << size) : v, size);
        }
    }
}

namespace UnityEngine.U2D
{
    public partial class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        public string tag => name;
        // The atlas art is not shipped: each asked-for sprite is a blank placeholder with that name.
        public Sprite GetSprite(string name)
        {
            // Each name is cached, so repeated calls return the same Sprite object, and no name
            // ever gives null. Unity returns a new clone on each call and null for a name not in
            // the atlas.
            if (!sprites.TryGetValue(name, out var s)) sprites[name] = s = (Sprite)AssetDatabaseFiles.Placeholder(typeof(Sprite), name);
            return s;
        }
    }
}
