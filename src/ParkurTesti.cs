/*
 * Runs an automated check of every level and writes the results to parkur.txt. For each level from
 * 1 to GameManager.SON_SEVIYE, Calis builds the level and calls Olc. Olc estimates a finish time
 * from the level length and run speed, adds delays for belts, presses and moving obstacles, and
 * runs static checks that add HATA or ZOR tags to that level's line. Calis then drives the player
 * up a stair in three levels and reports whether it got to the top. The jump height, air time and
 * run speed are static fields that Calis sets before any check reads them.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace ObneRex
{
    /// <summary>
    /// parkur testi. 100 bolumu sirayla kurar, her bolumdeki engelleri olcer ve tahmini bitis
    /// suresini bomba suresiyle karsilastirir. Sonra birkac bolumde merdiveni iki kez
    /// (dibinden ve ortadan) otomatik tirmanmayi dener. Sonuc parkur.txt'ye yazilir.
    /// </summary>
    public static class ParkurTesti
    {
        /// <summary>
        /// Shared thresholds. KAYARKEN + 1 is the height below which a part counts as in the
        /// player's path, CAP is added to a press's depth, and KENAR is the half-width of the lane
        /// that EnGenisBos measures.
        /// </summary>
        const float AYAKTA = 1.8f, KAYARKEN = 0.9f, CAP = 0.64f, KENAR = 4.88f;
        /// <summary>
        /// Set once in Calis from the player's physics and GameSettings, before any Olc call. Every
        /// check reads them.
        /// </summary>
        static float H, Thava, kosu;
        /// <summary>
        /// Counts for the current level. Calis resets them to zero at the start of each level, and
        /// only Hata and Zor increase them.
        /// </summary>
        static int hata, zor;
        static StringBuilder sb;
        /// <summary>
        /// Collider names that Duvarlar skips, so floors and walkable surfaces never count as a
        /// blocking wall.
        /// </summary>
        static readonly HashSet<string> ZEMIN = new HashSet<string>
        {
            "Zemin", "Rampa", "Ust", "Inis", "Platform", "BasamakTas", "Karo", "Piston",
            "Bant", "Kopru", "Eksen", "Mafsal"
        };

        /// <summary>
        /// Must run as a coroutine, because the waits let each newly built level settle before it
        /// is measured. The order is fixed: the physics-derived fields first, then the 100-level
        /// measurement, then the stair trials, and finally the report is written and the
        /// application quits.
        /// </summary>
        public static IEnumerator Calis(string klasor)
        {
            Directory.CreateDirectory(klasor);
            string yol = Path.Combine(klasor, "parkur.txt");
            // Turns demoIzleyici off for the length of the run. The old value is kept so it can be
            // put back before quitting.
            var ayar = GameSettings.Aktif;
            bool eskiDemo = ayar.demoIzleyici;
            ayar.demoIzleyici = false;

            yield return new WaitForSecondsRealtime(1.5f);
            if (Ayarlar.I) Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(0.5f);

            var p = PlayerController.I;
            // Effective downward acceleration is world gravity plus the player's extra gravity. H
            // = v²/2c and Thava = 2v/c, so with v = 8 and c = 16 the jump is 2 m high and lasts 1
            // s.
            float c = -Physics.gravity.y + p.ekYercekimi;
            H = p.ziplamaHizi * p.ziplamaHizi / (2f * c);
            Thava = 2f * p.ziplamaHizi / c;
            kosu = ayar.kosuHizi;
            sb = new StringBuilder();
            sb.AppendLine("PARKUR TESTI  kosu " + kosu.ToString("0.0") + " m/sn, ziplama " + H.ToString("0.00") + " m / "
                + Thava.ToString("0.00") + " sn (menzil " + (kosu * Thava).ToString("0.0") + " m), bomba " + ayar.bombaSuresi + " sn, parca " + ayar.seviyeUzunlugu);

            int topHata = 0, topZor = 0;
            float enUzun = 0f;
            int enUzunSev = 0;
            for (int n = 1; n <= GameManager.SON_SEVIYE; n++)
            {
                // After the level is built, SyncTransforms pushes the new transforms to the
                // physics scene so that the raycasts and overlap tests in Olc see the new
                // colliders.
                GameManager.I.SeviyeBasla(n);
                yield return new WaitForSeconds(0.25f);
                Physics.SyncTransforms();
                var kok = LevelGenerator.I.transform.Find("Seviye_" + n);
                hata = 0; zor = 0;
                var d = new StringBuilder();
                float tahmini = 0f;
                // If no Seviye_n root is found, the level counts as one HATA and its estimate
                // stays 0.
                if (kok == null) { hata++; d.Append(" [HATA seviye kurulmadi]"); }
                else tahmini = Olc(kok, d);
                if (tahmini > enUzun) { enUzun = tahmini; enUzunSev = n; }
                // Status precedence: any HATA makes the level HATA, otherwise any ZOR makes it
                // ZOR, otherwise OK. The tags gathered in d follow the estimate.
                sb.AppendLine("s" + n.ToString("00") + " " + (hata > 0 ? "HATA" : zor > 0 ? "ZOR " : "OK  ") + " tahmini " + tahmini.ToString("0.0") + " sn" + d);
                topHata += hata; topZor += zor;
                // Adds 30 to the bomb's time between levels, so the test keeps going while levels
                // are built one after another.
                if (BombController.I) BombController.I.SureEkle(30f);
            }

            var inp = PlatformInputManager.I;
            int cikis = 0, deneme = 0;
            int[] merdSev = { 4, 17, 33 };
            for (int i = 0; i < merdSev.Length; i++)
            {
                int n = merdSev[i];
                GameManager.I.SeviyeBasla(n);
                yield return new WaitForSeconds(0.6f);
                var kok = LevelGenerator.I.transform.Find("Seviye_" + n);
                if (kok == null) continue;
                BoxCollider egim = null;
                foreach (var col in kok.GetComponentsInChildren<BoxCollider>())
                    if (col.name == "MerdivenEgim") { egim = col; break; }
                if (egim == null) { sb.AppendLine("merdiven s" + n + ": merdiven yok"); continue; }
                // Stair geometry in level-local space: ust is the top corner, and sx is the side
                // (±1) of the stair's center.
                var ust = Yerel(kok, egim.bounds.max);
                float sx = Mathf.Sign(Yerel(kok, egim.bounds.center).x);
                for (int k = 0; k < 2; k++)
                {
                    deneme++;
                    if (BombController.I) BombController.I.SureEkle(30f);
                    // First try (k = 0) starts at local x sx·6.4, in line with the stair side. The
                    // second starts at x = 0. Both start at local y -2.45 and 8.5 m before the
                    // stair top's z.
                    float basX = k == 0 ? sx * 6.4f : 0f;
                    var bas = kok.TransformPoint(new Vector3(basX, -2.45f, ust.z - 8.5f));
                    p.Isinla(bas, kok.rotation);
                    yield return new WaitForSeconds(0.3f);
                    float t0 = Time.time;
                    // Gives each try 6 seconds, sending forced input every frame. It stops early
                    // once the player is above local y -0.3 and past the stair top's z.
                    while (Time.time - t0 < 6f)
                    {
                        var lp = Yerel(kok, p.transform.position);
                        if (lp.y > -0.3f && lp.z > ust.z) break; // platformda
                        float dx = sx * 6.4f - lp.x;
                        // While the player is more than 0.4 m off in x and still more than 5.5 m
                        // before the top, it moves mostly sideways with a little forward push.
                        // After that it goes full forward, with the x correction clamped to ±0.5.
                        bool hizaliDegil = Mathf.Abs(dx) > 0.4f && lp.z < ust.z - 5.5f;
                        // ilerlerken saga sola titremesin: once X hizala, Z acilinca ilet
                        inp.zorlaHareket = hizaliDegil ? new Vector2(Mathf.Sign(dx), 0.15f) : new Vector2(Mathf.Clamp(dx, -0.5f, 0.5f), 1f);
                        yield return null;
                    }
                    // Clearing zorlaHareket hands movement back to normal input. A failed climb
                    // adds to topHata, so it shows up in the summary.
                    inp.zorlaHareket = null;
                    var son = Yerel(kok, p.transform.position);
                    bool tamam = son.y > -0.3f && son.z > ust.z;
                    if (tamam) cikis++; else topHata++;
                    sb.AppendLine("merdiven s" + n + (k == 0 ? " dibinden" : " ortadan") + ": " +
                        (tamam ? "CIKTI " + (Time.time - t0).ToString("0.0") + " sn" : "HATA cikamadi (y " + son.y.ToString("0.0") + " z " + (son.z - ust.z).ToString("0.0") + ")"));
                }
            }
            sb.AppendLine("merdiven denemesi " + cikis + " / " + deneme);
            sb.AppendLine("OZET HATA " + topHata + " ZOR " + topZor + " | en uzun tahmini sure s" + enUzunSev + " " + enUzun.ToString("0.0")
                + " sn / bomba " + ayar.bombaSuresi + " sn");
            // The report is written and logged before demoIzleyici is restored and the application
            // quits.
            File.WriteAllText(yol, sb.ToString());
            Debug.Log("PARKURTESTI " + sb);
            ayar.demoIzleyici = eskiDemo;
            Application.Quit();
        }

        /// <summary>
        /// The only places where hata and zor increase. Each tag is appended to the given level
        /// line.
        /// </summary>
        static void Hata(StringBuilder s, string m) { hata++; s.Append(" [HATA " + m + "]"); }
        static void Zor(StringBuilder s, string m) { zor++; s.Append(" [ZOR " + m + "]"); }
        /// <summary>
        /// Converts a world point into the level root's local space, so all thresholds are measured
        /// along the level's own axes.
        /// </summary>
        static Vector3 Yerel(Transform kok, Vector3 dunya) { return kok.InverseTransformPoint(dunya); }

        // tahmini bitis suresi: oyuncu kosu hizinda kosar, bantlar ve presler sureyi uzatir,
        // hareketli engeller bekleme payi ekler. bomba suresini gecerse HATA, yaklasirsa ZOR
        static float Olc(Transform kok, StringBuilder s)
        {
            // Base time is (Uzunluk + 6) / kosu. Bantlar and Presler add seconds to it. The other
            // checks only add tags and leave the time unchanged.
            float uzun = LevelGenerator.I.Uzunluk + 6f;
            float t = uzun / kosu;
            t += Bantlar(kok, s);
            t += Presler(kok, s);
            Pistonlar(kok, s);
            Pervaneler(kok, s);
            Bosluklar(kok, s, uzun);
            Duvarlar(kok, s, uzun);
            Kayma(kok, s);
            Toplar(kok, s);
            // hareketli engellerde bekleme payi
            foreach (var e in kok.GetComponentsInChildren<Hareket>())
            {
                // Period of a moving obstacle is 2π/hiz, or 0 if it barely moves. KapanDuvar adds
                // 8% of that period and CekicMil 15%. Supurge instead adds 36/|aci|, with |aci|
                // counted as at least 1.
                float per = e.hiz > 0.01f ? Mathf.PI * 2f / e.hiz : 0f;
                if (e.name == "KapanDuvar") t += 0.08f * per;
                else if (e.name == "CekicMil") t += 0.15f * per;
                else if (e.name == "Supurge") t += 36f / Mathf.Max(1f, Mathf.Abs(e.aci));
            }
            foreach (var l in kok.GetComponentsInChildren<Lazer>()) t += 0.15f * l.periyot;
            float bomba = GameSettings.Aktif.bombaSuresi;
            // Example: with a 60 s bomb, t = 50 s is 83%, which is over the 75% line, so the level
            // is ZOR. t = 65 s would be HATA.
            if (t > bomba) Hata(s, "tahmini sure " + t.ToString("0") + " sn > bomba " + bomba);
            else if (t > bomba * 0.75f) Zor(s, "tahmini sure " + t.ToString("0") + " sn, bombanin %" + (100f * t / bomba).ToString("0"));
            return t;
        }

        static float Bantlar(Transform kok, StringBuilder s)
        {
            float fazla = 0f;
            foreach (var b in kok.GetComponentsInChildren<TasiyiciZemin>())
            {
                if (b.sabitHiz.sqrMagnitude < 1e-4f) continue;
                // Belt speed is subtracted from run speed using only its magnitude, whatever
                // direction sabitHiz points. Example: kosu 8, belt 3, length 10 gives net 5, and
                // the extra time is 10/5 − 10/8 = 0.75 s.
                float net = kosu - b.sabitHiz.magnitude;
                float uzun = b.transform.localScale.z;
                s.Append(" bant " + b.sabitHiz.magnitude.ToString("0.0") + "->net " + net.ToString("0.0"));
                if (net < 1f) Hata(s, "ters bant net " + net.ToString("0.0") + " m/sn");
                else if (net < kosu * 0.5f) Zor(s, "ters bant net " + net.ToString("0.0") + " m/sn (kosu " + kosu.ToString("0") + ")");
                // The net speed is floored at 0.3 m/s, so a belt faster than the run still gives a
                // finite extra time.
                fazla += uzun / Mathf.Max(0.3f, net) - uzun / kosu;
            }
            return fazla;
        }

        static float Presler(Transform kok, StringBuilder s)
        {
            float fazla = 0f;
            var goruldu = new HashSet<int>();
            float enDar = 99f;
            foreach (var h in kok.GetComponentsInChildren<Hareket>())
            {
                if (h.tur != HareketTuru.Pres) continue;
                float yarim = h.transform.localScale.y / 2f;
                float derinlik = h.transform.localScale.z;
                // Samples the press curve at 500 phases per cycle, over two cycles, so an open
                // window that wraps across the end of a cycle is still counted whole. The run
                // length is capped at one cycle.
                int ornek = 500;
                int enUzun = 0, acik = 0;
                for (int i = 0; i < ornek * 2; i++)
                {
                    float t = (i % ornek) / (float)ornek;
                    float alt = h.Bas.y - yarim + h.mesafe.y * Hareket.PresEgri(t, true);
                    // A phase counts as open when the press's bottom face is above KAYARKEN + 1.
                    if (alt > KAYARKEN + 1f) { acik++; enUzun = Mathf.Max(enUzun, Mathf.Min(acik, ornek)); }
                    else acik = 0;
                }
                float dongu = 1f / Mathf.Max(0.01f, h.hiz);
                // Here the cycle length is 1/hiz. Example: 250 open samples out of 500 with hiz
                // 0.5 give a 1 s window.
                float saniye = (float)enUzun / ornek * dongu;
                // Time needed to get under the press: (depth + CAP + 0.3) / kosu + 0.35. With
                // depth 2 and kosu 8 that is about 0.72 s.
                float gerekli = (derinlik + CAP + 0.3f) / kosu + 0.35f;
                enDar = Mathf.Min(enDar, saniye);
                if (saniye < gerekli) Hata(s, "pres penceresi " + saniye.ToString("0.00") + " sn < gerekli " + gerekli.ToString("0.00"));
                else if (saniye < gerekli * 1.15f) Zor(s, "pres penceresi " + saniye.ToString("0.00") + " sn");
                int z = Mathf.RoundToInt(h.Bas.z);
                // Waiting time is added once for each z, rounded to the nearest metre, so presses
                // at the same z are not counted twice. It is half of the closed part of the cycle:
                // a window of 0.4 of a 1 s cycle adds 0.3 s.
                if (goruldu.Add(z)) fazla += (1f - saniye / dongu) * dongu * 0.5f; // bekleyis, tahminin yarisi
            }
            if (enDar < 99f) s.Append(" pres " + enDar.ToString("0.00") + "sn");
            return fazla;
        }

        // pistonlar tek tek degil, ayni hatta dizili olanlar birlikte tirmanilan duvar sayilir
        static void Pistonlar(Transform kok, StringBuilder s)
        {
            var liste = new List<Hareket>();
            foreach (var h in kok.GetComponentsInChildren<Hareket>())
                if (h.name == "Piston" && h.tur == HareketTuru.GidipGel) liste.Add(h);
            if (liste.Count == 0) return;
            // After sorting by z, a piston joins the current column if it is within 4 m of the one
            // before it. A column can therefore be longer than 4 m if its pistons are close one to
            // the next.
            liste.Sort((a, b) => a.Bas.z.CompareTo(b.Bas.z));
            // z'de 4 m'den yakin dizilen pistonlar ayni kolon
            var kolonlar = new List<List<Hareket>>();
            List<Hareket> kol = null;
            float sonz = -999f;
            foreach (var h in liste)
            {
                if (kol == null || h.Bas.z - sonz > 4f) { kol = new List<Hareket>(); kolonlar.Add(kol); }
                kol.Add(h);
                sonz = h.Bas.z;
            }
            foreach (var k in kolonlar)
            {
                float enYuksek = 0f;
                float hiz = k[0].hiz;
                int ornek = 120;
                for (int i = 0; i < ornek; i++)
                {
                    // Takes 120 samples over one period, 2π/hiz, using the first piston's hiz for
                    // the whole column.
                    float t = i / (float)ornek * Mathf.PI * 2f / Mathf.Max(0.01f, hiz);
                    float minZ = 999f, maxZ = -999f;
                    foreach (var h in k)
                    {
                        minZ = Mathf.Min(minZ, h.Bas.z);
                        maxZ = Mathf.Max(maxZ, h.Bas.z);
                    }
                    foreach (var h in k)
                    {
                        float ust = Ust(h, t);
                        // The step height is the largest of three values: the front-row top above
                        // local 0, the negated top of the back row, and the top of any
                        // neighbouring piston minus this one. A neighbour is within 3 m on one
                        // axis and lined up on the other.
                        if (Mathf.Abs(h.Bas.z - minZ) < 0.1f) enYuksek = Mathf.Max(enYuksek, ust - 0f);
                        if (Mathf.Abs(h.Bas.z - maxZ) < 0.1f) enYuksek = Mathf.Max(enYuksek, -ust);
                        foreach (var g in k)
                        {
                            float dz = Mathf.Abs(h.Bas.z - g.Bas.z), dx = Mathf.Abs(h.Bas.x - g.Bas.x);
                            if ((dz > 0.1f && dz < 3f && dx < 0.1f) || (dx > 0.1f && dx < 3f && dz < 0.1f))
                                enYuksek = Mathf.Max(enYuksek, Ust(g, t) - ust); // komsu piston
                        }
                    }
                }
                s.Append(" piston basamak " + enYuksek.ToString("0.00") + "m");
                // A step within 0.25 m of the jump height H is HATA. A step above 0.6 m is ZOR.
                if (enYuksek > H - 0.25f)
                    Hata(s, "piston basamagi " + enYuksek.ToString("0.00") + " m (ziplama " + H.ToString("0.00") + ")");
                else if (enYuksek > 0.6f) Zor(s, "piston basamagi " + enYuksek.ToString("0.00") + " m");
            }
        }
        /// <summary>
        /// Top face of a piston at time t, following the same sine motion (faz + hiz·t) used for
        /// sampling.
        /// </summary>
        static float Ust(Hareket h, float t)
        {
            float yarim = h.transform.localScale.y / 2f;
            return h.Bas.y + yarim + h.mesafe.y * Mathf.Sin(h.faz + h.hiz * t);
        }

        // pervane yapraklarinin donerken taradigi alan; ayni z'deki pervaneler birlikte olculur
        static void Pervaneler(Transform kok, StringBuilder s)
        {
            var gruplar = new Dictionary<int, List<Hareket>>();
            foreach (var h in kok.GetComponentsInChildren<Hareket>())
            {
                if (h.name != "Pervane") continue;
                // Groups propellers by z rounded to the nearest metre, so the blades at one z are
                // measured as a single barrier.
                int z = Mathf.RoundToInt(h.Bas.z);
                if (!gruplar.ContainsKey(z)) gruplar[z] = new List<Hareket>();
                gruplar[z].Add(h);
            }
            foreach (var g in gruplar)
            {
                var dolu = new List<Vector2>();
                foreach (var h in g.Value)
                {
                    var merkez = h.transform.position;
                    var eksenDunya = h.transform.TransformDirection(h.eksen).normalized;
                    foreach (var c in h.GetComponentsInChildren<BoxCollider>())
                    {
                        float enK = 99f, enB = -99f;
                        // Turns 20 points on each blade box (2 × 5 × 2) around the world axis
                        // through the propeller's position, in 3° steps. Points at or above
                        // KAYARKEN + 1 are skipped. The x range of the rest is that box's swept
                        // interval.
                        for (int a = 0; a < 360; a += 3)
                        {
                            var r = Quaternion.AngleAxis(a, eksenDunya);
                            // kutunun kenarlarindan 20 nokta
                            for (int ix = 0; ix < 2; ix++)
                            for (int iy = 0; iy <= 4; iy++)
                            for (int iz = 0; iz < 2; iz++)
                            {
                                var kose = c.center + Vector3.Scale(c.size, new Vector3(ix - .5f, iy / 4f - .5f, iz - .5f));
                                var dunya = merkez + r * (c.transform.TransformPoint(kose) - merkez);
                                var lp = Yerel(kok, dunya);
                                if (lp.y >= KAYARKEN + 1f) continue; // oyuncunun ustunde kalan kisim engel degil
                                enK = Mathf.Min(enK, lp.x);
                                enB = Mathf.Max(enB, lp.x);
                            }
                        }
                        if (enK < enB) dolu.Add(new Vector2(enK, enB));
                    }
                }
                // The widest strip the blades never sweep. Under 0.89 m the level is tagged ZOR,
                // since passing needs timing.
                float serit = EnGenisBos(dolu);
                s.Append(" pervane serit " + serit.ToString("0.00") + "m");
                if (serit < 0.89f) Zor(s, "pervane: hep acik serit yok (" + serit.ToString("0.00")
                    + " m), zamanlama gerekir");
            }
        }

        // verilen yataydaki en genis bos serit: kac metre
        static float EnGenisBos(List<Vector2> dolu)
        {
            // Sorts the list in place, then scans from -KENAR to +KENAR, keeping the furthest
            // right end seen so far. Example: [-1,1] and [2,3] leave gaps of 3.88, 1 and 1.88, so
            // 3.88 is returned. An empty list returns 2·KENAR.
            dolu.Sort((a, b) => a.x.CompareTo(b.x));
            float solBit = -KENAR, max = 0f;
            foreach (var d in dolu)
            {
                if (d.x > solBit) max = Mathf.Max(max, Mathf.Min(d.x, KENAR) - solBit);
                solBit = Mathf.Max(solBit, d.y);
            }
            if (KENAR > solBit) max = Mathf.Max(max, KENAR - solBit);
            return max;
        }

        static void Bosluklar(Transform kok, StringBuilder s, float uzun)
        {
            int mask = Physics.DefaultRaycastLayers; // Ignore Raycast katmani haric
            float cukurBas = float.NaN;   // no gap open; the scan starts at negative z
            float ziplamaMenzili = kosu * Thava; // oyuncu ziplayip ne kadar gidebiliyor
            var tr = kok.GetComponentsInChildren<Trambolin>();
            // Steps through z in 0.25 m increments. At each z it casts 6 m down from local y 4 at
            // 19 x positions, triggers included. A hit above local y -1 counts as floor.
            for (float z = -5.5f; z <= uzun - 6.5f; z += 0.25f)
            {
                bool var = false;
                for (float x = -4.5f; x <= 4.5f && !var; x += 0.5f)
                {
                    var org = kok.TransformPoint(new Vector3(x, 4f, z));
                    if (Physics.Raycast(org, Vector3.down, out RaycastHit h, 6f, mask, QueryTriggerInteraction.Collide)
                        && Yerel(kok, h.point).y > -1f)
                        var = true;
                }
                if (!var)
                {
                    if (float.IsNaN(cukurBas)) cukurBas = z;
                    continue;
                }
                // When floor comes back, the gap length is the current z minus cukurBas. The gap
                // is first checked against any trampoline in front of it, then against the jump
                // range.
                if (!float.IsNaN(cukurBas))
                {
                    float cukur = z - cukurBas;
                    // cukurun hemen onundeki trambolin varsa cukur onun menziliyle olculur
                    bool trambolinli = false;
                    float menzil = 0f;
                    foreach (var t in tr)
                    {
                        float tz = Yerel(kok, t.transform.position).z;
                        // Uses a trampoline that lies less than 4 m before the gap. If more than
                        // one matches, the last one in the array sets the range.
                        if (tz < cukurBas && cukurBas - tz < 4f)
                        {
                            trambolinli = true;
                            menzil = t.minIleri * t.havaSure - 2.5f;
                        }
                    }
                    // kisa bosluklarda alt kat aranmaz
                    var neden = cukur < 0.7f ? null : AltKatNeden(kok, cukurBas, z);
                    if (neden != null) Hata(s, "bosluk z " + cukurBas.ToString("0") + ": " + neden);
                    if (trambolinli)
                    {
                        if (cukur > menzil) Zor(s, "trambolin cukuru " + cukur.ToString("0.0") + " m > menzil " + menzil.ToString("0.0"));
                    }
                    else if (cukur > ziplamaMenzili - 0.5f)
                        Zor(s, "bosluk " + cukur.ToString("0.0") + " m (z " + cukurBas.ToString("0")
                            + "): ziplanmaz, alt kattan gecilir");
                }
                cukurBas = float.NaN;
            }
            // A gap still open when the scan ends means the level has no floor at its end.
            if (!float.IsNaN(cukurBas))
                Hata(s, "parkur sonunda zemin yok (z " + cukurBas.ToString("0") + ")");
        }

        /// <summary>
        /// Returns null when the gap can be crossed from below. Otherwise it returns the reason
        /// text.
        /// </summary>
        static string AltKatNeden(Transform kok, float z0, float z1) // bosluktan altta gecilebilir mi
        {
            // Casts 4 m down from local y -0.5 at the middle of the gap.
            if (!Physics.Raycast(kok.TransformPoint(new Vector3(0, -0.5f, (z0 + z1) / 2f)),
                Vector3.down, out var h, 4f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                return "altta zemin yok, dusen geri cikamaz";
            if (Yerel(kok, h.point).y < -3.2f) return "alt zemin cok derin (" + h.collider.name
                + " y " + Yerel(kok, h.point).y.ToString("0.0") + ")";
            // alt kattan yukari cikan merdiven var mi
            foreach (var c in kok.GetComponentsInChildren<BoxCollider>())
            {
                if (c.name != "MerdivenEgim") continue;
                var ust = Yerel(kok, c.bounds.max);
                var alt = Yerel(kok, c.bounds.min);
                // A way out needs a MerdivenEgim whose top is within 1 m before to 18 m after the
                // gap's end and above local y -0.3, and whose bottom is below -2.3.
                if (ust.z > z1 - 1f && ust.z < z1 + 18f && ust.y > -0.3f && alt.y < -2.3f)
                    return null;
            }
            return "merdiven yok (alt: " + h.collider.name + ")";
        }

        static void Duvarlar(Transform kok, StringBuilder s, float uzun)
        {
            int mask = Physics.DefaultRaycastLayers;
            for (float z = -5f; z <= uzun - 7f; z += 0.25f)
            {
                // The half-extents cover the full lane width, local y 0.15 to 1.75 and 0.25 m of
                // z, so the slices tile the scan with no gaps.
                var kutu = new Vector3(KENAR, 0.8f, 0.125f);
                var e = Physics.OverlapBox(kok.TransformPoint(new Vector3(0f, 0.95f, z)), kutu, kok.rotation, mask, QueryTriggerInteraction.Ignore);
                var dolu = new List<Vector2>();
                foreach (var c in e)
                {
                    if (ZEMIN.Contains(c.name)) continue;
                    // hareketli engeller, oyuncu ve bomba burada sayilmaz
                    if (c.GetComponentInParent<Hareket>() != null || c.GetComponentInParent<PlayerController>() != null
                        || c.GetComponentInParent<BombController>() != null)
                        continue;
                    var rb = c.attachedRigidbody;
                    if (rb != null && !rb.isKinematic) continue; // mermer gibi yuvarlanma cisimleri engel degil
                    var alt = Yerel(kok, c.bounds.min);
                    var ust = Yerel(kok, c.bounds.max);
                    // Parts whose top is below H − 0.3 can be jumped over, so they do not block
                    // the lane.
                    if (Mathf.Max(alt.y, ust.y) < H - 0.3f) continue; // ustunden ziplanir
                    dolu.Add(new Vector2(
                        Mathf.Min(alt.x, ust.x), Mathf.Max(alt.x, ust.x)));
                }
                if (dolu.Count == 0) continue;
                float serit = EnGenisBos(dolu);
                // A free strip under 0.84 m is HATA, and the method returns at once, so each level
                // reports only its first blocked z.
                if (serit < 0.84f) { Hata(s, "yol kapali z " + z.ToString("0.0") + " (bos " + serit.ToString("0.00") + " m)"); return; }
            }
        }

        static void Kayma(Transform kok, StringBuilder s)
        {
            foreach (var t in kok.GetComponentsInChildren<Transform>())
            {
                if (t.name != "AlcakCubuk") continue;
                var col = t.GetComponent<Collider>();
                // Clearance is the bar's bottom minus the floor found 0.6 m in front of it. If the
                // ray hits nothing, the floor is taken as local y 0.
                float alt = Yerel(kok, col.bounds.min).y;
                // cubugun onunde yere bak
                float zeminY = 0f;
                if (Physics.Raycast(kok.TransformPoint(new Vector3(-2f, alt - 0.05f, t.localPosition.z - 0.6f)),
                    Vector3.down, out var h, 4f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                    zeminY = Yerel(kok, h.point).y;
                float bosluk = alt - zeminY;
                s.Append(" cubuk alti " + bosluk.ToString("0.00") + "m");
                // Under 1.0 m is HATA. Under AYAKTA + 0.05 (1.85 m) with no KayIsareti anywhere in
                // the level is ZOR.
                if (bosluk < 1.0f) Hata(s, "cubuk alti " + bosluk.ToString("0.00") + " m, kayarak da gecilmez");
                else if (bosluk < AYAKTA + 0.05f && kok.Find("KayIsareti") == null && !IsaretVar(kok))
                    Zor(s, "cubuk yalniz kayarak gecilir, isaret yok");
            }
        }

        /// <summary>
        /// Searches all descendants, unlike kok.Find, which only checks direct children.
        /// </summary>
        static bool IsaretVar(Transform kok)
        {
            foreach (var t in kok.GetComponentsInChildren<Transform>())
                if (t.name == "KayIsareti") return true;
            return false;
        }

        static void Zincir(StringBuilder s, string ad, float aralik, float bayginlik)
        {
            float bekleyis = bayginlik + 1f;
            float korkuluk = 1f;
            // Throws less than 1.5 s apart are tagged HATA.
            if (aralik < 1.5f) Hata(s, ad + " araligi " + aralik.ToString("0.0") + " sn: zincirleme yere serer");
            else if (korkuluk < 0.5f && aralik < bekleyis + 0.3f) Zor(s, ad + " araligi " + aralik.ToString("0.0") + " sn, korumasiz");
        }

        static void Toplar(Transform kok, StringBuilder s)
        {
            foreach (var t in kok.GetComponentsInChildren<TopAtici>())
            {
                s.Append(" top " + t.hiz.ToString("0.0") + "m/sn/" + t.aralik.ToString("0.0") + "sn");
                // Thrower balls are ZOR if their end z is infinite or their speed is over 10.5
                // m/s. Both kinds of thrower then get the interval check.
                if (float.IsInfinity(t.bitisZ)) Zor(s, "toplar modulden cikip butun seviyeye yuvarlaniyor");
                if (t.hiz > 10.5f) Zor(s, "top hizi " + t.hiz.ToString("0.0"));
                Zincir(s, "top", t.aralik, t.bayginlik);
            }
            foreach (var k in kok.GetComponentsInChildren<KutukAtici>())
            {
                s.Append(" kutuk " + k.hiz.ToString("0.0") + "m/sn/" + k.aralik.ToString("0.0") + "sn");
                Zincir(s, "kutuk", k.aralik, k.bayginlik);
            }
        }
    }
}
