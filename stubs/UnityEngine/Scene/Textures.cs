// Stand-in for the Unity engine: textures; Texture2D keeps its pixels and writes real PNG files, the others hold their settings.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    // Pixels run row by row from the bottom-left corner, as in Unity.
    public class Texture2D : Texture
    {
        Color[] pixels;
        readonly TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// mipChain and linear are not used, so no mipmaps are made; in Unity they build a mip
        /// chain and choose linear or sRGB sampling.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture2D needs a positive size");
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        static int Wrap(int v, int size) { return ((v % size) + size) % size; }
        public Color GetPixel(int x, int y) { return pixels[Wrap(y, height) * width + Wrap(x, width)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = format == TextureFormat.RGB24 ? new Color(color.r, color.g, color.b, 1f) : color;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) { SetPixels(colors.Select(c => (Color)c).ToArray()); }
        // There is no GPU copy to upload to.
        public void Apply() { }

        // Reads from the screen, which nothing draws on: it shows the main camera's clear colour.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var cam = Camera.main;
            var clear = cam ? cam.backgroundColor : Color.black;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, clear);
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b);
                    if (alpha) raw.WriteByte(c.a);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // A baseline JPEG, quality 75 as Unity's default, with one Huffman table of 8-bit codes for every symbol.
        public byte[] EncodeToJPG()
        {
            int[] zigzag = { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
                35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
            int[] luma = { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
                18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
            int[] corner = { 17, 18, 24, 47, 18, 21, 26, 66, 24, 26, 56, 99, 47, 66, 99, 99 };
            int[] chroma = Enumerable.Range(0, 64).Select(i => i % 8 < 4 && i < 32 ? corner[i / 8 * 4 + i % 8] : 99).ToArray();
            var quant = new[] { luma, chroma }.Select(t => t.Select(v => Mathf.Clamp((v * 50 + 50) / 100, 1, 255)).ToArray()).ToArray();
            byte[] dc = Enumerable.Range(0, 12).Select(i => (byte)i).ToArray();
            byte[] ac = new byte[] { 0x00, 0xF0 }.Concat(Enumerable.Range(0, 160).Select(i => (byte)((i / 10) << 4 | (i % 10 + 1)))).ToArray();
            var cos = Enumerable.Range(0, 64).Select(i => (i < 8 ? Mathf.Sqrt(0.125f) : 0.5f) * Mathf.Cos((2 * (i % 8) + 1) * (i / 8) * Mathf.PI / 16f)).ToArray();

            var o = new MemoryStream();
            void Marker(int code, params byte[][] parts)
            {
                int length = 2 + parts.Sum(p => p.Length);
                o.Write(new byte[] { 0xFF, (byte)code, (byte)(length >> 8), (byte)length });
                foreach (var p in parts) o.Write(p);
            }
            o.Write(new byte[] { 0xFF, 0xD8 });
            Marker(0xE0, new byte[] { 74, 70, 73, 70, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            Marker(0xDB, new byte[] { 0 }, zigzag.Select(i => (byte)quant[0][i]).ToArray(), new byte[] { 1 }, zigzag.Select(i => (byte)quant[1][i]).ToArray());
            Marker(0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
            byte[] Counts(int length, int n) { var c = new byte[16]; c[length - 1] = (byte)n; return c; }
            Marker(0xC4, new byte[] { 0x00 }, Counts(4, dc.Length), dc, new byte[] { 0x10 }, Counts(8, ac.Length), ac);
            Marker(0xDA, new byte[] { 3, 1, 0, 2, 0, 3, 0, 0, 63, 0 });

            int bits = 0, count = 0;
            void Put(int value, int n)
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    bits = bits << 1 | (value >> i & 1);
                    if (++count == 8) { o.WriteByte((byte)bits); if (bits == 0xFF) o.WriteByte(0); bits = count = 0; }
                }
            }
            void Code(byte[] table, int symbol) { Put(Array.IndexOf(table, (byte)symbol), table == dc ? 4 : 8); }
            int Size(int v) { int s = 0; for (v = Math.Abs(v); v > 0; v >>= 1) s++; return s; }
            void Value(int v, int s) { Put(v < 0 ? v + (1 << s) - 1 : v, s); }

            var previous = new int[3];
            var blocks = new float[3 * 64];
            var rows = new float[64];
            for (int by = 0; by < height; by += 8)
                for (int bx = 0; bx < width; bx += 8)
                {
                    for (int i = 0; i < 64; i++)
                    {
                        Color c = pixels[(height - 1 - Math.Min(by + i / 8, height - 1)) * width + Math.Min(bx + i % 8, width - 1)];
                        float r = Mathf.Clamp01(c.r) * 255f, g = Mathf.Clamp01(c.g) * 255f, b = Mathf.Clamp01(c.b) * 255f;
                        blocks[i] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
                        blocks[64 + i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
                        blocks[128 + i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
                    }
                    for (int comp = 0; comp < 3; comp++)
                    {
                        for (int y = 0; y < 8; y++)
                            for (int u = 0; u < 8; u++)
                            {
                                float sum = 0f;
                                for (int x = 0; x < 8; x++) sum += cos[u * 8 + x] * blocks[comp * 64 + y * 8 + x];
                                rows[y * 8 + u] = sum;
                            }
                        var q = new int[64];
                        for (int v = 0; v < 8; v++)
                            for (int u = 0; u < 8; u++)
                            {
                                float sum = 0f;
                                for (int y = 0; y < 8; y++) sum += cos[v * 8 + y] * rows[y * 8 + u];
                                q[v * 8 + u] = (int)Math.Round(sum / quant[comp == 0 ? 0 : 1][v * 8 + u]);
                            }
                        int diff = q[0] - previous[comp], size = Size(diff);
                        previous[comp] = q[0];
                        Code(dc, size);
                        Value(diff, size);
                        int run = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int v = q[zigzag[k]];
                            if (v == 0) { run++; continue; }
                            for (; run > 15; run -= 16) Code(ac, 0xF0);
                            size = Size(v);
                            Code(ac, run << 4 | size);
                            Value(v, size);
                            run = 0;
                        }
                        if (run > 0) Code(ac, 0x00);
                    }
                }
            if (count > 0) Put(0x7F, 8 - count);
            o.Write(new byte[] { 0xFF, 0xD9 });
            return o.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            BigEndian(b, 8 + data.Length, crc ^ 0xFFFFFFFFu);
            s.Write(b);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// depth is not used here; in Unity it is the bit count of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public bool enableRandomWrite { get; set; }
        /// <summary>
        /// Create reports success and Release does nothing, since no GPU texture exists; in Unity
        /// they allocate and free it.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    // A video texture: nothing decodes video.
    public sealed class MovieTexture : Texture
    {
        public void Play() { }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    // There is no camera device: nothing plays and no frame arrives.
    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            width = requestedWidth;
            height = requestedHeight;
        }
        readonly string deviceName;
        public bool didUpdateThisFrame { get { return false; } }
        public void Play() { Debug.LogError("Could not start the webcam '" + deviceName + "': there is no such device."); }
        public void Stop() { }
        /// <summary>
        /// Hands back the given array untouched, or a new array of the requested size holding
        /// default Color32 values; Unity's fills it with the camera's latest frame.
        /// </summary>
        public Color32[] GetPixels32(Color32[] colors) { return colors ?? new Color32[width * height]; }
    }
}

namespace UnityEngine
{
    // A downloaded image is not decoded: its texture is a blank placeholder of the image's size (read from a
    // PNG's header; 1x1 for anything else).
    public partial class WWW
    {
        public Texture2D texture
        {
            get
            {
                var d = data;
                if (d.Length < 24 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return new Texture2D(1, 1);
                return new Texture2D(d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19], d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23]);
            }
        }
    }
}
