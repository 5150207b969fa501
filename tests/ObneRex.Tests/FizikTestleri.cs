/*
 * Checks the runner's physics on the built track by steering him with forced input and reading his
 * position, ground state and knocks. Yuru turns a world direction into the camera-relative stick
 * value the input manager takes, and Kos reapplies it every frame while waiting for a condition.
 * Tests teleport him with Isinla next to one obstacle at a time, so each check starts from a known
 * spot.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>The runner on the track through the physics: floor, moves, finish gate, falls, hits.</summary>
    public class FizikTestleri
    {
        static PlayerController P => PlayerController.I;
        static BombController Bomba => BombController.I;

        /// <summary>Forced input towards a world direction, turned camera-relative as the pilot does.</summary>
        static void Yuru(Vector3 yon)
        {
            // Ground-plane forward and right of the camera; with the camera looking along +z,
            // Vector3.forward becomes stick (0, 1) and Vector3.right stick (1, 0).
            Vector3 ileri = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up).normalized;
            Vector3 sag = Vector3.Cross(Vector3.up, ileri);
            yon.y = 0f;
            // Height is dropped and the stick clamped to length 1, so a far target such as (0, 0,
            // 10) still gives full input (0, 1). The value stays forced until set to null.
            PlatformInputManager.I.zorlaHareket = Vector2.ClampMagnitude(new Vector2(Vector3.Dot(yon, sag), Vector3.Dot(yon, ileri)), 1f);
        }

        /// <summary>Runs along the track (+z) until the condition holds.</summary>
        static bool Kos(System.Func<bool> kosul, float sn) => Oyun.Bekle(() => { Yuru(Vector3.forward); return kosul(); }, sn);

        /// <summary>
        /// Components of type T anywhere under level n's root.
        /// </summary>
        static T[] Seviyede<T>(int n) where T : Component =>
            LevelGenerator.I.transform.Find("Seviye_" + n).GetComponentsInChildren<T>();

        [Fact]
        public void ZemindeDururKosarZiplarKayarTrambolinVeMuzEtkiler()
        {
            Oyun.DemosuzBaslat();
            var inp = PlatformInputManager.I;
            // He starts grounded at height 0.
            Assert.True(P.Yerde);
            Assert.Equal(0f, P.transform.position.y, 2);
            int darbe = 0;
            P.Savruldu += (d, b, x) => darbe++;

            // Forced forward input carries him along the track.
            float z0 = P.transform.position.z;
            // One second of full forward input covers 5 to 7.5 units.
            Kos(() => false, 1f);
            Assert.InRange(P.transform.position.z - z0, 5f, 7.5f);
            Assert.True(P.Yerde);

            // A jump clears a low crate (the last one of level 1, with open floor behind it).
            var kutu = Seviyede<BoxCollider>(1).Where(c => c.name == "Kutu" && c.attachedRigidbody == null && c.bounds.size.y < 1.1f)
                .OrderBy(c => c.bounds.center.z).Last().bounds;
            // Static crates lower than 1.1 in level 1; the last one along z is taken, and he
            // starts 4 units before its near face.
            P.Isinla(new Vector3(kutu.center.x, 0.05f, kutu.min.z - 4f), Quaternion.identity);
            // Runs until 1.9 units short of the crate, then jumps; 1.2 s later he must be 0.3 past
            // its far face and standing.
            Assert.True(Kos(() => P.transform.position.z > kutu.min.z - 1.9f, 2f));
            inp.zorlaZipla = true;
            Kos(() => false, 1.2f);
            Assert.True(P.transform.position.z > kutu.max.z + 0.3f);
            Assert.True(P.Yerde);

            // A slide passes under the low bar of level 3's ramp.
            var cubuk = Seviyede<Transform>(3).First(t => t.name == "AlcakCubuk").position;
            // Starts 12 units before the bar, slides from 4.5 units before it and must get 1.5
            // past it without a knock.
            P.Isinla(new Vector3(0f, 0.05f, cubuk.z - 12f), Quaternion.identity);
            Assert.True(Kos(() => P.transform.position.z > cubuk.z - 4.5f, 3f));
            inp.zorlaKay = true;
            Oyun.Kare();
            Assert.True(P.Kayiyor);
            Assert.True(Kos(() => P.transform.position.z > cubuk.z + 1.5f, 2f));
            Assert.Equal(0, darbe);

            // The trampoline throws him over the gap behind it.
            var tr = Seviyede<Trambolin>(3)[0].transform.position;
            P.Isinla(new Vector3(1f, 0.05f, tr.z - 4f), Quaternion.identity);
            float tepe = 0f;
            // Stops once he has risen above 1 and is grounded again; the peak must top 4 and the
            // landing fall more than 8.2 past the trampoline, back on the floor at 0.
            Kos(() => { tepe = Mathf.Max(tepe, P.transform.position.y); return tepe > 1f && P.Yerde; }, 4f);
            Assert.True(tepe > 4f);
            Assert.True(P.transform.position.z > tr.z + 8.2f);
            Assert.Equal(0f, P.transform.position.y, 2);

            // A banana peel dropped on his way, as the banana rain drops them, knocks him down.
            Muz.Kur(P.transform.position + P.Model.forward * 4f + Vector3.up * 3f, new Izleyici { ad = "test" });
            // The peel dropped 4 ahead and 3 up lies in his path; running on, he is knocked down
            // exactly once.
            Assert.True(Kos(() => P.Baygin, 2f));
            Assert.Equal(1, darbe);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void BitisKapisiBombaylaSeviyeAtlatirBombasizUyarir()
        {
            Oyun.DemosuzBaslat();
            // Level 1's gate, found by its seviye field.
            var kapi = Object.FindObjectsByType<FinishGate>(FindObjectsSortMode.None).First(k => k.seviye == 1).transform.position;

            // Drops the bomb upwards out of his hands, so he reaches the gate empty-handed.
            Bomba.ElindenDusur(Vector3.up);
            P.Isinla(new Vector3(0f, 0.05f, kapi.z - 4f), Quaternion.identity);
            Assert.True(Kos(() => Oyun.Metinler().Contains("BOMBAYI UNUTTUN!"), 2f));
            // The warning shows and the level stays 1.
            Assert.Equal(1, GameManager.I.Seviye);

            Bomba.GeriVer();
            // Takes 10 s off, so the checkpoint's refill to the full bombaSuresi can be seen.
            Bomba.SureEkle(-10f);
            P.Isinla(new Vector3(0f, 0.05f, kapi.z - 4f), Quaternion.identity);
            Assert.True(Kos(() => GameManager.I.Seviye == 2, 2f));
            Assert.Contains("CHECKPOINT!", Oyun.Metinler());
            // Compared with 0 decimal places, so the refill must round to the full time.
            Assert.Equal(GameSettings.Aktif.bombaSuresi, Bomba.Kalan, 0);
            Assert.Equal(OyunDurumu.Kosuyor, GameManager.I.Durum);
        }

        [Fact]
        public void KenardanDusenBastanBaslar()
        {
            Oyun.DemosuzBaslat();
            // Off the track he lands on the stadium's grass; past the grass's edge there is nothing.
            P.Isinla(new Vector3(27f, -2.9f, 10f), Quaternion.identity);
            Oyun.Sure(0.3f);
            Assert.True(P.Yerde);
            Assert.Equal(-3f, P.transform.position.y, 2);
            // Walks right until he passes the grass's edge and falls.
            Yuru(Vector3.right);
            Assert.True(Oyun.Bekle(() => Oyun.Metinler().Contains("DÜŞTÜN!"), 4f));
            // He is put back exactly at the current start.
            Assert.Equal(GameManager.I.baslangic.position, P.transform.position);
            // Releases the forced input so he stands still.
            PlatformInputManager.I.zorlaHareket = null;
            Oyun.Sure(0.3f);
            Assert.True(P.Yerde);
            Assert.Equal(0f, P.transform.position.y, 2);
            Assert.True(Bomba.Elde);
            Assert.Equal(OyunDurumu.Kosuyor, GameManager.I.Durum);
        }

        [Fact]
        public void EngelYereSererKalkarYineVurulur()
        {
            Oyun.DemosuzBaslat();
            GameManager.I.SeviyeBasla(6);
            // The sweeper's arm turns over the whole width; he waits beside its hub.
            var gobek = Seviyede<Engel>(6).First(e => e.name == "Kol").transform.parent.position;
            // The arm's parent is the hub it turns about; he waits 2.5 to the right of it, inside
            // the arm's sweep.
            P.Isinla(new Vector3(2.5f, 0.05f, gobek.z), Quaternion.identity);
            Assert.True(Oyun.Bekle(() => P.Baygin, 5f));
            Assert.False(Bomba.Elde);
            Assert.True(Oyun.Bekle(() => !P.Baygin, 6f));
            Assert.True(P.Yerde);
            Assert.Equal(0f, P.transform.position.y, 2);
            // He gets up on the track, within x from −5 to 5.
            Assert.InRange(P.transform.position.x, -5f, 5f);

            // The next hit throws him from where he stands.
            var ayak = P.transform.position;
            Assert.True(Oyun.Bekle(() => P.Baygin, 6f));
            // The next knock starts within 0.6 of a point 1 above his feet, so he is thrown from
            // where he stood and not moved first.
            Assert.True(Vector3.Distance(P.Merkez, ayak + Vector3.up) < 0.6f);
            Assert.True(Oyun.Bekle(() => !P.Baygin, 6f));
            Assert.InRange(P.transform.position.x, -5f, 5f);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void SallananCekicGulleVeTorbaVurur()
        {
            Oyun.DemosuzBaslat();
            GameManager.I.SeviyeBasla(37);
            foreach (string ad in new[] { "CekicKafa", "YikimTopu", "Torba" })
            {
                // He stands under the pivot, where the swing passes lowest.
                var mil = Seviyede<Engel>(37).First(e => e.name == ad).transform.parent.position;
                // Each swinging obstacle's parent is its pivot; standing under it puts him where
                // the swing passes lowest.
                P.Isinla(new Vector3(mil.x, 0.05f, mil.z), Quaternion.identity);
                // The obstacle's name is the failure message, so a failure shows which one missed.
                Assert.True(Oyun.Bekle(() => P.Baygin, 5f), ad);
                Assert.True(Oyun.Bekle(() => !P.Baygin, 6f), ad);
            }
        }

        [Fact]
        public void SaplakBombayiDusururYurureAlinir()
        {
            Oyun.DemosuzBaslat();
            // Digit1 is a host key that plays a slap.
            Oyun.Tus(Key.Digit1);
            Assert.True(Oyun.Bekle(() => P.Baygin, 2f));
            Assert.False(Bomba.Elde);
            // The bomb comes down on the track and he gets up.
            Assert.True(Oyun.Bekle(() => !P.Baygin && Bomba.transform.position.y < 0.5f && Bomba.GetComponent<Rigidbody>().linearVelocity.magnitude < 0.5f, 8f));
            var yer = Bomba.transform.position;
            Assert.InRange(yer.x, -5f, 5f);
            Assert.InRange(yer.y, 0f, 0.5f);

            // Re-reads the bomb's position every frame and steers at it until it is back in his
            // hands; it must be picked up within 2 units of it.
            Assert.True(Oyun.Bekle(() => { yer = Bomba.transform.position; Yuru(yer - P.transform.position); return Bomba.Elde; }, 8f));
            Assert.True(Vector3.Distance(yer, P.transform.position) < 2f);
        }

        [Fact]
        public void BaslangicNoktasinTabanindaZeminVar()
        {
            Oyun.DemosuzBaslat();
            foreach (int n in new[] { 1, 50, 100 })
            {
                // Each start must have floor under it: after 0.5 s he stands grounded 0.05 below
                // the start point, and no fall was reported.
                GameManager.I.SeviyeBasla(n);
                Oyun.Sure(0.5f);
                Assert.True(P.Yerde, "seviye " + n);
                Assert.Equal(GameManager.I.baslangic.position.y - 0.05f, P.transform.position.y, 2);
                Assert.Equal(n, GameManager.I.Seviye);
            }
            Assert.DoesNotContain("DÜŞTÜN!", Oyun.Metinler());
        }
    }
}
