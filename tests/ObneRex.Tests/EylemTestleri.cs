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
            var sw = Stopwatch.StartNew();
            Oyun.Baslat();
            cikti.WriteLine("baslat " + sw.ElapsedMilliseconds);
            sw.Restart();
            Oyun.Hazir();
            cikti.WriteLine("hazir " + sw.ElapsedMilliseconds);
            sw.Restart();
            Oyun.Sure(10);
            cikti.WriteLine("10 sn " + sw.ElapsedMilliseconds + " seviye " + GameManager.I.Seviye + " " + GameManager.I.Durum + " " + BombController.I.Kalan);
            sw.Restart();
            for (int n = 2; n <= 100; n++) { GameManager.I.SeviyeDegistir(1); Oyun.Kare(); }
            cikti.WriteLine("100 " + sw.ElapsedMilliseconds);
            sw.Restart();
            Oyun.Kare(10);
            cikti.WriteLine("10 kare " + sw.ElapsedMilliseconds);
            sw.Restart();
            Oyun.Baslat();
            cikti.WriteLine("baslat2 " + sw.ElapsedMilliseconds);
            cikti.WriteLine(string.Join("\n", Oyun.Hatalar()));
        }
    }
}
