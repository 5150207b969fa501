/*
 * Turns viewer gifts into game actions and drives the related on-screen effects. Hediyeler
 * resolves a gift by server id, then server name, then the local table, and either writes it to
 * the feed or hands the action to EventDispatcher; Demo feeds it random table gifts on a timer.
 * AvatarLoader downloads each profile-picture address once, merges callers waiting on the same
 * address and keeps at most 300 results. ResetKiyameti runs a 60-second countdown that sends the
 * game to level 1 unless a shield stops it, and stocks shields for later resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObneRex
{
    /// <summary>
    /// Hediye kataloğu + eylem ayarı + sunucu taslağı.
    /// Hediye adı (veya sunucudan gelen hediye kimliği) → Eylem.
    /// </summary>
    public static class Hediyeler
    {
        /// <summary>
        /// One local catalog row: display name, token cost and the action it fires; lookups match
        /// only on the normalized name.
        /// </summary>
        public class Satir { public string hediye; public int jeton; public Eylem e; }

        /// <summary>
        /// Local fallback catalog; names are compared after Sade, so "G.O.A.T. Busker" matches
        /// "goatbusker". Demo also draws from it by index, favouring the early, cheaper rows.
        /// </summary>
        public static readonly Satir[] TABLO = {
            new Satir { hediye="Rose",                jeton=1,   e=Eylem.Saplak    },
            new Satir { hediye="Rosa",                jeton=10,  e=Eylem.Muz       },
            new Satir { hediye="Friendship Necklace", jeton=10,  e=Eylem.SureEkle  },
            new Satir { hediye="Tiny Diny",           jeton=10,  e=Eylem.SureAzalt },
            new Satir { hediye="G.O.A.T. Busker",     jeton=20,  e=Eylem.Buz       },
            new Satir { hediye="Doughnut",            jeton=30,  e=Eylem.SuperTokat},
            new Satir { hediye="Hat and Mustache",    jeton=99,  e=Eylem.Kalkan    },
            new Satir { hediye="Hand Heart",          jeton=100, e=Eylem.Ters      },
            new Satir { hediye="Money Gun",           jeton=500, e=Eylem.Win50     },
            new Satir { hediye="Money Rain",          jeton=500, e=Eylem.WinSil    },
        };

        // ── Eylem ayarı: "eylemAyar" ──
        // { "<Eylem>": { "guc": 2, "sure": 1.5 }, ... }
        static Dictionary<string, object> eylemAyar;
        /// <summary>
        /// Keeps only the "eylemAyar" sub-dictionary; if the key is missing or not a dictionary,
        /// the field becomes null and every Guc/Sure call returns 1.
        /// </summary>
        public static void EylemAyari(Dictionary<string, object> a)
        {
            eylemAyar = a != null && a.TryGetValue("eylemAyar", out var v)
                ? v as Dictionary<string, object> : null;
        }

        // Eylem + alan için ayarlı değer. Sadece sınırlı dereceler kabul edilir —
        // bozuk değer oyunu çökertmesin diye bilinenden başkası 1 (normal) sayılır.
        static float Carpan(Eylem e, string alan, float[] izin)
        {
            // Settings rows are keyed by the enum's ToString name, so a row only applies when its
            // key spells the Eylem name.
            Dictionary<string, object> satir = eylemAyar != null &&
                eylemAyar.TryGetValue(e.ToString(), out var v) ? v as Dictionary<string, object> : null;
            if (satir == null) return 1;
            // A missing field reads as 1, and the value must exactly equal an allowed step: guc 2
            // gives 2, guc 2.5 gives 1, sure 3 gives 1.
            float x = (float)MiniJson.Sayi(satir, alan, 1);
            return Array.IndexOf(izin, x) >= 0 ? x : 1;
        }
        /// <summary>Bu eylemin güç çarpanı: 1 ×, 1.5 ×, 2 ×, 3 ×.</summary>
        public static float Guc(Eylem e) { return Carpan(e, "guc", new float[] { 1, 1.5f, 2, 3 }); }
        /// <summary>Bu eylemin süre çarpanı: 0.5 · 1 · 1.5 · 2.</summary>
        public static float Sure(Eylem e) { return Carpan(e, "sure", new float[] { 0.5f, 1, 1.5f, 2 }); }

        /// <summary>Sunucudan gelen taslağı uygula. liste: [{aksiyon,hediye,hediyeId}].</summary>
        public static void SunucuAyari(List<object> liste, string bilinmeyenAk)
        {
            // All three pieces of server state are cleared first, so a null list sends Bul back to
            // the local table with no leftover ids.
            sunucu = null; sunucuKimlik.Clear(); bilinmeyen = null;
            if (liste == null) return;
            // Any non-null list, even an empty one, makes Bul try the server maps before the
            // table.
            sunucu = new Dictionary<string, Eylem>();
            foreach (object ogVal in liste)
            {
                var og = ogVal as Dictionary<string, object>;
                if (og == null) continue;
                // Entries whose action cannot be resolved are skipped entirely, name and id alike.
                if (!AksiyonCoz(MiniJson.Metin(og, "aksiyon"), out Eylem e)) continue;
                string ad = Sade(MiniJson.Metin(og, "hediye"));
                long hid = (long)MiniJson.Sayi(og, "hediyeId", 0);
                // One entry may register both a name and an id; a later entry with the same key
                // overwrites an earlier one.
                if (ad.Length > 0) sunucu[ad] = e;
                if (hid != 0) sunucuKimlik[hid] = e;
            }
            // The fallback for unmatched gifts is set only when its code resolves to a real
            // action; otherwise it stays null.
            if (!string.IsNullOrEmpty(bilinmeyenAk) && AksiyonCoz(bilinmeyenAk, out Eylem b)) bilinmeyen = b;
        }

        // Aksiyon kodu çözme: önce panel adı, olmazsa Eylem adı (büyük/küçük harf duyarsız).
        static bool AksiyonCoz(string ak, out Eylem e)
        {
            // A result of Yok means the panel name was not recognised, so the enum name is tried
            // next.
            e = EventDispatcher.Coz(ak);   // panelden gönderilen ad → Eylem
            if (e != Eylem.Yok) return true;
            // The literal "Yok" is rejected as well, so a true return always carries a real
            // action.
            return Enum.TryParse(ak, true, out e) && e != Eylem.Yok;
        }

        // Sunucudan gelen hediye kimliği → Eylem.
        static readonly Dictionary<long, Eylem> sunucuKimlik = new Dictionary<long, Eylem>();

        // Hediye + id + jeton → Eylem. Öncelik: kimlik → ad (sunucu) → yerel tablo.
        public static Eylem Bul(string hediye, long hediyeId, int jeton)
        {
            string ad = Sade(hediye);
            if (sunucu != null)
            {
                // An id of 0 means no id was sent, so the id map is consulted only for non-zero
                // ids.
                if (hediyeId != 0 && sunucuKimlik.TryGetValue(hediyeId, out Eylem kimlikEylem)) return kimlikEylem;
                if (sunucu.TryGetValue(ad, out Eylem e)) return e;
                // With a fallback set, every unmatched gift gets it and the local table is never
                // reached; without one, lookup falls through to TABLO.
                if (bilinmeyen != null) return bilinmeyen.Value;
            }
            foreach (var s in TABLO) if (Sade(s.hediye) == ad) return s.e;
            return Eylem.Yok;
        }

        // Katalogda eşleşmeyince (Yok) yalnız akışa yazılır — jeton miktarına düşme;
        // bilinmeyen hediye yanlış eylemi ateşlemesin.
        public static void Hediye(Izleyici k, string hediye, long hediyeId, int adet, int jeton)
        {
            // Unknown gifts stop here after a feed line, so a gift never fires an action chosen by
            // its token amount.
            Eylem e = Bul(hediye, hediyeId, jeton);
            if (e == Eylem.Yok)
            {
                // The tr-TR culture makes the upper-casing Turkish-aware (i becomes İ); an empty
                // gift name shows a generic label.
                HUD.I?.Akis(k, string.IsNullOrEmpty(hediye) ? "HEDİYE" : TrAd(hediye).ToUpper(new System.Globalization.CultureInfo("tr-TR")));
                return;
            }
            // With actions switched off, the feed shows the action's display name from
            // EventDispatcher.AD instead of running it.
            if (!eylemAcik) { HUD.I?.Akis(k, EventDispatcher.AD[e]); return; }
            // The gift count is passed through, so one event can carry several repeats of the
            // action.
            if (EventDispatcher.I) EventDispatcher.I.Ekle(e, k, adet, true);
        }

        /// <summary>Geçerli eşleşmeler: sunucu taslağı doluysa o, yoksa yerel tablo.</summary>
        public static List<KeyValuePair<string, Eylem>> Gecerli()
        {
            var liste = new List<KeyValuePair<string, Eylem>>();
            // An empty server map is treated like no map here and the local table is listed
            // instead.
            if (sunucu != null && sunucu.Count > 0)
            {
                foreach (var kv in sunucu) liste.Add(new KeyValuePair<string, Eylem>(kv.Key, kv.Value));
                return liste;
            }
            // Keys are listed in Sade form, matching how Bul compares names.
            foreach (var s in TABLO) liste.Add(new KeyValuePair<string, Eylem>(Sade(s.hediye), s.e));
            return liste;
        }

        /// <summary>Türkçe görünüm adı — katalog İngilizce gönderiyor ("Rose").</summary>
        public static string TrAd(string hediye)
        {
            // Lookup uses the normalized name, e.g. "Money Gun" → "moneygun" → "Para Tabancası".
            switch (Sade(hediye ?? ""))
            {
                case "rose": return "Gül";
                case "rosa": return "Rosa";
                case "friendshipnecklace": return "Arkadaşlık Kolyesi";
                case "tinydiny": return "Minik Dino";
                case "goatbusker": return "GOAT";
                case "doughnut": return "Donut";
                case "hatandmustache": return "Şapka ve Bıyık";
                case "handheart": return "El Kalp";
                case "moneygun": return "Para Tabancası";
                case "moneyrain": return "Para Yağmuru";
                case "gg": return "GG";
                case "perfume": return "Parfüm";
                case "kiss": return "Öpücük";
                case "confetti": return "Konfeti";
                case "gamecontroller": return "Oyun Kolu";
            }
            foreach (var s in TABLO) if (Sade(s.hediye) == Sade(hediye ?? "")) return s.hediye;
            // Names with no translation come back unchanged; a null input returns null.
            return hediye;   // katalogda yoksa olduğu gibi
        }

        /// <summary>Küçük harf + yalnız harf/rakam. Türkçe özel harfler (ı/İ/ğ/ş/ç/ö/ü)
        /// ASCII'ye indirilir.</summary>
        public static string Sade(string s)
        {
            // Null or empty input yields "", which callers use as the "no name" key.
            if (string.IsNullOrEmpty(s)) return "";
            var sb = new System.Text.StringBuilder(s.Length);
            foreach (char raw in s)
            {
                char c = raw;
                switch (c)
                {
                    case 'I': case 'İ': case 'ı': c = 'i'; break;
                    case 'Ş': case 'ş': c = 's'; break;
                    case 'Ğ': case 'ğ': c = 'g'; break;
                    case 'Ü': case 'ü': c = 'u'; break;
                    case 'Ö': case 'ö': c = 'o'; break;
                    case 'Ç': case 'ç': c = 'c'; break;
                }
                c = char.ToLowerInvariant(c);
                // Other non-ASCII letters survive in lower case, since only non-letter, non-digit
                // characters are removed.
                if (char.IsLetterOrDigit(c)) sb.Append(c);
            }
            return sb.ToString();
        }

        // Sunucu taslağı — null ise TABLO varsayılan sayılır.
        static Dictionary<string, Eylem> sunucu;
        /// <summary>
        /// Action given to any gift that matches nothing in the server maps.
        /// </summary>
        static Eylem? bilinmeyen;                 // null = bilinmeyeni yok say

        /// <summary>
        /// Global switch read by Hediye; false turns matched gifts into feed-only notices.
        /// </summary>
        public static bool eylemAcik = true;
    }

    /// <summary>Bot demo: ara ara rastgele izleyiciden rastgele hediye.</summary>
    public static class Demo
    {
        /// <summary>
        /// Called once per frame with the frame time; the timer counts down and a gift fires when
        /// it reaches zero.
        /// </summary>
        public static void Kare(float dt)
        {
            t -= dt;
            if (t > 0) return;
            // The next gift comes 4 to 8 seconds later.
            t = UnityEngine.Random.Range(4f, 8f);
            // Raising Random.value to 1.7 skews toward low indices: 0.5 → about 0.31 → 3.07 →
            // index 3. Min catches a value of 1.0, which would give index 10.
            int i = Mathf.Min(Hediyeler.TABLO.Length - 1, (int)(Mathf.Pow(UnityEngine.Random.value, 1.7f) * Hediyeler.TABLO.Length));
            var s = Hediyeler.TABLO[i];
            // Rolls landing on the two win actions produce no gift that cycle, but the timer is
            // still reset.
            if (s.e == Eylem.Win50 || s.e == Eylem.WinSil) return;
            // Id 0 keeps the server id lookup out of the path, so demo gifts resolve by name.
            Hediyeler.Hediye(new Izleyici { ad = AD[UnityEngine.Random.Range(0, AD.Length)] }, s.hediye, 0, 1, s.jeton);
        }
        /// <summary>
        /// The first demo gift comes 3 seconds after start.
        /// </summary>
        static float t = 3f;
        static readonly string[] AD = { "Elif","Mert","Zeynep","Can","Ayşe","Emre","Defne",
            "Kerem","Selin","Burak","İrem","Oğuz","Nehir","Çağla","Yusuf","Ece","Tuna","Deniz" };
    }

    public class Izleyici
    {
        public string ad = "", resim = "";          // resim: profil resmi adresi
        public static readonly Izleyici Yayinci = new Izleyici { ad = "" };
        public string Kisa
        {
            get
            {
                string a = ad ?? "";
                // Names up to 16 characters are kept whole; longer ones become the first 15 plus
                // "…", still 16 characters.
                return a.Length <= 16 ? a : a.Substring(0, 15) + "…";
            }
        }
    }

    /// <summary>
    /// İzleyici profil resmi için küçük indirici.
    /// Aynı adrese bekleyen istekler birleştirilir — tek adrese iki yerden istek atılmasın diye.
    /// </summary>
    public class AvatarLoader : MonoBehaviour
    {
        static AvatarLoader I;
        /// <summary>
        /// Requests without an address or callback are ignored; the single loader object is created
        /// on first use and kept across scene loads.
        /// </summary>
        public static void Al(string adres, Action<Texture2D> geri)
        {
            if (string.IsNullOrEmpty(adres) || geri == null) return;
            if (I == null) { var g = new GameObject("AvatarLoader"); DontDestroyOnLoad(g); I = g.AddComponent<AvatarLoader>(); }
            I.Iste(adres, geri);
        }

        readonly Dictionary<string, Texture2D> onbellek = new Dictionary<string, Texture2D>();
        readonly Dictionary<string, List<Action<Texture2D>>> bekleyen = new Dictionary<string, List<Action<Texture2D>>>();
        readonly Queue<string> sira = new Queue<string>();

        void Iste(string adres, Action<Texture2D> geri)
        {
            // Failed downloads are cached too, so a bad address is not fetched again until it is
            // evicted.
            if (onbellek.TryGetValue(adres, out Texture2D t))
            {
                // Önbellekte başarısız (null) sonuç varsa geri çağrılmaz.
                if (t) geri(t);
                return;
            }
            // A download already in flight gets this callback added instead of a second request.
            if (bekleyen.TryGetValue(adres, out var liste)) { liste.Add(geri); return; }
            bekleyen[adres] = new List<Action<Texture2D>> { geri };
            StartCoroutine(Indir(adres));
        }

        System.Collections.IEnumerator Indir(string adres)
        {
            Texture2D t = null;
            using (var r = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(adres))
            {
                // The request is abandoned after 10 seconds and counts as a failure.
                r.timeout = 10;
                yield return r.SendWebRequest();
                if (r.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
                {
                    t = UnityEngine.Networking.DownloadHandlerTexture.GetContent(r);
                    if (t) t.wrapMode = TextureWrapMode.Clamp;
                }
            }
            onbellek[adres] = t;
            sira.Enqueue(adres);
            // Oldest addresses are evicted first once more than 300 are cached, and their textures
            // are destroyed, so callers must not hold on to a texture long after receiving it.
            while (sira.Count > 300)
            {
                string eski = sira.Dequeue();
                if (onbellek.TryGetValue(eski, out var et) && et) Destroy(et);
                onbellek.Remove(eski);
            }
            // The waiting list is removed before callbacks run; on failure the callbacks are
            // dropped without being called.
            if (bekleyen.TryGetValue(adres, out var cbk))
            {
                bekleyen.Remove(adres);
                // Hata fırlatan bir geri-çağrı diğerlerini yarıda kesmesin.
                if (t) foreach (var c in cbk) { try { c(t); } catch (Exception hata) { Debug.LogWarning(hata); } }
            }
        }
    }

    // ══════════════════════════════════════════════
    //  RESET KIYAMETİ
    //  60 sn'lik geri sayım. Yeni reset → geri sayım 60'a döner.
    //  Geri sayım bitince Seviye 1'e dönülür.
    //  Kalkan: geri sayım varken durdurur; yoksa stoklanır (en çok 9)
    //  ve SONRAKİ reseti karşılar.
    // ══════════════════════════════════════════════
    public class ResetKiyameti : MonoBehaviour
    {
        /// <summary>
        /// Last instance whose Awake ran; other code reaches the countdown through it.
        /// </summary>
        public static ResetKiyameti I;
        public const float SURE = 60f;

        Transform kalkanGorunus;
        Light sirenIsik;

        public float Kalan { get; private set; }
        /// <summary>
        /// The countdown is running exactly while time remains above zero.
        /// </summary>
        public bool Aktif => Kalan > 0;
        public int KalkanStok { get; private set; }

        void Awake()
        {
            I = this;
        }

        void Start()
        {
            // Sahnede her zaman hazır duran siren ışığı — tüm stadı kırmızıya boğar
            var go = new GameObject("SirenIsik");
            go.transform.SetParent(transform, false);
            sirenIsik = go.AddComponent<Light>();
            sirenIsik.type = LightType.Directional;
            sirenIsik.color = new Color(1f, 0.1f, 0.08f);
            sirenIsik.intensity = 0f;
            sirenIsik.shadows = LightShadows.None;
            go.transform.rotation = Quaternion.Euler(60f, 0, 0);
        }

        /// <summary>
        /// A stocked shield absorbs the reset even while a countdown is already running, and the
        /// countdown stays as it was.
        /// </summary>
        public void Reset(Izleyici kisi)
        {
            if (KalkanStok > 0)    // kalkan varsa reset etkisiz, bir stok harcanır
            {
                KalkanStok--;
                HUD.I?.Mesaj("KALKAN KORUDU!", "RESET ENGELLENDİ", new Color(0.3f, 0.85f, 1f), 1.6f);
                Ses.Cal("kalkan", Vector3.zero, 1f, 1f);
                return;
            }
            // A new reset always restarts from the full 60 seconds; only the headline tells a
            // first reset from a renewal.
            bool ilk = !Aktif;
            Kalan = SURE;
            HUD.I?.Mesaj(ilk ? "RESET KIYAMETİ!" : "RESET YENİLENDİ!",
                (kisi.ad.Length > 0 ? "@" + kisi.Kisa + " · " : "") + "60 SN İÇİNDE KALKAN YOKSA SEVİYE 1", new Color(1f, 0.2f, 0.15f), 2.2f);
            Ses.Cal("seviye", Vector3.zero, 0.8f, 0.75f);  // alçak siren
            if (Stadyum.I) Stadyum.I.Cosku(0.8f);
        }

        /// <summary>
        /// During a countdown a shield only stops it and is not stocked; otherwise it adds one to
        /// the stock.
        /// </summary>
        public void Kalkan(Izleyici kisi)
        {
            if (Aktif)
            {
                Kalan = 0f;     // geri sayımı durdur, sıfırlama olmaz
                HUD.I?.Mesaj("KALKAN!", "RESET DURDURULDU", new Color(0.3f, 0.85f, 1f), 1.6f);
            }
            else
            {
                // The stock never goes above 9; extra shields are lost.
                KalkanStok = Mathf.Min(KalkanStok + 1, 9);
                HUD.I?.Mesaj("KALKAN +1", "SONRAKİ RESETİ KARŞILAR", new Color(0.3f, 0.85f, 1f), 1.4f);
            }
            Ses.Cal("kalkan", Vector3.zero, 1f, 1f);
        }

        /// <summary>
        /// Stops the countdown silently, with no message, sound or level change.
        /// </summary>
        public void Iptal()
        {
            Kalan = 0f;
        }

        void Update()
        {
            if (Aktif)
            {
                Kalan -= Time.deltaTime;
                // The sine is clipped at zero, so the red light pulses on about half of each cycle
                // of roughly 1.05 s, peaking at 0.9.
                sirenIsik.intensity = Mathf.Max(0f, Mathf.Sin(Time.time * 6f)) * 0.9f;
                if (Kalan <= 0)
                {
                    Kalan = 0f;
                    sirenIsik.intensity = 0f;
                    HUD.I?.Mesaj("RESET!", "SEVİYE 1'E DÖNDÜN", new Color(1f, 0.2f, 0.15f), 2.2f);
                    Ses.Cal("patlama", Vector3.zero, 0.6f, 1f);
                    // Expiry restarts the game at level 1; the guard skips this when no
                    // GameManager exists.
                    if (GameManager.I) GameManager.I.SeviyeBasla(1);
                }
            }
            else
            {
                sirenIsik.intensity = 0f;
            }

            // Kalkan halkası — sahnedeki kahramanın başında; geri sayım varken de görünür
            var p = PlayerController.I;
            // The ring shows while a shield is stocked and a player exists; it is built once and
            // then only toggled and moved.
            if (KalkanStok > 0 && p != null)
            {
                if (kalkanGorunus == null) kalkanGorunus = KalkanKur();
                kalkanGorunus.gameObject.SetActive(true);
                kalkanGorunus.position = p.Merkez + Vector3.up * 0.1f;
                kalkanGorunus.Rotate(0f, 160f * Time.deltaTime, 0f);
            }
            else if (kalkanGorunus) kalkanGorunus.gameObject.SetActive(false);
        }

        // Kalkan halkası — 3 açılı ışıklı çember
        Transform KalkanKur()
        {
            // The ring root is not parented to this object, so it sits at the scene root and is
            // positioned each frame in Update.
            Transform kok = new GameObject("KalkanHalkasi").transform;
            Material parilti = Malzeme.Isikli("Kalkan", new Color(0.4f, 0.85f, 1f), new Color(0.3f, 0.75f, 1f) * 2.2f);
            for (int k = 0; k < 3; k++)
            {
                Transform halka = new GameObject("Halka").transform;
                halka.SetParent(kok, false);
                // The three rings tilt 70°, 15° and -40° and are turned 0°, 60° and 120° around
                // the vertical axis.
                halka.localRotation = Quaternion.Euler(70 - k * 55, k * 60, 0f);
                for (int i = 0; i < 36; i++)
                {
                    // There are 36 spheres per ring, 10° apart, on a circle of radius 1.05, with
                    // shadows turned off.
                    float a = i / 36f * Mathf.PI * 2f;
                    Malzeme.Sekil(PrimitiveType.Sphere, "n", halka, new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * 1.05f,
                        Vector3.one * 0.025f, parilti, false).GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
            return kok;
        }
    }
}
