/*
 * Checks the parts that need no track: the settings file, the synthesized sounds and their repeat
 * filter, the press curve, a kinematic mover on a moving parent, and the music loop with its
 * volume settings. Settings are reread from disk after Oyun.Sifirla, which is how saving is
 * proved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>Settings, sounds, the press curve, kinematic movers and the music loop.</summary>
    public class TemelTestleri
    {
        [Fact]
        public void AyarlarOkunurSinirlanirVeYazilir()
        {
            Oyun.Bos();
            // An older file: hand-edited values out of range, without the later anaSes/uyariDuzeyi.
            File.WriteAllText(Oyun.Dosya("ayarlar.json"),
                "{\"bombaSuresi\":200,\"saplakGucu\":0,\"kosuHizi\":20,\"muzikDuzeyi\":0.2,\"uyariDuzeyi\":0.1}");
            // Reading clamps each value: 200 s of bomb becomes 120, slap strength 0 becomes 1, run
            // speed 20 becomes 14; music 0.2 stays, the absent anaSes defaults to 1 and
            // uyariDuzeyi 0.1 comes back as 0.8.
            var a = GameSettings.Aktif;
            Assert.Equal(120, a.bombaSuresi);
            Assert.Equal(1, a.saplakGucu);
            Assert.Equal(14f, a.kosuHizi);
            Assert.Equal(0.2f, a.muzikDuzeyi);
            Assert.Equal(1f, a.anaSes);
            Assert.Equal(0.8f, a.uyariDuzeyi);

            a.bombaSuresi = 45;
            a.Kaydet();
            // Reloads the settings from disk, so 45 shows the save was written.
            Oyun.Sifirla();
            Assert.Equal(45, GameSettings.Aktif.bombaSuresi);

            // Automatic sessions keep the saved file as it was.
            Oyun.Sifirla("-pilot", "x");
            // With -pilot the session saves nothing: the file still holds 45 after saving 60.
            GameSettings.Aktif.bombaSuresi = 60;
            GameSettings.Aktif.Kaydet();
            Assert.Contains("45", File.ReadAllText(Oyun.Dosya("ayarlar.json")));
        }

        static int Calan() => GameObject.Find("SesHavuzu").GetComponents<AudioSource>().Count(s => s.isPlaying);

        [Fact]
        public void SeslerSentezlenirVeTekrarSuzulur()
        {
            Oyun.Bos();
            // bip is a synthesized clip of 3087 samples.
            Assert.Equal(3087, Ses.Klip("bip").samples);
            Assert.True(Ses.Klip("bipSon").length > 0.1f);
            Assert.True(Ses.Klip("kalp").length > 0.3f);

            Ses.Cal("bip", Vector3.zero);
            Assert.Equal(1, Calan());
            // A second bip right away is filtered, so one source is still playing.
            Ses.Cal("bip", Vector3.zero);
            Assert.Equal(1, Calan());
            Oyun.Kare(6);
            Ses.Cal("bip", Vector3.zero);
            Assert.Equal(1, Calan());
            // A different name is not filtered, so two play.
            Ses.Cal("kalp", Vector3.zero);
            Assert.Equal(2, Calan());
            // A muted name plays nothing.
            Ses.Cal("tezahurat", Vector3.zero);
            Assert.Equal(2, Calan());
        }

        [Fact]
        public void PresEgrisiVeHareketliUsteUyar()
        {
            // Press curve points: 0.2 gives 0, 0.4 gives 0.25 with the flag and 0.5 without, 0.5
            // gives 1 and 0.825 gives 0.5.
            Assert.Equal(0f, Hareket.PresEgri(0.2f, true));
            Assert.Equal(0.25f, Hareket.PresEgri(0.4f, true), 4);
            Assert.Equal(0.5f, Hareket.PresEgri(0.4f, false), 4);
            Assert.Equal(1f, Hareket.PresEgri(0.5f, true));
            Assert.Equal(0.5f, Hareket.PresEgri(0.825f, true), 4);

            Oyun.Bos();
            var ust = new GameObject("Ust");
            var go = new GameObject("Platform");
            go.transform.SetParent(ust.transform, false);
            go.transform.localPosition = new Vector3(0, 1, 0);
            float bas = Time.fixedTime;
            // Adding the mover makes the object's body kinematic.
            var h = go.AddComponent<Hareket>();
            h.tur = HareketTuru.GidipGel;
            h.mesafe = new Vector3(2, 0, 0);
            h.hiz = 1f;
            Assert.True(go.GetComponent<Rigidbody>().isKinematic);
            for (int i = 0; i < 120; i++)
            {
                // The parent moves 0.05 along z each frame while the mover swings 2 along x at
                // speed 1.
                ust.transform.position += new Vector3(0, 0, 0.05f);
                Oyun.Kare();
            }
            float t = Time.fixedTime - bas;
            // Expected point: local (0, 1, 0) plus mesafe × sin(t), carried through the parent's
            // moved transform, so the mover follows its parent while it swings.
            var beklenen = ust.transform.TransformPoint(new Vector3(0, 1, 0) + h.mesafe * Mathf.Sin(t));
            Assert.True((go.transform.position - beklenen).magnitude < 0.2f, go.transform.position + " " + beklenen);
        }

        [Fact]
        public void MuzikDongusuKurulurVeAyaraUyar()
        {
            Oyun.Baslat();
            var kaynak = Muzik.I.GetComponent<AudioSource>();
            Assert.Equal("KaosDongu", kaynak.clip.name);
            Assert.Equal(15f, kaynak.clip.length, 2);
            Assert.True(kaynak.isPlaying && kaynak.loop);
            // The last frame leads into the first, where the loop wraps: no click at the seam.
            var ornek = new float[kaynak.clip.samples * 2];
            kaynak.clip.GetData(ornek, 0);
            for (int ch = 0; ch < 2; ch++)
                Assert.True(Mathf.Abs(ornek[ornek.Length - 2 + ch] - ornek[ch]) < 0.01f, ornek[ornek.Length - 2 + ch] + " -> " + ornek[ch]);
            GameSettings.Aktif.muzikDuzeyi = 0.5f;
            GameSettings.Aktif.anaSes = 0.25f;
            Oyun.Kare();
            // Music 0.5 and master 0.25 give a source volume of 0.155 and set AudioListener.volume
            // to 0.25.
            Assert.Equal(0.155f, kaynak.volume, 4);
            Assert.Equal(0.25f, AudioListener.volume);
        }
    }
}
