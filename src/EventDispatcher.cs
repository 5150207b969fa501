/*
 * Collects action requests into a single queue and plays them one at a time; requests come from
 * gifts through Ekle or from the keyboard through Tuslar. Update starts Oynat for the next entry
 * only when nothing is playing, the bekle cooldown has run out, and Hazir confirms the game can
 * take it. Oynat then sets bekle to a pause specific to that action. Gift requests carry strength
 * and duration multipliers from Hediyeler, while keyboard requests use 1. Each request also posts
 * its AD label to the HUD and adds its PUAN score, times the count, to ChaosManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ObneRex
{
    public class EventDispatcher : MonoBehaviour
    {
        public static EventDispatcher I;

        public static readonly string[] GUCLU = { "Saplak", "SuperTokat", "Muz", "SureEkle", "SureAzalt", "Win50" };
        public static readonly string[] SURELI = { "Kalkan", "Ters", "DevKafa", "Buz" };

        /// <summary>
        /// Labels for the HUD feed. Ekle indexes this table directly, so any action it accepts
        /// needs an entry here.
        /// </summary>
        public static readonly Dictionary<Eylem, string> AD = new()
        {
            { Eylem.Saplak, "ŞAPLAK" }, { Eylem.SuperTokat, "SÜPER TOKAT" }, { Eylem.SeviyeAtla, "SEVİYE ATLA" },
            { Eylem.SeviyeDus, "SEVİYE DÜŞ" }, { Eylem.Reset, "RESET" }, { Eylem.Kalkan, "KALKAN" },
            { Eylem.Cark, "KAOS ÇARKI" }, { Eylem.Trol, "TROL" }, { Eylem.Muz, "MUZ YAĞMURU" },
            { Eylem.Ters, "TERS KONTROL" }, { Eylem.DevKafa, "DEV KAFA" }, { Eylem.Buz, "BUZ PİSTİ" },
            { Eylem.Win50, "+50 WIN" }, { Eylem.WinSil, "WIN SİL" },
            { Eylem.SureEkle, "+5 SN" }, { Eylem.SureAzalt, "-5 SN" }, { Eylem.Yok, "HEDİYE" }
        };

        /// <summary>
        /// Score for a single action; Ekle multiplies it by the final count.
        /// </summary>
        static readonly Dictionary<Eylem, float> PUAN = new()
        {
            { Eylem.Saplak, 6 }, { Eylem.SuperTokat, 25 }, { Eylem.SeviyeAtla, 12 }, { Eylem.SeviyeDus, 12 },
            { Eylem.Reset, 30 }, { Eylem.Kalkan, 12 }, { Eylem.Cark, 20 }, { Eylem.Trol, 10 }, { Eylem.Muz, 10 },
            { Eylem.Ters, 10 }, { Eylem.DevKafa, 10 }, { Eylem.Buz, 10 }, { Eylem.Win50, 30 }, { Eylem.WinSil, 30 },
            { Eylem.SureEkle, 6 }, { Eylem.SureAzalt, 6 }, { Eylem.Yok, 0 }
        };

        void Awake() => I = this;

        public void Ekle(Eylem e, Izleyici k, int adet = 1, bool hediye = false)
        {
            // Yok, which Coz returns for any unknown name, is ignored entirely.
            if (e == Eylem.Yok) return;
            k ??= Izleyici.Yayinci;
            // Counts are clamped to 1..10 before any multiplier is applied.
            adet = Mathf.Clamp(adet, 1, 10);
            float g = hediye ? Hediyeler.Guc(e) : 1f;
            float s = hediye ? Hediyeler.Sure(e) : 1f;

            // Slaps scale their count rather than their strength: ceil(adet * g - 0.001), kept
            // between 1 and 10 * ceil(g). For adet 3 and g 1.5 this gives ceil(4.499) = 5, within
            // the cap of 20. The 0.001 keeps a product that should be whole, such as 3 from 2 *
            // 1.5, from rounding up to 4 through a tiny float excess.
            if (e == Eylem.Saplak || e == Eylem.SuperTokat)
                adet = Mathf.Clamp(Mathf.CeilToInt(adet * g - 0.001f), 1, 10 * Mathf.CeilToInt(g));
            // The queue holds at most 40 entries and extra repetitions are dropped, while the HUD
            // line and score below still use the full count.
            for (int i = 0; i < adet && sira.Count < 40; i++)
                sira.Enqueue(new Is { e = e, k = k, g = g, s = s });
            HUD.I?.Akis(k, AD[e]);
            if (ChaosManager.I) ChaosManager.I.Puan(PUAN[e] * adet);
        }

        /// <summary>
        /// Case-insensitive mapping from several aliases per action. Anything unrecognized,
        /// including null, gives Yok.
        /// </summary>
        public static Eylem Coz(string ad) => (ad ?? "").ToLowerInvariant() switch
        {
            "slap" or "saplak" => Eylem.Saplak, "megaslap" or "mega_slap" or "supertokat" or "tokat" => Eylem.SuperTokat,
            "levelup" or "seviyeatla" => Eylem.SeviyeAtla, "leveldown" or "seviyedus" => Eylem.SeviyeDus,
            "reset" => Eylem.Reset, "shield" or "kalkan" => Eylem.Kalkan, "wheel" or "cark" => Eylem.Cark,
            "troll" or "trol" => Eylem.Trol, "banana" or "muz" => Eylem.Muz, "reverse" or "ters" => Eylem.Ters,
            "bighead" or "devkafa" => Eylem.DevKafa, "ice" or "buz" => Eylem.Buz, "win50" or "+50win" or "winekle" or "addwin" => Eylem.Win50, "sureekle" or "addtime" or "+sure" => Eylem.SureEkle, "sureazalt" or "removetime" or "-sure" => Eylem.SureAzalt, "winsil" or "winreset" or "resetwin" or "sifirla" => Eylem.WinSil, _ => Eylem.Yok
        };

        /// <summary>
        /// Pending actions in arrival order, filled by Ekle and drained by Update.
        /// </summary>
        readonly Queue<Is> sira = new();
        /// <summary>
        /// True while an Oynat coroutine runs, so only one action plays at a time.
        /// </summary>
        bool calisiyor;
        /// <summary>
        /// Cooldown in unscaled seconds, so it keeps counting down while Time.timeScale is 0.
        /// </summary>
        float bekle;

        /// <summary>
        /// One queued action: e is the action, k the viewer credited, g the strength multiplier and
        /// s the duration multiplier.
        /// </summary>
        class Is { public Eylem e; public Izleyici k; public float g = 1, s = 1; }

        void Update()
        {
            Tuslar();
            bekle -= Time.unscaledDeltaTime;
            if (!calisiyor && sira.Count > 0 && bekle <= 0 && Hazir())
                StartCoroutine(Oynat(sira.Dequeue()));
        }

        /// <summary>
        /// Actions wait while there is no GameManager, while the Cark spin or another Eylemler
        /// action is in progress, and in any state other than Kosuyor or Bekliyor.
        /// </summary>
        bool Hazir()
        {
            var gm = GameManager.I;
            if (gm == null) return false;
            if (Cark.I && Cark.I.Donuyor) return false;
            if (Eylemler.I && Eylemler.I.Mesgul) return false;
            return gm.Durum == OyunDurumu.Kosuyor || gm.Durum == OyunDurumu.Bekliyor;
        }

        IEnumerator Oynat(Is i)
        {
            calisiyor = true;
            var ey = Eylemler.I;
            // An action arriving in Bekliyor starts the round first.
            if (GameManager.I.Durum == OyunDurumu.Bekliyor) GameManager.I.Baslat();

            switch (i.e)
            {
                case Eylem.Saplak:
                    // Plain slaps start without being awaited, so the next action may begin after
                    // the 0.55 s pause while this slap still runs.
                    ey.StartCoroutine(ey.Saplak(i.k));
                    bekle = 0.55f;
                    break;
                case Eylem.SuperTokat:
                    // Super slaps, like wheel spins, are awaited and hold the queue until they
                    // finish.
                    yield return ey.StartCoroutine(ey.Saplak(i.k, true));
                    bekle = 0.4f;
                    break;
                case Eylem.SeviyeAtla:
                    ey.SeviyeAtla(1, i.k);
                    bekle = 0.8f;
                    break;
                case Eylem.SeviyeDus:
                    ey.SeviyeAtla(-1, i.k);
                    bekle = 0.8f;
                    break;
                case Eylem.Reset:
                    ResetKiyameti.I.Reset(i.k);
                    bekle = 0.6f;
                    break;
                case Eylem.Kalkan:
                    // Timed effects multiply their base seconds by s; a 15 s shield with s 2 lasts
                    // 30 s.
                    ey.Kalkan(15 * i.s);
                    bekle = 0.4f;
                    break;
                case Eylem.SureEkle:
                    // Time changes scale by g instead, so g 1.5 adds 7.5 s.
                    ey.Sure(5 * i.g);
                    bekle = 0.35f;
                    break;
                case Eylem.SureAzalt:
                    ey.Sure(-5 * i.g);
                    bekle = 0.35f;
                    break;
                case Eylem.Win50:
                    // 50 * g is rounded, so g 1.5 adds 75 wins.
                    GameManager.I.WinEkle(Mathf.RoundToInt(50 * i.g));
                    bekle = 0.6f;
                    break;
                case Eylem.WinSil:
                    GameManager.I.WinSil();
                    bekle = 0.6f;
                    break;
                case Eylem.Cark:
                    yield return StartCoroutine(Cark.I.Cevir(i.k));
                    bekle = 0.3f;
                    break;
                case Eylem.Muz:
                    ey.StartCoroutine(ey.MuzYagmuru(i.k, Mathf.RoundToInt(5 * i.g)));
                    bekle = 0.8f;
                    break;
                case Eylem.Ters:
                    ey.Ters(10 * i.s);
                    bekle = 0.4f;
                    break;
                case Eylem.DevKafa:
                    ey.DevKafa(15 * i.s);
                    bekle = 0.4f;
                    break;
                case Eylem.Buz:
                    ey.Buz(10 * i.s);
                    bekle = 0.4f;
                    break;
                case Eylem.Trol:
                    // Picks one of three effects with equal chance and uses fixed base values,
                    // ignoring g and s.
                    int r = Random.Range(0, 3);
                    if (r == 0) ey.StartCoroutine(ey.MuzYagmuru(i.k, 5));
                    else if (r == 1) ey.Ters(10);
                    else ey.Buz(10);
                    bekle = 0.8f;
                    break;
            }
            // Cleared only after any awaited action completes, which is what lets Update start the
            // next entry.
            calisiyor = false;
        }

        void Tuslar()
        {
            var k = Keyboard.current;
            if (k == null) return;
            // Shortcuts do nothing without a keyboard or while Ayarlar.I reports Acik.
            if (Ayarlar.I && Ayarlar.I.Acik) return;
            var iz = Izleyici.Yayinci;
            var g = GameSettings.Aktif;
            // Keys 1 to 8 queue actions credited to Izleyici.Yayinci with multipliers of 1.
            if (k.digit1Key.wasPressedThisFrame) Ekle(Eylem.Saplak, iz);
            if (k.digit2Key.wasPressedThisFrame) Ekle(Eylem.SuperTokat, iz);
            if (k.digit3Key.wasPressedThisFrame) Ekle(Eylem.Ters, iz);
            if (k.digit4Key.wasPressedThisFrame) Ekle(Eylem.Muz, iz);
            if (k.digit5Key.wasPressedThisFrame) Ekle(Eylem.Buz, iz);
            if (k.digit6Key.wasPressedThisFrame) Ekle(Eylem.Kalkan, iz);
            if (k.digit7Key.wasPressedThisFrame) Ekle(Eylem.Win50, iz);
            if (k.digit8Key.wasPressedThisFrame) Ekle(Eylem.WinSil, iz);
            // Keys 9 and 0 change saplakGucu by one, save the settings and announce the value; no
            // limits are applied here.
            if (k.digit9Key.wasPressedThisFrame) { g.saplakGucu--; g.Kaydet(); HUD.I?.Bildir("Şaplak gücü: " + g.saplakGucu); }
            if (k.digit0Key.wasPressedThisFrame) { g.saplakGucu++; g.Kaydet(); HUD.I?.Bildir("Şaplak gücü: " + g.saplakGucu); }
            if (k.bKey.wasPressedThisFrame)
            {
                g.bombaDussun = !g.bombaDussun; g.Kaydet();
                HUD.I?.Bildir("Darbede bomba düşsün: " + (g.bombaDussun ? "AÇIK" : "KAPALI"));
            }
            // Numpad plus and minus change the saved bomb time and also shift a running
            // BombController by the same second.
            if (k.numpadPlusKey.wasPressedThisFrame)
            {
                g.bombaSuresi++; g.Kaydet(); if (BombController.I) BombController.I.SureEkle(1);
                HUD.I?.Bildir("Bomba süresi: " + g.bombaSuresi + " sn");
            }
            if (k.numpadMinusKey.wasPressedThisFrame)
            {
                g.bombaSuresi--; g.Kaydet(); if (BombController.I) BombController.I.SureEkle(-1);
                HUD.I?.Bildir("Bomba süresi: " + g.bombaSuresi + " sn");
            }
            // Numpad multiply and divide only change and save seviyeUzunlugu; nothing in the
            // running level is touched here.
            if (k.numpadMultiplyKey.wasPressedThisFrame)
            {
                g.seviyeUzunlugu++; g.Kaydet(); HUD.I?.Bildir("Pist uzunluğu: " + g.seviyeUzunlugu + " parça (sonraki seviyede)");
            }
            if (k.numpadDivideKey.wasPressedThisFrame)
            {
                g.seviyeUzunlugu--; g.Kaydet(); HUD.I?.Bildir("Pist uzunluğu: " + g.seviyeUzunlugu + " parça (sonraki seviyede)");
            }
        }
    }
}
