// Stand-in for the Unity engine's textures and screen capture (not the engine's code): a Texture2D
// keeps RGBA32 pixels with the bottom row first, as the engine does, decodes PNG/JPG with
// StbImageSharp and encodes with StbImageWriteSharp (image files start at the top row). Nothing is
// rendered: a render texture holds no pixels, ReadPixels gives blank pixels and ScreenCapture a
// blank image of Screen.width by Screen.height.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        internal int genislik, yukseklik;
        protected Texture() { }
        public int width => genislik;
        public int height => yukseklik;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D beyaz;
        Color32[] pikseller;
        TextureFormat bicim;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Failed to create texture because of invalid parameters: " + width + "x" + height);
            bicim = textureFormat;
            genislik = width; yukseklik = height;
            pikseller = new Color32[width * height];
            if (bicim == TextureFormat.RGB24) Array.Fill(pikseller, new Color32(0, 0, 0, 255));
        }

        /// <summary>The engine's 4x4 white texture.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (!beyaz)
                {
                    beyaz = new Texture2D(4, 4) { name = "UnityWhite" };
                    Array.Fill(beyaz.pikseller, new Color32(255, 255, 255, 255));
                }
                return beyaz;
            }
        }

        /// <summary>A texture without alpha reads back opaque.</summary>
        Color32 Bicimle(Color32 c) => bicim == TextureFormat.RGB24 ? new Color32(c.r, c.g, c.b, 255) : c;

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pikseller.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            for (int i = 0; i < pikseller.Length; i++) pikseller[i] = Bicimle(colors[i]);
        }
        /// <summary>Nothing to upload to a graphics card.</summary>
        public void Apply(bool updateMipmaps = true) { }

        /// <summary>Copies from the active render texture (the screen when none): nothing was drawn there, so the pixels are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int x1 = Math.Min(genislik, destX + (int)source.width), y1 = Math.Min(yukseklik, destY + (int)source.height);
            for (int y = Math.Max(0, destY); y < y1; y++)
                for (int x = Math.Max(0, destX); x < x1; x++) pikseller[y * genislik + x] = Bicimle(default);
        }

        /// <summary>PNG or JPG bytes: the texture takes the image's size and becomes RGBA32.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!Coz(data, out var px, out int w, out int h)) return false;
            pikseller = px; genislik = w; yukseklik = h; bicim = TextureFormat.RGBA32;
            return true;
        }

        public byte[] EncodeToPNG() => Kodla(false, 0);
        public byte[] EncodeToJPG(int quality = 75) => Kodla(true, Math.Clamp(quality, 1, 100));

        byte[] Kodla(bool jpg, int kalite)
        {
            int k = jpg || bicim == TextureFormat.RGB24 ? 3 : 4;
            var veri = new byte[genislik * yukseklik * k];
            for (int y = 0; y < yukseklik; y++)
            {
                int s = (yukseklik - 1 - y) * genislik * k;
                for (int x = 0; x < genislik; x++, s += k)
                {
                    var c = pikseller[y * genislik + x];
                    veri[s] = c.r; veri[s + 1] = c.g; veri[s + 2] = c.b;
                    if (k == 4) veri[s + 3] = c.a;
                }
            }
            var bilesen = k == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue;
            using var akis = new MemoryStream();
            var yazici = new StbImageWriteSharp.ImageWriter();
            if (jpg) yazici.WriteJpg(veri, genislik, yukseklik, bilesen, akis, kalite);
            else yazici.WritePng(veri, genislik, yukseklik, bilesen, akis);
            return akis.ToArray();
        }

        /// <summary>PNG or JPG bytes to RGBA32 pixels, bottom row first; thread-safe, so a download can decode on its task.</summary>
        internal static bool Coz(byte[] veri, out Color32[] px, out int w, out int h)
        {
            px = null; w = h = 0;
            bool png = veri != null && veri.Length > 8 && veri[0] == 0x89 && veri[1] == (byte)'P' && veri[2] == (byte)'N' && veri[3] == (byte)'G';
            bool jpg = veri != null && veri.Length > 3 && veri[0] == 0xFF && veri[1] == 0xD8;
            if (!png && !jpg) return false;
            StbImageSharp.ImageResult r;
            try { r = StbImageSharp.ImageResult.FromMemory(veri, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (r == null || r.Data == null || r.Width <= 0 || r.Height <= 0) return false;
            w = r.Width; h = r.Height;
            px = new Color32[w * h];
            var d = r.Data;
            for (int y = 0; y < h; y++)
            {
                int s = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++, s += 4) px[y * w + x] = new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]);
            }
            return true;
        }

        /// <summary>A texture over decoded pixels (a finished download).</summary>
        internal static Texture2D Pikselden(Color32[] px, int w, int h)
        {
            var t = new Texture2D(w, h, TextureFormat.RGBA32, false);
            t.pikseller = px;
            return t;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            genislik = width; yukseklik = height;
        }
        public static RenderTexture active { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool Create() => true;
    }

    public static class ScreenCapture
    {
        /// <summary>A blank image of the screen's size, written at once (the engine writes it at the end of the frame).</summary>
        public static void CaptureScreenshot(string filename)
        {
            try { File.WriteAllBytes(filename, CaptureScreenshotAsTexture().EncodeToPNG()); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) { Debug.LogError("CaptureScreenshot: " + e.Message); }
        }
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Math.Max(1, Screen.width), Math.Max(1, Screen.height), TextureFormat.RGB24, false);
    }
}
