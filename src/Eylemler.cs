/*
 * Runs the timed status effects and one-shot gift actions that hit the player. Ters, DevKafa, Buz
 * and Kalkan only add seconds to a timer. Update counts every timer down each frame and writes the
 * resulting state onto the player, the input manager and the level. MuzYagmuru and Saplak are
 * coroutines that a caller must start. They spawn falling peels through Muz.Kur and a giant hand
 * through DevEl.Kur. Peels are tracked so they can be destroyed when GameManager raises
 * SeviyeKuruluyor. A super slap slows global time and holds Mesgul true until it restores time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObneRex
{

/// <summary>
/// Emoji hediyelerinin geçici durum etkileri:
///  - Ters kontrol (tavşan 🐰)
///  - Dev kafa (🧐)
///  - Buz pisti (🥶): zemin tutuşu azalır
///  - Kalkan (🛡️): süre boyunca darbe yok, etrafında balon görünür
///  - Bomba süresi (🍿 / ⌛): artı ya da eksi
///  - Seviye atlat / düşür
///  - Tokat / süper tokat (🥊🔥): devasa el + yavaş çekim fırlatış + duyuru
///  - Muz yağmuru (🍌): gökten yola düşen muz kabukları + duyuru
/// </summary>
public class Eylemler : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    public static Eylemler I;

    /// <summary>
    /// Each effect's remaining seconds. Update lowers them to exactly 0, and the public adders use
    /// Max(current, 0) + sn, so repeated gifts stack rather than restart.
    /// </summary>
    public float TersKalan { get; private set; }
    public float DevKafaKalan { get; private set; }
    public float KalkanKalan { get; private set; }
    public float BuzKalan { get; private set; }
    /// <summary>
    /// True only while a super slap is running, from its start until time scale is restored 0.9
    /// real seconds after impact.
    /// </summary>
    public bool Mesgul { get; private set; }

    /// <summary>
    /// Peels spawned by MuzYagmuru. Entries can already be destroyed, by their 25 s timer or after
    /// use, and are only dropped when MuzlariTemizle clears the whole list.
    /// </summary>
    readonly List<GameObject> muzlar = new List<GameObject>();
    /// <summary>
    /// Both are created on first need in KalkanGorunus and then reused; the sphere is only toggled
    /// on and off, never rebuilt.
    /// </summary>
    Transform kalkanKure;
    Material kalkanMat;

    void Awake() { I = this; }

    void Start()
    {
        // Seviyeler arası muz kalmasın
        if (GameManager.I)
            GameManager.I.SeviyeKuruluyor += n => MuzlariTemizle();
    }

    PlayerController O => PlayerController.I;

    /// <summary>Kaos modunda izleyici efektleri %50 daha güçlü.</summary>
    float Kat => (ChaosManager.I && ChaosManager.I.KaosModu) ? 1.5f : 1f;

    // ---------- MUZ YAĞMURU 🍌 ----------
    public IEnumerator MuzYagmuru(Izleyici kisi, int adet)
    {
        PlayerController o = O;
        if (o == null) yield break;
        // Example: 4 bananas in chaos mode become 6.
        adet = Mathf.RoundToInt(adet * Kat);
        // The subtitle is left empty when the viewer's name is empty.
        HUD.I?.Mesaj("MUZ YAĞMURU!",
            kisi.ad.Length > 0 ? "@" + kisi.Kisa : "", new Color(1f, 0.9f, 0.2f), 1.4f);
        Ses.Cal("muz", Vector3.zero, 0.8f);

        for (int i = 0; i < adet; i++)
        {
            // Forward is flattened and re-read on every drop, so later peels follow the player's
            // current heading.
            Vector3 ileri = o.Model.forward; ileri.y = 0; ileri.Normalize();
            // Target lies 4 to 16 ahead and up to 3.8 to either side; Cross(up, forward) gives the
            // horizontal right axis.
            Vector3 hedef = o.transform.position + ileri * Random.Range(4f, 16f) +
                            Vector3.Cross(Vector3.up, ileri) * Random.Range(-3.8f, 3.8f);
            // World x is held to -4.2..4.2 whatever the player's heading.
            hedef.x = Mathf.Clamp(hedef.x, -4.2f, 4.2f);
            // Spawned 14 units above the target and left to fall under the Rigidbody that Muz.Kur
            // adds.
            Muz m = Muz.Kur(hedef + Vector3.up * 14f, kisi);
            muzlar.Add(m.gameObject);
            // Scaled-time spacing, so 6 peels take about 0.72 s to drop.
            yield return new WaitForSeconds(0.12f);
        }
    }

    void MuzlariTemizle()
    {
        // Null-checks entries because peels may have destroyed themselves already.
        foreach (GameObject m in muzlar)
            if (m) Destroy(m);
        muzlar.Clear();
    }

    // ---------- TERS KONTROL 🐰 ----------
    public void Ters(float sn)
    {
        // Example: 3 s left plus a 5 s gift gives 8 s.
        TersKalan = Mathf.Max(TersKalan, 0f) + sn;
        HUD.I?.Mesaj("TERS KONTROL!", "YÖNLER KARIŞTI", new Color(0.7f, 0.45f, 1f), 1.3f);
        Ses.Cal("ters", Vector3.zero, 0.8f);
    }

    // ---------- DEV KAFA 🧐 ----------
    public void DevKafa(float sn)
    {
        DevKafaKalan = Mathf.Max(DevKafaKalan, 0f) + sn;
        HUD.I?.Mesaj("DEV KAFA!", "DENGENİ KORU", new Color(1f, 0.6f, 0.3f), 1.3f);
        Ses.Cal("sisir", Vector3.zero, 0.9f);
    }

    // ---------- BUZ PİSTİ 🥶 ----------
    public void Buz(float sn)
    {
        BuzKalan = Mathf.Max(BuzKalan, 0f) + sn;
        HUD.I?.Mesaj("BUZ PİSTİ!", "KAYMADAN KOŞ", new Color(0.55f, 0.9f, 1f), 1.3f);
        Ses.Cal("buz", Vector3.zero, 0.8f);
        // Ice is switched on for the level at once; only Update switches it off, when BuzKalan
        // reaches 0.
        if (LevelGenerator.I) LevelGenerator.I.Buz(true);
    }

    // ---------- SÜRE 🍿 / ⌛ (pozitif ya da negatif) ----------
    public void Sure(float sn)
    {
        BombController b = BombController.I;
        // Does nothing once the bomb has exploded or when there is no bomb.
        if (b == null || b.Patladi) return;
        // Negatifte bombanın en az 2 sn'si kalacak şekilde kısalır.
        float gercek = sn < 0 ? -Mathf.Min(-sn, Mathf.Max(0f, b.Kalan - 2f)) : sn;
        b.SureEkle(gercek);
        bool artir = sn > 0;
        // The message shows the requested amount, not the clamped one actually applied.
        HUD.I?.Mesaj((artir ? "+" : "-") + Mathf.RoundToInt(Mathf.Abs(sn)) + " SN",
            artir ? "BOMBAYA SÜRE EKLENDİ" : "SÜRE AZALDI!",
            artir ? new Color(0.35f, 1f, 0.5f) : new Color(1f, 0.3f, 0.25f), 1.1f);
        Ses.Cal(artir ? "kalkan" : "dusur", Vector3.zero, 0.9f);
        if (!artir && ThirdPersonCamera.I) ThirdPersonCamera.I.Salla(0.4f, 0.25f);
    }

    // ---------- KALKAN 🍿🛡️ ----------
    /// <summary>Kalkan: süre boyunca oyuncu darbe almaz; etrafında balon görünür.</summary>
    public void Kalkan(float sn)
    {
        KalkanKalan = Mathf.Max(KalkanKalan, 0f) + sn;
        // Shows the stacked total, rounded up.
        HUD.I?.Mesaj("KALKAN!", Mathf.CeilToInt(KalkanKalan) + " SANİYE DARBE YOK",
            new Color(0.3f, 0.85f, 1f), 1.5f);
        Ses.Cal("kalkan", Vector3.zero, 1f);
    }

    void KalkanGorunus(PlayerController o)
    {
        // The sphere is hidden whenever the shield is off or the first-person camera is active.
        bool goster = KalkanKalan > 0f && !ThirdPersonCamera.FpsAktif; // FPS'te karakter görünmüyor
        if (goster && !kalkanKure)
        {
            kalkanMat = new Material(Malzeme.Duman) { name = "KalkanKure" };
            // Replaces the texture on this copied material so the sphere shows a flat tint.
            kalkanMat.SetTexture("_BaseMap", Texture2D.whiteTexture); // oyuncu dokusu balona geçmesin
            kalkanMat.SetColor("_BaseColor", new Color(0.3f, 0.8f, 1f, 0.16f));
            var k = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // Destroy takes effect at frame end; the sphere is never meant to collide.
            Destroy(k.GetComponent<Collider>());   // balon yalnız görsel
            k.name = "KalkanKure";
            k.GetComponent<Renderer>().sharedMaterial = kalkanMat;
            k.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            kalkanKure = k.transform;
        }
        if (kalkanKure)
        {
            kalkanKure.gameObject.SetActive(goster);
            if (goster)
            {
                // Hafif nabız; süre bitmeye yakınken yanıp söner.
                float nabiz = 1f + Mathf.Sin(Time.time * 6f) * 0.03f;
                kalkanKure.position = o.Merkez;
                kalkanKure.localScale = new Vector3(1.6f, 2.3f, 1.6f) * nabiz;
                // Under 3 s remaining, PingPong(t*4, 1) makes alpha swing from 0 to 0.16 and back
                // every 0.5 s; otherwise alpha stays at 0.16.
                float alfa = KalkanKalan < 3f
                    ? Mathf.PingPong(Time.time * 4f, 1f) * 0.16f : 0.16f;
                kalkanMat.SetColor("_BaseColor", new Color(0.3f, 0.8f, 1f, alfa));
            }
        }
    }

    // ---------- PER-FRAME ----------
    void Update()
    {
        PlayerController o = O;
        // With no player, all timers freeze, including the shield.
        if (o == null) return;
        float dt = Time.deltaTime;

        // The shield is decremented before o.Kalkan is written, so the flag and the timer agree
        // within the same frame.
        if (KalkanKalan > 0f) { KalkanKalan -= dt; if (KalkanKalan <= 0f) { KalkanKalan = 0; HUD.I?.Bildir("Kalkan bitti"); } }
        o.Kalkan = KalkanKalan > 0f;
        KalkanGorunus(o);
        if (TersKalan > 0f) { TersKalan -= dt; if (TersKalan <= 0f) TersKalan = 0; }
        if (DevKafaKalan > 0f) { DevKafaKalan -= dt; if (DevKafaKalan <= 0f) DevKafaKalan = 0; }
        if (BuzKalan > 0f)
        {
            BuzKalan -= dt;
            if (BuzKalan <= 0f) { BuzKalan = 0; if (LevelGenerator.I) LevelGenerator.I.Buz(false); }
        }

        // Reversed controls reach input through this flag and reach the player as Sersem below.
        if (PlatformInputManager.I)
            PlatformInputManager.I.TersKontrol = TersKalan > 0f;

        // These player fields are rewritten every frame, to the effect value or back to the normal
        // value of 1, while this component runs.
        o.Rig.KafaOlcegi = DevKafaKalan > 0f ? 3f : 1f;
        o.zeminTutusu = BuzKalan > 0f ? 0.07f : 1f;
        o.Sersem = TersKalan > 0f;
    }

    // ---------- SEVİYE ATLAT / DÜŞÜR ----------
    public void SeviyeAtla(int fark, Izleyici kisi)
    {
        if (GameManager.I == null) return;
        // A negative fark already carries its minus sign, so -2 is shown as "-2 SEVİYE".
        GameManager.I.SeviyeDegistir(fark);
        HUD.I?.Mesaj(fark > 0 ? "+" + fark + " SEVİYE" : fark + " SEVİYE",
            kisi.ad.Length > 0 ? "@" + kisi.Kisa : "",
            fark > 0 ? new Color(0.35f, 1f, 0.5f) : new Color(1f, 0.35f, 0.35f), 1.5f);
        Ses.Cal(fark > 0 ? "seviye" : "dusur", Vector3.zero, 0.7f);
    }

    // =========================================================
    //   SAPLAK
    // =========================================================
    /// <summary>Dev elli saplak: ekrandan süzülüp oyuncuyu fırlatır.</summary>
    public IEnumerator Saplak(Izleyici kisi, bool super = false)
    {
        PlayerController o = O;
        if (o == null) yield break;
        if (super) Mesgul = true;

        // Picks randomly which side of the player the hand comes from; yan also sets the push
        // direction.
        int yan = Random.value < 0.5f ? -1 : 1;
        float olcek = super ? 3.4f : 2.4f;
        GameObject el = DevEl.Kur(olcek, yan);
        // The viewer label rides above the hand at a height scaled with the hand's size.
        var etiket = ViewerTagBillboard.Ekle(el.transform, kisi, Vector3.up * (olcek * 0.9f), super ? 1.5f : 1.1f);
        Transform t = el.transform;

        // 1) Süzülüş
        float sureGelis = super ? 0.55f : 0.32f, t0 = 0f;
        if (super)
        {
            // Ağır aksiyon + kamera vurucu noktaya yaklaşır
            Time.timeScale = 0.3f; Time.fixedDeltaTime = 0.006f;
            if (ThirdPersonCamera.I) ThirdPersonCamera.I.Yakinlas(2.2f, 0.62f);
            HUD.I?.Mesaj("SÜPER TOKAT!", kisi.ad.Length > 0 ? "@" + kisi.Kisa : "",
                new Color(1f, 0.25f, 0.25f), 1.4f);
            Ses.Cal("whoosh", Vector3.zero, 1f, 0.7f);
        }
        else Ses.Cal("whoosh", Vector3.zero, 0.8f);

        while (t0 < sureGelis)
        {
            // A super slide uses unscaled time, so it lasts 0.55 real seconds despite the 0.3 time
            // scale.
            t0 += super ? Time.unscaledDeltaTime : Time.deltaTime;
            float u = Mathf.Clamp01(t0 / sureGelis);
            // Smoothstep easing, so the hand eases in and out.
            u = u * u * (3f - 2f * u);
            t.position = SuzulusKonumu(u);
            // Yan düşmüş el: başparmak aşağı bakıyor, parmaklar çakan tarafa
            t.rotation = Quaternion.LookRotation(-o.Model.right * yan, Vector3.up)
                         * Quaternion.Euler(0, 0, -yan * Mathf.Lerp(40, 0, u))
                         * Quaternion.Euler(0, yan * Mathf.Lerp(-50f, 25f, u), 0);
            yield return null;
        }

        // 2) Vuruş
        float gucTemel = (super ? 26f : 8f + GameSettings.Aktif.saplakGucu * 0.9f) * Kat;
        Vector3 yon = -o.Model.right * yan; yon.y = 0; yon.Normalize();
        // The shield is checked only at impact, so a shield gained during the slide still blocks
        // the slap.
        if (o.Kalkan)
        {
            HUD.I?.Mesaj("KALKAN KORUDU!", "TOKAT İŞLEMEDİ", new Color(0.3f, 0.85f, 1f), 1.2f);
            Ses.Cal("kalkan", Vector3.zero, 1f);
            Efekt.Isinlanma(o.Merkez, new Color(0.3f, 0.85f, 1f));
        }
        else
            o.Savur((yon * gucTemel + Vector3.up * (super ? 9f : 4f + gucTemel * 0.15f)) * 70f,
                    super ? 3f : 1.4f, super || GameSettings.Aktif.bombaDussun);
        Ses.Cal("saplak", o.Merkez, 1f, super ? 0.8f : Random.Range(0.95f, 1.1f));
        Efekt.Yildiz(o.Merkez + Vector3.up * 0.6f, super ? 1.6f : 1f);
        if (ThirdPersonCamera.I) ThirdPersonCamera.I.Salla(super ? 1.4f : 0.7f, super ? 0.7f : 0.35f);
        if (Stadyum.I) Stadyum.I.Cosku(super ? 1f : 0.6f);

        // Restores time scale 1 and fixed step 0.02 after 0.9 real seconds, whatever values were
        // in place before the slap.
        if (super) { yield return new WaitForSecondsRealtime(0.9f); Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; Mesgul = false; }

        // 3) Geri çekilip silinir
        t0 = 0f;
        // The hand withdraws 3 up and 6 back against the push direction over 0.5 s of scaled time.
        Vector3 b = t.position, hedef = b + Vector3.up * 3f - yon * 6f;
        while (t0 < 0.5f) { t0 += Time.deltaTime; t.position = Vector3.Lerp(b, hedef, t0 / 0.5f); yield return null; }
        if (etiket) etiket.Sondur(0.3f);
        // The short delay lets the label's fade run before the hand is removed.
        Destroy(el, 0.35f);

        // Recomputed every frame from the player's current position, so the hand tracks a moving
        // player. The side distance shrinks from 9 to 1.3 × olcek × 0.6, which is about 1.87 for a
        // normal slap and 2.65 for a super slap.
        Vector3 SuzulusKonumu(float u)
        {
            Vector3 m = o.Merkez, r = o.Model.right;
            return m + r * yan * Mathf.Lerp(9f, 1.3f * olcek * 0.6f, u) +
                   Vector3.up * Mathf.Lerp(2.5f, 0.3f, u) - o.Model.forward * 0.3f;
        }
    }
}

/// <summary>Devasa eldiven (avuç + parmaklar + dikiş detayları + manşet + kol).</summary>
public static class DevEl
{
    /// <summary>
    /// Builds the glove at the origin and returns its root for the caller to move. Only the Avuc
    /// child carries olcek.
    /// </summary>
    public static GameObject Kur(float olcek, int yan)
    {
        GameObject kok = new GameObject("DevEl");
        Transform t = kok.transform;
        Material beyaz = Malzeme.Al("Eldiven", new Color(0.97f, 0.97f, 0.98f), 0.45f);
        Material manset = Malzeme.Al("ElKol", new Color(0.95f, 0.25f, 0.3f), 0.5f);
        Material dikis = Malzeme.Al("Dikis", new Color(0.15f, 0.15f, 0.18f), 0.3f);

        Transform avuc = new GameObject("Avuc").transform;
        avuc.SetParent(t, false);
        avuc.localScale = Vector3.one * olcek;

        // Hazır el modeli varsa o kullanılır; yoksa aşağıda prosedürel el kurulur.
        GameObject gercek = Malzeme.Model("el", avuc, new Vector3(0f, -0.55f, 0f), 1.25f);
        // When the model loads, the method returns here, so the side rotation at the end is
        // applied only to the procedural hand.
        if (gercek)
        {
            gercek.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
            // Modelin çarpışıcıları silinir: el yalnız görsel, oyuncuyu itmesin.
            foreach (Collider k in gercek.GetComponentsInChildren<Collider>())
                UnityEngine.Object.Destroy(k);
            return kok;
        }

        // Avuç
        Malzeme.Sekil(PrimitiveType.Sphere, "avuc", avuc, new Vector3(0, 0, 0), new Vector3(0.62f, 0.7f, 0.26f), beyaz);
        // Parmaklar (4)
        for (int i = 0; i < 4; i++)
        {
            // Fingers sit at x -0.22, -0.075, 0.07 and 0.215; the two outer fingers are shorter
            // (0.42 against 0.5).
            float x = -0.22f + i * 0.145f, len = i == 0 || i == 3 ? 0.42f : 0.5f;
            var p = Malzeme.Sekil(PrimitiveType.Capsule, "parmak", avuc, new Vector3(x, 0.36f + len * 0.35f, 0), new Vector3(0.14f, len * 0.5f, 0.15f), beyaz);
            p.transform.localRotation = Quaternion.Euler(0, 0, x * -20f);
        }
        var bas = Malzeme.Sekil(PrimitiveType.Capsule, "basparmak", avuc, new Vector3(0.36f, 0.02f, 0.02f), new Vector3(0.15f, 0.2f, 0.16f), beyaz);
        bas.transform.localRotation = Quaternion.Euler(0, 0, -55f);
        // Parmak dikiş çizgileri
        for (int i = 0; i < 3; i++)
            Malzeme.Sekil(PrimitiveType.Cube, "dikis", avuc, new Vector3(-0.12f + i * 0.12f, -0.05f, -0.13f), new Vector3(0.018f, 0.32f, 0.01f), dikis);

        // Manşet + kol
        Malzeme.Sekil(PrimitiveType.Cylinder, "manset", avuc, new Vector3(0, -0.42f, 0), new Vector3(0.48f, 0.1f, 0.34f), beyaz);
        Malzeme.Sekil(PrimitiveType.Cylinder, "kol", avuc, new Vector3(0, -0.95f, 0), new Vector3(0.36f, 0.45f, 0.3f), manset);

        // Çakan tarafa çevir (parmaklar içe)
        avuc.localRotation = Quaternion.Euler(0, 0, 90f * yan);
        return kok;
    }
}

/// <summary>Muz kabuğu hediyesi: yola düşer, basanı kaydırıp fırlatır.</summary>
public class Muz : MonoBehaviour
{
    bool kullanildi;
    ViewerTagBillboard etiket;

    /// <summary>
    /// Builds a peel at p with a random yaw, gives it physics and a pickup trigger, and destroys it
    /// after 25 s if it is never used.
    /// </summary>
    public static Muz Kur(Vector3 p, Izleyici kisi)
    {
        GameObject g = new GameObject("MuzKabugu");
        g.transform.position = p;
        g.transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);

        // Hazır muz modeli; yoksa parçalı yedek muz kurulur.
        if (Malzeme.Model("muz", g.transform, Vector3.zero, 1.1f) == null)
        {
            Material sari = Malzeme.Al("Muz", new Color(1f, 0.86f, 0.15f), 0.55f);
            Material ic = Malzeme.Al("MuzIc", new Color(1f, 0.97f, 0.8f), 0.3f);
            Material koyu = Malzeme.Al("MuzUc", new Color(0.35f, 0.25f, 0.1f), 0.3f);
            Malzeme.Sekil(PrimitiveType.Sphere, "orta", g.transform, new Vector3(0, 0.12f, 0), new Vector3(0.55f, 0.24f, 0.55f), sari);
            Malzeme.Sekil(PrimitiveType.Sphere, "ic", g.transform, new Vector3(0, 0.2f, 0), new Vector3(0.36f, 0.14f, 0.36f), ic);
            for (int i = 0; i < 3; i++)
            {
                float a = i * 120f + 20f;
                Transform yp = new GameObject("yaprak").transform;
                yp.SetParent(g.transform, false);
                yp.localRotation = Quaternion.Euler(0, a, 0);
                var k = Malzeme.Sekil(PrimitiveType.Capsule, "kabuk", yp, new Vector3(0, 0.07f, 0.55f), new Vector3(0.36f, 0.45f, 0.14f), sari);
                k.transform.localRotation = Quaternion.Euler(80, 0, 0);
            }
            Malzeme.Sekil(PrimitiveType.Cylinder, "sap", g.transform, new Vector3(0, 0.42f, 0), new Vector3(0.12f, 0.14f, 0.12f), koyu);
        }
        // Görsel parçaların çarpışıcıları kaldırılır (bkz. Malzeme.CarpismaSil).
        foreach (Collider c0 in g.GetComponentsInChildren<Collider>()) Malzeme.CarpismaSil(c0);
        // Büyük, geniş, rahat çarpan muz
        g.transform.localScale = Vector3.one * 1.6f;

        Rigidbody rb = g.AddComponent<Rigidbody>();
        rb.mass = 3f;
        rb.linearDamping = 0.6f;
        // All rotation is frozen so the peel lands and stays flat.
        rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        // A solid low box lets the peel rest on the road.
        BoxCollider zemin = g.AddComponent<BoxCollider>();
        zemin.size = new Vector3(1.6f, 0.3f, 1.6f);
        zemin.center = new Vector3(0f, 0.15f, 0f);

        SphereCollider c = g.AddComponent<SphereCollider>();
        c.isTrigger = true;
        // At the 1.6 scale, this trigger is about 1.2 units in world radius.
        c.radius = 0.75f;                              // geniş tetik
        c.center = new Vector3(0f, 0.4f, 0f);

        Muz m = g.AddComponent<Muz>();
        m.etiket = ViewerTagBillboard.Ekle(g.transform, kisi, Vector3.up * 1.6f, 0.9f);

        Destroy(g, 25f);
        return m;
    }

    void OnTriggerEnter(Collider c)
    {
        // Each peel acts once, even if several colliders of the player enter in the same frame.
        if (kullanildi) return;
        PlayerController o = c.GetComponentInParent<PlayerController>();
        // Colliders with no PlayerController parent are ignored, and so is a player for whom
        // DarbeAlabilir is false.
        if (o == null || !o.DarbeAlabilir) return;
        kullanildi = true;

        Vector3 yon = o.Hiz; yon.y = 0;
        // Below 1 unit/s of horizontal speed, the model's facing is used instead, so a standing
        // player still slips forward.
        if (yon.sqrMagnitude < 1f) yon = o.Model.forward;
        yon.Normalize();
        o.Savur((yon * 7f + Vector3.up * 9f) * 70f, 1.6f, GameSettings.Aktif.bombaDussun);
        // Torque about the horizontal axis across the slide direction tips the body over.
        o.Rig.GovdeRb.AddTorque(Vector3.Cross(Vector3.up, yon) * -60f, ForceMode.Impulse);
        Ses.Cal("kay", transform.position, 0.9f, 1.1f);
        Ses.Cal("darbe", transform.position, 0.7f, 1f);
        if (Stadyum.I) Stadyum.I.Cosku(0.7f);
        if (etiket) etiket.Sondur(0.5f);
        // Destroyed after a short delay so the label fade can start.
        Destroy(gameObject, 0.6f);
    }
}

}
