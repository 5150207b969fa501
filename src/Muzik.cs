using System;
using UnityEngine;

namespace ObneRex
{
    /// <summary>
    /// Yordamsal elektro döngü: 8 takt / 15 sn, 128 BPM, Am progresyonu (Am–F–C–G).
    /// Sonu başıyla kaynaştırılır — döngüde tık çıkmaz. Resources/Muzik/dongu
    /// (AudioClip) varsa onun yerine o çalınır.
    /// </summary>
    public class Muzik : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last Muzik to wake is the one referenced.
        /// </summary>
        public static Muzik I;
        private AudioSource kaynak;
        private float hedefHiz = 1f;
        private const int HZ = 44100;

        private void Awake()
        {
            I = this;
            kaynak = gameObject.AddComponent<AudioSource>();
            kaynak.loop = true;
            // 0 makes the source 2D, so volume does not depend on listener position.
            kaynak.spatialBlend = 0f;
            kaynak.playOnAwake = false;
            AudioClip hazir = Resources.Load<AudioClip>("Muzik/dongu");
            kaynak.clip = hazir ? hazir : Uret();
            kaynak.Play();
        }

        /// <summary>Müziğin hedef hızını (perdesini) ayarlar.</summary>
        public void Hiz(float h) { hedefHiz = h; }

        private void Update()
        {
            // Unscaled time keeps the ramp going when timeScale is 0. Pitch moves 0.5 per second,
            // so going from 1 to 1.5 takes 1 s.
            kaynak.pitch = Mathf.MoveTowards(kaynak.pitch, hedefHiz, Time.unscaledDeltaTime * 0.5f);
            GameSettings s = GameSettings.Aktif;
            kaynak.volume = 0.31f * s.muzikDuzeyi;
            // This sets the global listener volume, so it scales every sound in the game.
            AudioListener.volume = s.anaSes;
        }

        // ---- döngü üretimi ----
        private static float Nota(int yarim) { return 440f * Mathf.Pow(2f, (yarim - 69) / 12f); }

