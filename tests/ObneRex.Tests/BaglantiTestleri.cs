using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace ObneRex.Tests
{
    public class BaglantiTestleri
    {
        readonly ITestOutputHelper cik;
        public BaglantiTestleri(ITestOutputHelper c) { cik = c; }

        static int BosPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        [Fact]
        public void Kesif()
        {
            int port = BosPort();
            using var sunucu = ObneRex.Sunucu.SunucuProgram.Baslat("127.0.0.1", port, "9.9.9");
            var sw = System.Diagnostics.Stopwatch.StartNew();
            Oyun.Baslat("-sunucu", "http://127.0.0.1:" + port, "-kod", "ks aaaa bbbb");
            cik.WriteLine("kod " + Baglanti.I.Kod + " durum " + Baglanti.I.DurumMetni);
            bool ok = Oyun.Bekle(() => Baglanti.I.DurumMetni == "Oyun kodu geçerli değil", 10);
            cik.WriteLine(ok + " " + Baglanti.I.DurumMetni + " frames " + Time.frameCount + " ms " + sw.ElapsedMilliseconds);
            ok = Oyun.Bekle(() => Baglanti.I.YeniSurum != null, 10);
            cik.WriteLine("surum " + ok + " " + Baglanti.I.YeniSurum);
            Func<RawImage[]> resimler = () => UnityEngine.Object.FindObjectsByType<RawImage>(FindObjectsSortMode.None).Where(r => r.name == "R").ToArray();
            cik.WriteLine("resim sayisi " + resimler().Length);
            ok = Oyun.Bekle(() => resimler().Length > 0 && resimler().All(r => r.texture != null), 10);
            cik.WriteLine("resimler " + ok + " " + resimler().Length + " " + string.Join(",", resimler().Select(r => r.texture != null)));
            Ayarlar.I.MenuGoster(true);
            Oyun.Kare();
            cik.WriteLine(Oyun.Metinler());
            foreach (var l in Oyun.Log) cik.WriteLine("LOG " + l);
        }

        [Fact]
        public void KesifDemo()
        {
            Oyun.Baslat("-sunucu", "http://127.0.0.1:9");
            var tf = typeof(Demo).GetField("t", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            cik.WriteLine("t " + tf.GetValue(null) + " ti " + typeof(Demo).TypeInitializer + " acik " + Hediyeler.eylemAcik);
            typeof(Demo).TypeInitializer.Invoke(null, null);
            cik.WriteLine("t " + tf.GetValue(null));
            tf.SetValue(null, null);
            typeof(Demo).TypeInitializer.Invoke(null, null);
            cik.WriteLine("t " + tf.GetValue(null));
            cik.WriteLine("durum " + Baglanti.I.DurumMetni + " deneme " + Baglanti.I.Deneme);
            Oyun.Sure(10);
            cik.WriteLine("once: " + UnityEngine.Object.FindObjectsByType<Text>(FindObjectsSortMode.None).Count(t => t.text.Contains("<color=#FFD54A>")));
            cik.WriteLine("t2 " + tf.GetValue(null));
            Ayarlar.I.Hazirim();
            int onceki = 0;
            for (int i = 0; i < 60 * 30; i++)
            {
                Oyun.Kare();
                int n = UnityEngine.Object.FindObjectsByType<Text>(FindObjectsSortMode.None).Count(t => t.text.Contains("<color=#FFD54A>"));
                if (n != onceki) { cik.WriteLine(Time.unscaledTime + " t=" + Time.time + " " + n + " " + string.Join(" | ", UnityEngine.Object.FindObjectsByType<Text>(FindObjectsSortMode.None).Where(t => t.text.Contains("<color=#FFD54A>")).Select(t=>t.text))); onceki = n; }
            }
            foreach (var l in Oyun.Log) cik.WriteLine("LOG " + l);
        }
    }
}
