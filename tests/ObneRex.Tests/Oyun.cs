using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

// The engine stand-in is one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObneRex.Tests
{
    /// <summary>Starts the game as the host does, in a new world and data folder, and steps frames.</summary>
    static class Oyun
    {
        public static readonly List<string> Log = new List<string>();
        static readonly Assembly oyun = typeof(GameManager).Assembly;
        // The game's writable statics as their initializers set them, read before any test runs
        // the game: invoking a type initializer that has already run does not run it again.
        static readonly Dictionary<FieldInfo, object> ilk = oyun.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition && t.Namespace == "ObneRex")
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => f.GetValue(null));
        // Read-only caches that start empty are emptied again.
        static readonly object[] bosKoleksiyonlar = oyun.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition && t.Namespace == "ObneRex")
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => f.IsInitOnly).Select(f => f.GetValue(null))
            .Where(v => v is System.Collections.ICollection c && c.Count == 0).ToArray();

        static Oyun()
        {
            Application.logMessageReceived += (m, iz, t) => Log.Add((t == LogType.Log ? "" : t + ": ") + m);
        }

        /// <summary>A new program: empty scene, the game's statics as loaded, the given command line.</summary>
        public static void Sifirla(params string[] args)
        {
            Motor.Sifirla();
            Komut(args);
            foreach (var kv in ilk) kv.Key.SetValue(null, kv.Value);
            foreach (var k in bosKoleksiyonlar) k.GetType().GetMethod("Clear").Invoke(k, null);
            Log.Clear();
        }

        /// <summary>A new program with a new data folder and an empty scene.</summary>
        public static void Bos(params string[] args)
        {
            Motor.VeriYolu = Path.Combine(Path.GetTempPath(), "obnerex-test-" + Guid.NewGuid().ToString("N"));
            Sifirla(args);
        }

        /// <summary>A new start in a new data folder.</summary>
        public static void Baslat(params string[] args)
        {
            Bos(args);
            Motor.OyunuBaslat(oyun);
            Kare();
        }

        /// <summary>A new start that keeps the data folder, as the next run of the program.</summary>
        public static void YenidenBaslat(params string[] args)
        {
            Sifirla(args);
            Motor.OyunuBaslat(oyun);
            Kare();
        }

        /// <summary>
        /// The program's command line as Environment.GetCommandLineArgs gives it. The relay link
        /// goes to a closed loopback port unless the test gives its own -sunucu (the first wins).
        /// </summary>
        public static void Komut(params string[] args) =>
            typeof(Environment).GetField("s_commandLineArgs", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, new[] { "ObneRex" }.Concat(args).Concat(new[] { "-sunucu", "http://127.0.0.1:9" }).ToArray());

        public static void Kare(int n = 1)
        {
            for (int i = 0; i < n; i++) Motor.Kare();
        }

        /// <summary>Steps frames for the given seconds of unscaled time.</summary>
        public static void Sure(float sn) => Kare(Mathf.CeilToInt(sn * 60f));

        /// <summary>Steps frames until the condition holds; false if it never does in time.</summary>
        public static bool Bekle(Func<bool> kosul, float sn)
        {
            for (int i = 0; i < sn * 60f; i++)
            {
                if (kosul()) return true;
                Motor.Kare();
            }
            return kosul();
        }

        /// <summary>
        /// As Bekle, for answers that come over the network: once the game time is spent, frames go on
        /// in real time until as many wall-clock seconds have passed.
        /// </summary>
        public static bool AgBekle(Func<bool> kosul, float sn)
        {
            var saat = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; ; i++)
            {
                if (kosul()) return true;
                if (i >= sn * 60f && saat.Elapsed.TotalSeconds >= sn) return false;
                Motor.Kare();
                if (i >= sn * 60f) System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>The opening panel's ready, then the run's start.</summary>
        public static void Hazir()
        {
            Ayarlar.I.Hazirim();
            Assert.True(Bekle(() => GameManager.I.Durum == OyunDurumu.Kosuyor, 4f));
        }

        /// <summary>A new game after ready, without the demo audience's random gifts.</summary>
        public static void DemosuzBaslat()
        {
            Baslat();
            GameSettings.Aktif.demoIzleyici = false;
            Hazir();
        }

        /// <summary>Presses keys for one frame and lets them go.</summary>
        public static void Tus(params Key[] tuslar)
        {
            InputSystem.QueueStateEvent(Keyboard.current, new KeyboardState(tuslar));
            Kare();
            InputSystem.QueueStateEvent(Keyboard.current, new KeyboardState());
            Kare();
        }

        /// <summary>Every text that the UI shows now.</summary>
        public static string Metinler() =>
            string.Join("\n", UnityEngine.Object.FindObjectsByType<UnityEngine.UI.Text>(FindObjectsSortMode.None).Select(t => t.text));

        /// <summary>Errors and exceptions that reached the log.</summary>
        public static string[] Hatalar() => Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();

        public static string Dosya(string ad) => Path.Combine(Application.persistentDataPath, ad);
    }
}