        private static AudioClip Uret()
        {
            // At 128 BPM a beat lasts 0.46875 s and a bar 1.875 s, so 8 bars take 15 s and n =
            // 661500 frames. v holds interleaved stereo.
            float bpm = 128f, beat = 60f / bpm, bar = beat * 4f, sure = bar * 8f;
            int n = (int)(sure * HZ);
            float[] v = new float[n * 2];
            // The fixed seed makes the noise, and so the loop, the same on every run.
            System.Random gurultu = new System.Random(11);
            // progresyon: akor ve bas notaları (MIDI)
            int[][] akor = {
                new[] { 57, 60, 64 },     // Am
                new[] { 53, 57, 60 },     // F
                new[] { 48, 52, 55 },     // C
                new[] { 55, 59, 62 }      // G
            };
            int[] bas = { 45, 41, 36, 43 }; // A2 F C G
            float padD = 0f, basD = 0f, oncekiGurultu = 0f;
            for (int i = 0; i < n; i++)
            {
                float t = i / (float)HZ;
                float vt = t / beat, vurusNo = (int)vt, vin = (vt - vurusNo) * beat;
                int takt = (int)(vurusNo / 4);       // 0..7
                // Each chord lasts two bars: Am in bars 0–1, F in 2–3, C in 4–5, G in 6–7.
                int prog = (takt / 2) % 4;
                // Rises from 0.35 at the beat start to 1 after 0.22 s, ducking bass, arp and pad
                // under the kick.
                float zarfVurus = Mathf.Clamp01(vin / 0.22f);
                zarfVurus = 0.35f + 0.65f * zarfVurus * zarfVurus;

                // KICK — 45 Hz'ye kayan dalga + hızlı zarf
                float kick = Mathf.Sin(2f * Mathf.PI * (45f + 110f * Mathf.Exp(-vin * 28f)) * vin)
                           * Mathf.Exp(-vin * 7f) * 0.9f;
                if (takt == 7 && (int)vurusNo % 4 == 3) kick *= 0.3f; // döngü sonunda kick kısılır
                // SNARE/CLAP — 2. ve 4. vuruşta gürültü
                float sn = 0f;
                // Zero-based beats 1 and 3, with a 10 ms linear attack.
                if ((int)vurusNo % 2 == 1)
                    sn = ((float)(gurultu.NextDouble() * 2 - 1)) * Mathf.Exp(-vin * 22f) * 0.45f
                         * (vin < 0.01f ? vin * 100f : 1f);
                // HI-HAT — yüksek geçiren gürültü, 16'lıklarda, her vuruşun 3. 16'lığında açık
                float subT = vt * 4f % 1f, subN = (int)(vt * 4f) % 4;
                float su = subT * beat / 4f;
                float hamGurultu = ((float)(gurultu.NextDouble() * 2 - 1));
                // The first difference of white noise acts as a crude high-pass filter.
                float tizGurultu = hamGurultu - oncekiGurultu; oncekiGurultu = hamGurultu;
                float hh = tizGurultu * Mathf.Exp(-su * (subN == 2 ? 30f : 70f)) * (subN == 2 ? 0.22f : 0.08f);
                // BAS — testere dalga + düşük geçiren
                float bassHz = Nota(bas[prog]);
                float ph = (t * bassHz) % 1f * 2f - 1f;   // testere
                basD += (ph - basD) * 0.08f;     // lowpass
                float bs = basD * 0.55f * (subN == 0 ? 0.25f : 1f)
                           * Mathf.Exp(-su * 6.0f);
                // PAD — akorun 3 notası, hafif akortsuz testere çiftleri, yumuşatılmış
                int[] ch = akor[prog];
                float padToplam = 0f;
                foreach (int k in ch)
                {
                    float fh = Nota(k);
                    // Two saws per note, the second 0.6% sharp. The sum lies within ±6, which is
                    // why padD divides by 6.
                    padToplam += (t * fh % 1f) * 2f - 1f + (t * fh * 1.006f % 1f) * 2f - 1f;
                }
                padD += (padToplam / 6f - padD) * 0.035f;
                // arp — akor notalarında 16'lıklar, bir oktav üstte
                int[] arpAkor = akor[prog];
                // Steps through the chord each sixteenth. A 3-note cycle over 4-sixteenth beats
                // shifts the pattern. Sixteenths 6–7 of every 8 go up a second octave.
                float arpHz = Nota(arpAkor[(int)(vt * 4f) % 3] + 12 + (((int)(vt * 4f) % 8 >= 6) ? 12 : 0));
                float arp = ((t * arpHz % 1f < 0.5f) ? 1f : -1f) * Mathf.Exp(-su * 14f) * 0.09f;
                if (takt < 2) arp = 0f;        // ilk iki takt arpejsiz — daha hafif giriş

                float sol = kick + sn + hh + (bs + arp * 0.9f + padD * 0.32f) * zarfVurus;
                float sag = kick + sn * 0.9f + hh * 1.2f + (bs + arp * 1.1f + padD * 0.32f) * zarfVurus;
                v[i * 2] = sol; v[i * 2 + 1] = sag;
            }
            // tepe düzeyi + tanh yumuşak kırpma
            float tepe = 0f;
            foreach (float s in v) tepe = Mathf.Max(tepe, Mathf.Abs(s));
            // Normalises the peak to 0.85. The 0.001 floor avoids dividing by zero on silence, and
            // after tanh the output stays below 0.9.
            float g = 0.85f / Mathf.Max(0.001f, tepe);
            for (int i = 0; i < v.Length; i++)
                v[i] = (float)Math.Tanh(v[i] * g * 1.2f) * 0.9f;
            // döngü başına tık gitmesin diye sondaki 10 ms'yi başla kaynaştır
            int cap = (int)(0.01f * HZ);
            for (int i = 0; i < cap; i++)
            {
                float bl = i / (float)cap;
                for (int ch = 0; ch < 2; ch++)
                {
                    int son = (n - cap + i) * 2 + ch;
                    // Over 441 frames the tail is blended toward the first frame, where playback
                    // wraps to, from all tail at i = 0 to almost all first frame.
                    v[son] = Mathf.Lerp(v[son], v[ch], bl);
                }
            }
            var clip = AudioClip.Create("KaosDongu", n, 2, HZ, false);
            clip.SetData(v, 0);
            return clip;
        }
    }
}
