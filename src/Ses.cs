/*
 * Plays one-shot game sounds through a shared pool of 2D AudioSources and creates looping sources.
 * Klip turns a name into clips loaded from Resources, or into a few synthesized tones when none
 * are found, and caches the result per name. Cal checks each sound's mix level, an 80 ms repeat
 * guard and a busy-pool rule before playing through the next pool slot. Ton builds synthesized
 * clips from a function of time. Cal runs Hazirla itself, so the pool exists before any one-shot
 * plays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObneRex
{
    // Oyunun sesleri — Resources/Ses altındaki gömülü klipler; yoksa birkaç uyarı sesi prosedürel olarak sentezlenir.
    public static class Ses
    {
        /// <summary>
        /// The cache also stores empty arrays for names with no clip, so a missing sound is looked
        /// up only once.
        /// </summary>
        static readonly Dictionary<string, AudioClip[]> klipler = new Dictionary<string, AudioClip[]>();
        /// <summary>
        /// Twelve sources on one persistent object, used in turn through sira.
        /// </summary>
        static AudioSource[] havuz;
        static int sira;
        const int HZ = 44100;

        // Ses başına karışım düzeyi; 0 = o ses susturulur.
        static readonly Dictionary<string, float> KARISIM = new Dictionary<string, float>
        {
            ["patlama"] = 0.6f, ["saplak"] = 0.5f, ["seviye"] = 0.4f, ["win"] = 0.35f, ["darbe"] = 0.35f,
            ["dusus"] = 0.35f, ["kalkan"] = 0.35f, ["ters"] = 0.35f, ["sisir"] = 0.35f,
            ["dusur"] = 0.3f, ["buz"] = 0.3f, ["muz"] = 0.3f, ["al"] = 0.3f, ["boing"] = 0.3f, ["tik"] = 0.3f,
            ["whoosh"] = 0.25f, ["kay"] = 0.2f, ["zipla"] = 0.12f,
            ["bip"] = 1f, ["bipSon"] = 1f, ["kalp"] = 1f,
            ["tezahurat"] = 0f, ["duduk"] = 0f, ["alarm"] = 0f,
        };

        // 80 ms'den sık tekrar yok; 4 ya da daha fazla ses çalıyorsa düşük düzeyli sesler atlanır.
        static readonly Dictionary<string, float> sonCalis = new Dictionary<string, float>();

        static void Hazirla()
        {
            // Also rebuilds the pool when the first source has been destroyed, which Unity's null
            // check reports as null.
            if (havuz != null && havuz[0] != null) return;
            GameObject go = new GameObject("SesHavuzu");
            Object.DontDestroyOnLoad(go);
            havuz = new AudioSource[12];
            for (int i = 0; i < havuz.Length; i++)
            {
                havuz[i] = go.AddComponent<AudioSource>();
                havuz[i].playOnAwake = false;
                havuz[i].spatialBlend = 0f;
            }
        }

        public static AudioClip Klip(string ad)
        {
            AudioClip[] arr;
            if (!klipler.TryGetValue(ad, out arr))
            {
                // Ses dosyaları GÖMÜLÜ (Resources/Ses/ad_1..ad_9)
                List<AudioClip> liste = new List<AudioClip>();
                // Variants must be numbered in sequence from 1, because the first gap stops the
                // search: ad_1, ad_2, ad_4 gives two clips. At most 9 are loaded.
                for (int s = 1; s < 10; s++)
                {
                    AudioClip g = Resources.Load<AudioClip>("Ses/" + ad + "_" + s);
                    if (!g) break;
                    liste.Add(g);
                }
                if (liste.Count == 0)
                {
                    // Gömülü yoksa sentezlenen klibe dön
                    AudioClip u = Uret(ad);
                    // Uret returns null for any name other than bip, bipSon and kalp.
                    if (u) liste.Add(u);
                }
                arr = liste.ToArray(); klipler[ad] = arr;
            }
            // A random variant is picked on each call; the result is null when nothing was found.
            return arr.Length == 0 ? null : arr[Random.Range(0, arr.Length)];
        }

        public static void Cal(string ad, Vector3 konum, float duzey = 1f, float perde = 1f)
        {
            // Names missing from KARISIM get 0.3.
            float kat; if (!KARISIM.TryGetValue(ad, out kat)) kat = 0.3f;
            if (kat <= 0f) return; // 0 = o ses susturuldu
            Hazirla();
            AudioClip klip = Klip(ad);
            if (!klip) return;
            float simdi = Time.unscaledTime;
            float once;
            if (sonCalis.TryGetValue(ad, out once) && simdi - once < 0.08f) return; // aynı an aynı sesten → atla
            // The timestamp is saved before the busy check below, so a call dropped there still
            // blocks repeats of that name for 80 ms.
            sonCalis[ad] = simdi;
            int calan = 0;
            foreach (AudioSource s in havuz) if (s.isPlaying) calan++;
            // Only mix levels below 0.5 are dropped, so patlama (0.6) and saplak (0.5) still play
            // when four or more sources are busy.
            if (calan >= 4 && kat < 0.5f && ad != "bip" && ad != "bipSon" && ad != "kalp") return; // kuyruk dolu — uyarı sesleri yine çalar
            duzey *= kat;
            // PlayOneShot layers onto a source that may still be playing instead of cutting it
            // off.
            AudioSource kaynak = havuz[sira]; sira = (sira + 1) % havuz.Length;
            // Pitch follows slow motion down to half: time scale 0.2 gives a factor of 0.5, 0.8
            // gives 0.8, and anything above 1 gives 1.
            kaynak.pitch = perde * Clamp(Time.timeScale, 0.5f, 1f);
            GameSettings ayar = GameSettings.Aktif;
            bool uyari = ad == "bip" || ad == "bipSon" || ad == "kalp" || ad == "tik";
            // Volume is duzey × mix level × the user level; darbe at duzey 1 with sesDuzeyi 0.8
            // plays at 0.28. tik uses the warning level even though the busy check can still drop
            // it.
            kaynak.PlayOneShot(klip, duzey * (uyari ? ayar.uyariDuzeyi : ayar.sesDuzeyi));
        }

        static float Clamp(this float v, float a, float b) { return Mathf.Clamp(v, a, b); }

        static AudioClip Uret(string ad)
        {
            switch (ad)
            {
                // bip is one sine shaped by Zarf, which rises linearly over 0.008 s and falls
                // linearly over the last 40% of 0.07 s, giving 0.5 at t = 0.004 and again at t =
                // 0.056.
                case "bip":
                    // 3-2-1 sayacı: kısa tık
                    return Ton(ad, 0.07f, (t) => Mathf.Sin(5906.1943f * t) * Zarf(t, 0.07f, 0.008f));
                // bipSon adds a second sine at twice the angular rate with weight 0.15.
                case "bipSon":
                    // Sıra sende: yukarı perde bip
                    return Ton(ad, 0.11f, (t) => (Mathf.Sin(7037.168f * t) + 0.15f * Mathf.Sin(14074.336f * t)) * Zarf(t, 0.11f, 0.004f) * 0.8f);
                // kalp is two sine bursts that each decay with exp(−18t), the second starting at
                // 0.17 s.
                case "kalp":
                    // Kalp vuruşu (lub-dub)
                    return Ton(ad, 0.35f, (t) => (Mathf.Sin(345.5752f * t) * Mathf.Exp(-t * 18f) + Mathf.Sin(301.5929f * (t - 0.17f)) * (t > 0.17f ? Mathf.Exp(-(t - 0.17f) * 18f) : 0f)) * 1.2f);
            }
            return null;
        }

        // Klip üretimi için sentez yardımcıları
        static float Zarf(float t, float boy, float atak) { return Mathf.Clamp01(t / atak) * Mathf.Clamp01((boy - t) / (boy * 0.4f)); }
        static float Gurultu() { return (float)(rnd.NextDouble() * 2.0 - 1.0); }

        // Arpej: peş peşe kısa notalar, üstel sönüm
        static AudioClip Arpej(string ad, float[] notalar, float adim)
        {
            float toplamSure = notalar.Length * adim + 0.5f;
            return Ton(ad, toplamSure, (t) =>
            {
                float toplam = 0f;
                for (int i = 0; i < notalar.Length; i++)
                {
                    float ti = t - i * adim;
                    if (ti < 0f) continue;
                    toplam += (Mathf.Sin(6.2831853f * notalar[i] * ti) + 0.3f * Mathf.Sin(12.566371f * notalar[i] * ti)) * Mathf.Exp(-ti * 5f) * 0.3f;
                }
                return toplam;
            });
        }

        // Ton sentezleyici: zaman sn → örnek üretici; 44.1kHz mono clip döner
        static AudioClip Ton(string ad, float sure, System.Func<float, float> f)
        {
            // The sample count is truncated: 0.07 s gives 3087 samples and 0.35 s gives 15435.
            int n = (int)(sure * HZ);
            float[] veri = new float[n];
            // Samples are clamped to [-1, 1], so kalp's 1.2 gain can flatten its peaks.
            for (int i = 0; i < n; i++) veri[i] = Mathf.Clamp(f(i / (float)HZ), -1f, 1f);
            // Mono, 44.1 kHz, not streamed.
            AudioClip klip = AudioClip.Create(ad, n, 1, HZ, false);
            klip.SetData(veri, 0);
            return klip;
        }

        // Sürekli (döngülü) ses kaynağı
        public static AudioSource Dongu(GameObject sahip, string ad, float duzey)
        {
            // Playback is not started and KARISIM is not applied, so the caller must call Play.
            // The volume uses sesDuzeyi once, at creation, and the clip is null when Klip finds
            // nothing.
            AudioSource s = sahip.AddComponent<AudioSource>();
            s.clip = Klip(ad); s.loop = true; s.spatialBlend = 0f;
            s.volume = duzey * GameSettings.Aktif.sesDuzeyi;
            s.playOnAwake = false;
            return s;
        }

        static System.Random rnd = new System.Random(7);
    }
}
