using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace ObneRex.Tests
{
    public class EylemTestleri
    {
        readonly ITestOutputHelper cikti;
        public EylemTestleri(ITestOutputHelper c) { cikti = c; }

        [Fact]
        public void Kesif()
        {
            LevelGenerator.ZorlaModul = 5;
            try { typeof(LevelGenerator).TypeInitializer.Invoke(null, null); } catch (System.Exception e) { cikti.WriteLine("HATA " + e); }
            cikti.WriteLine("dene " + LevelGenerator.ZorlaModul);
            var sw = Stopwatch.StartNew();
            Oyun.Baslat();
            cikti.WriteLine("baslat " + sw.ElapsedMilliseconds + " zorla " + LevelGenerator.ZorlaModul + " " + typeof(LevelGenerator).TypeInitializer);
            sw.Restart();
            for (int n = 2; n <= 100; n++) GameManager.I.SeviyeBasla(n);
            cikti.WriteLine("100 " + sw.ElapsedMilliseconds);
            sw.Restart();
            Oyun.Kare(10);
            cikti.WriteLine("10 kare " + sw.ElapsedMilliseconds);
            var lg = LevelGenerator.I.transform;
            foreach (Transform t in lg) cikti.WriteLine(t.name + " " + t.localPosition);
            var ortak = new[] { "Dikme", "Taban", "Direk", "Reklam", "KenarProfil", "Cizgi", "Zemin", "Alt", "PlatformSerit", "ReklamDuvar", "Korkuluk", "AltKorkuluk", "Duvar", "Kemer", "Bitis", "Baslangic", "Kusak", "Capraz" };
            foreach (int n in new[] { 1, 2, 5, 10, 30, 60, 99, 100 })
            {
                GameManager.I.SeviyeBasla(n);
                var k = lg.Find("Seviye_" + n);
                for (int i = 0; i < 4; i++)
                {
                    var adlar = k.Cast<Transform>().Where(c => !ortak.Contains(c.name) && c.localPosition.z >= 8 + 18 * i && c.localPosition.z < 26 + 18 * i).Select(c => c.name).Distinct();
                    cikti.WriteLine(n + "/" + i + ": " + string.Join(",", adlar));
                }
            }
            cikti.WriteLine(string.Join("\n", Oyun.Hatalar()));
        }
    }
}
