using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>
    /// One run of the built host (copied next to the tests) as a user starts it, in its own data
    /// folder; the relay link points at a closed loopback port.
    /// </summary>
    public sealed class Calisma
    {
        readonly Process p;
        readonly StringBuilder hata = new StringBuilder();
        readonly string kip;
        public readonly string Klasor, Veri;

        public Calisma(string kok, string kip, params string[] ek)
        {
            this.kip = kip;
            Klasor = Path.Combine(kok, kip.TrimStart('-'));
            Veri = Path.Combine(kok, kip.TrimStart('-') + "-veri");
            var bilgi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // persistentDataPath lives under LocalApplicationData, which follows XDG_DATA_HOME.
            bilgi.Environment["XDG_DATA_HOME"] = Veri;
            foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Oynatici.dll"), "-sunucu", "http://127.0.0.1:9", kip, Klasor }.Concat(ek))
                bilgi.ArgumentList.Add(a);
            p = new Process { StartInfo = bilgi };
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (hata) hata.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        /// <summary>Waits for the program to quit by itself, cleanly, and gives the mode's folder.</summary>
        public string Bitis(int sn)
        {
            if (!p.WaitForExit(sn * 1000))
            {
                p.Kill(true);
                Assert.Fail(kip + " did not end within " + sn + " s\n" + hata);
            }
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            Assert.DoesNotContain("HATA:", hata.ToString());
            Assert.DoesNotContain("Exception", hata.ToString());
            return Klasor;
        }

        public void Durdur()
        {
            if (!p.HasExited) { p.Kill(true); p.WaitForExit(); }
            p.Dispose();
        }
    }

    /// <summary>The tested modes, started side by side (the host paces them to wall time) when the first test needs them.</summary>
    public sealed class Kipler : IDisposable
    {
        readonly string kok = Path.Combine(Path.GetTempPath(), "obnerex-kip-" + Guid.NewGuid().ToString("N"));
        public readonly Calisma Pilot, Yol, Hediye, Reklam, Parkur;

        public Kipler()
        {
            Pilot = new Calisma(kok, "-pilot", "6");
            Yol = new Calisma(kok, "-yolkare", "-screen-width", "540", "-screen-height", "960");
            Hediye = new Calisma(kok, "-hediyekare");
            Reklam = new Calisma(kok, "-reklamkare");
            Parkur = new Calisma(kok, "-parkurtesti");
        }

        public void Dispose()
        {
            foreach (var c in new[] { Pilot, Yol, Hediye, Reklam, Parkur }) c.Durdur();
            Directory.Delete(kok, true);
        }
    }

    /// <summary>The command-line modes as a user starts them, each run to its own end.</summary>
    public class KipTestleri : IClassFixture<Kipler>
    {
        readonly Kipler kipler;
        public KipTestleri(Kipler kipler) { this.kipler = kipler; }

        /// <summary>Width and height of a saved image, decoded.</summary>
        static (int, int) Boyu(string yol)
        {
            var r = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(yol));
            return (r.Width, r.Height);
        }

        [Fact]
        public void PilotSuresiBitinceOzetYazipKapanir()
        {
            string klasor = kipler.Pilot.Bitis(120);
            var satir = File.ReadAllLines(Path.Combine(klasor, "pilot.txt"));
            // Level 1's swinging obstacles knock him down twice on the way.
            Assert.Equal(new[] { "baygin z=12 seviye=1", "baygin z=24 seviye=1" }, satir.Where(s => s.StartsWith("baygin")));
            Assert.Contains(satir, s => s.StartsWith("t="));
            Assert.StartsWith("OZET sure=6 seviye=1 baygin=2 ", satir[^1]);
            // An automatic session never writes over the saved settings.
            Assert.False(File.Exists(Path.Combine(kipler.Pilot.Veri, "ObneRex", "ayarlar.json")));
        }

        [Fact]
        public void YolkareCheckpointPatlamaVeWinGecisleriniYazarKareleriEkranBoyunda()
        {
            string klasor = kipler.Yol.Bitis(180);
            var satir = File.ReadAllLines(Path.Combine(klasor, "yol.txt"));
            string Durum(string adim) => satir.Single(l => l.StartsWith(adim + " |")).Split('|')[1];
            Assert.StartsWith(" seviye=2 durum=Kosuyor", Durum("cp0 sonra"));
            Assert.StartsWith(" seviye=3 durum=Kosuyor", Durum("cp1 sonra"));
            Assert.StartsWith(" seviye=4 durum=Kosuyor", Durum("cp2 sonra"));
            Assert.StartsWith(" seviye=4 durum=Patladi", Durum("patladi"));
            Assert.StartsWith(" seviye=4 durum=Kosuyor", Durum("patlama sonra (ayni seviye beklenir)"));
            Assert.StartsWith(" seviye=100 durum=Gecis", Durum("win"));
            Assert.StartsWith(" seviye=1 durum=Bekliyor", Durum("win sonra (seviye 1 beklenir)"));
            var kareler = Directory.GetFiles(klasor, "*.png");
            Assert.Equal(14, kareler.Length);
            Assert.All(kareler, k => Assert.Equal((540, 960), Boyu(k)));
        }

        [Fact]
        public void HediyekareHerHediyeninEyleminiVeEtkisiniYazar()
        {
            string klasor = kipler.Hediye.Bitis(180);
            var satir = File.ReadAllLines(Path.Combine(klasor, "hediye.txt"));
            Assert.Equal(13, satir.Length);
            Assert.Equal(13, Directory.GetFiles(klasor, "*.png").Length);
            Assert.StartsWith("Rose -> Saplak win 0->0 ", satir[0]);
            Assert.EndsWith("baygin=True", satir[0]);
            Assert.Matches(@"^Hand Heart -> Ters win 0->0 ters=[1-9]", satir[1]);
            Assert.Matches(@"^G\.O\.A\.T\. Busker -> Buz .* buz=[1-9]", satir[3]);
            Assert.Matches(@"^Hat and Mustache -> Kalkan .* kalkan=[1-9]", satir[5]);
            // The shield keeps the second slap off.
            Assert.StartsWith("Rose -> Saplak", satir[6]);
            Assert.EndsWith("baygin=False", satir[6]);
            Assert.StartsWith("Money Gun -> Win50 win 0->50 ", satir[7]);
            Assert.StartsWith("Money Rain -> WinSil win 50->0 ", satir[8]);
            Assert.StartsWith("Perfume -> Yok ", satir[11]);
        }

        [Fact]
        public void ReklamkareSahneninHerKaresiniJpgYazar()
        {
            string klasor = kipler.Reklam.Bitis(180);
            // The default scene lasts 4.5 s: 270 frames at 60 a second, drawn at 1080×1920.
            var kareler = Directory.GetFiles(klasor, "*.jpg").OrderBy(k => k).ToArray();
            Assert.Equal(270, kareler.Length);
            Assert.Equal("k_00269.jpg", Path.GetFileName(kareler[^1]));
            Assert.Equal((1080, 1920), Boyu(kareler[0]));
        }

        [Fact]
        public void ParkurtestiGecitVeLazerTetiginiDuvarSaymaz()
        {
            string klasor = kipler.Parkur.Bitis(180);
            var satir = File.ReadAllLines(Path.Combine(klasor, "parkur.txt"));
            // The checkpoint's and the slide-under laser's triggers let the runner through.
            Assert.DoesNotContain(satir, s => s.Contains("yol kapali"));
            Assert.Contains(satir, s => s.Contains(" pres ") && s.Contains(" bant "));
            Assert.Contains("merdiven denemesi 6 / 6", satir);
            Assert.StartsWith("OZET HATA 0 ", satir[^1]);
        }
    }
}
