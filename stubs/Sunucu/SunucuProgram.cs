// Stand-in for the relay server that the game talks to (not part of this repository): answers
// the HTTP requests of Baglanti (/durum, /indir/kaos/surum.json), NasilOynanir
// (/api/hediye-resimleri) and AvatarLoader (/img) with fixed data. No /ws socket.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ObneRex.Sunucu
{
    public static class SunucuProgram
    {
        // Hediyeler.TABLO (src/KickChat.cs) names in Hediyeler.Sade form: NasilOynanir stores the
        // map keys as they come and Kart looks them up by Sade(name).
        static readonly string[] HEDIYELER =
        {
            "rose", "rosa", "friendshipnecklace", "tinydiny", "goatbusker",
            "doughnut", "hatandmustache", "handheart", "moneygun", "moneyrain"
        };

        static readonly JsonSerializerOptions JSON = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly byte[] RESIM = Png(8, 8);

        public static int Main(string[] args)
        {
            if (args.Length < 3 || !int.TryParse(args[1], out int port))
            {
                Console.Error.WriteLine("kullanım: Sunucu <adres> <port> <sürüm>   (ör. 127.0.0.1 8765 1.2.3)");
                return 2;
            }
            using var dur = new ManualResetEventSlim();
            // Cancel the default termination so the listener is closed before exiting.
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; dur.Set(); });
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; dur.Set(); });
            using (Baslat(args[0], port, args[2]))
            {
                Console.WriteLine("Dinleniyor: " + Kok(args[0], port) + "/");
                dur.Wait();
            }
            return 0;
        }

        /// <summary>Starts listening in the background; disposing the result stops the server.</summary>
        public static IDisposable Baslat(string adres, int port, string surum)
        {
            string kok = Kok(adres, port);
            var dinleyici = new HttpListener();
            dinleyici.Prefixes.Add(kok + "/");
            dinleyici.Start();
            Task.Run(async () =>
            {
                while (dinleyici.IsListening)
                {
                    HttpListenerContext c;
                    try { c = await dinleyici.GetContextAsync(); }
                    catch (Exception) { break; }
                    _ = Task.Run(() => Yanitla(c, kok, surum));
                }
            });
            return dinleyici;
        }

        // IPv6 literals need brackets in a URL.
        static string Kok(string adres, int port)
            => "http://" + (adres.Contains(':') ? "[" + adres + "]" : adres) + ":" + port;

        static void Yanitla(HttpListenerContext c, string kok, string surum)
        {
            var yol = c.Request.HttpMethod == "GET" ? c.Request.Url.AbsolutePath : "";
            try
            {
                if (yol == "/durum")
                    Json(c, new Dictionary<string, object> { ["ok"] = false, ["mesaj"] = "Oyun kodu geçerli değil" });
                else if (yol == "/indir/kaos/surum.json")
                    Json(c, new Dictionary<string, object> { ["ok"] = true, ["surum"] = surum });
                else if (yol == "/api/hediye-resimleri")
                {
                    var d = new Dictionary<string, object>();
                    foreach (var h in HEDIYELER) d[h] = kok + "/img?u=" + Uri.EscapeDataString(h);
                    Json(c, d);
                }
                else if (yol == "/img")
                    Gonder(c, 200, "image/png", RESIM);
                else
                    Gonder(c, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("bulunamadı"));
            }
            catch (Exception)
            {
                // The client went away; nothing to do.
            }
        }

        static void Json(HttpListenerContext c, Dictionary<string, object> d)
            => Gonder(c, 200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(d, JSON));

        static void Gonder(HttpListenerContext c, int kod, string tur, byte[] govde)
        {
            c.Response.StatusCode = kod;
            c.Response.ContentType = tur;
            c.Response.ContentLength64 = govde.Length;
            c.Response.OutputStream.Write(govde, 0, govde.Length);
            c.Response.Close();
        }

        /// <summary>White 8-bit RGB PNG of the given size.</summary>
        static byte[] Png(int en, int boy)
        {
            var ham = new MemoryStream();
            using (var z = new ZLibStream(ham, CompressionLevel.Optimal, true))
                for (int y = 0; y < boy; y++)
                {
                    z.WriteByte(0);                                 // filter type: none
                    for (int i = 0; i < en * 3; i++) z.WriteByte(255);
                }
            var ihdr = new byte[13];
            BuyukSonlu(ihdr, 0, (uint)en);
            BuyukSonlu(ihdr, 4, (uint)boy);
            ihdr[8] = 8; ihdr[9] = 2;                               // bit depth 8, colour type RGB
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Parca(png, "IHDR", ihdr);
            Parca(png, "IDAT", ham.ToArray());
            Parca(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // A chunk is length, type, data, then the CRC32 of type and data.
        static void Parca(Stream s, string tur, byte[] veri)
        {
            var p = new byte[veri.Length + 12];
            BuyukSonlu(p, 0, (uint)veri.Length);
            Encoding.ASCII.GetBytes(tur, 0, 4, p, 4);
            veri.CopyTo(p, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < veri.Length + 8; i++)
            {
                crc ^= p[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            BuyukSonlu(p, veri.Length + 8, ~crc);
            s.Write(p, 0, p.Length);
        }

        static void BuyukSonlu(byte[] b, int i, uint v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }
    }
}
