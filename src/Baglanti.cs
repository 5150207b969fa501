/*
 * Validates a game code with the server over HTTP, then keeps a WebSocket to the server open on a
 * background task and turns its messages into game events. The background task never touches Unity
 * objects. It hands each complete text message to gelen and each close code to kapanis, and Update
 * drains both queues on the main thread, passing messages to Isle. KodAyarla handles every code
 * change: it cancels the running socket loop through Durdur and restarts Akis, which calls Baglan
 * only after the server accepts the code. A separate request compares the server's published
 * version with OyunAdi.SURUM.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace ObneRex
{
    public class Baglanti : MonoBehaviour
    {
        public static Baglanti I;
        static string sunucu;

        public string DurumMetni { get; private set; } = "";
        public bool Bagli { get; private set; }
        public string Kullanici { get; private set; } = "";
        /// <summary>
        /// True both when no code is set and when the server has marked the code as a demo code.
        /// </summary>
        public bool Deneme => kod.Length == 0 || demoKod;
        public bool Hazir => hazir;

        readonly ConcurrentQueue<string> gelen = new();
        readonly ConcurrentQueue<int> kapanis = new();
        CancellationTokenSource iptal;
        volatile ClientWebSocket ws;
        Coroutine akis;
        bool hazir;
        bool demoKod;
        string kod = "";

        public string Kod => kod;

        public static string Sunucu
        {
            get
            {
                // Resolved once and cached. A "-sunucu" command-line argument overrides the
                // default, and the trailing slash is trimmed so paths such as "/durum" can be
                // appended directly.
                if (sunucu == null) sunucu = (OtoDeneme.Arg("-sunucu") ?? "https://canli.example").TrimEnd('/');
                return sunucu;
            }
        }

        /// <summary>
        /// Normalizes input by uppercasing it and keeping only ASCII letters and digits, treating
        /// null as empty. Dashes are inserted only when exactly ten characters remain: "ks
        /// ab12-cd34" becomes "KSAB12CD34" and then "KS-AB12-CD34". A code of any other length
        /// comes back without dashes, so it cannot pass the "KS-"/"TO-" prefix test in Akis.
        /// </summary>
        public static string KodDuzelt(string k)
        {
            var sb = new StringBuilder();
            foreach (var c in (k ?? "").ToUpperInvariant())
                if (char.IsLetterOrDigit(c) && c < 128) sb.Append(c);
            var s = sb.ToString();
            if (s.Length != 10) return s;
            return s.Substring(0, 2) + "-" + s.Substring(2, 4) + "-" + s.Substring(6);
        }

        void Awake()
        {
            I = this;
            // A "-kod" command-line argument takes precedence over the code saved in PlayerPrefs.
            kod = KodDuzelt(OtoDeneme.Arg("-kod") ?? PlayerPrefs.GetString("kod", ""));
        }

        void Start()
        {
            // Any of these capture arguments skips the code check, the socket and the version
            // request entirely.
            if (OtoDeneme.Arg("-otokare") != null || OtoDeneme.Arg("-seviyekare") != null || OtoDeneme.Arg("-panokare") != null)
            {
                DurumMetni = "Deneme";
                return;
            }
            // KodAyarla rewrites the saved code and starts Akis, so startup follows the same path
            // as a code entered later.
            KodAyarla(kod);
            StartCoroutine(SurumSor());
        }

        public static string ResimAdresi(string avatar)
            => string.IsNullOrEmpty(avatar) ? "" : Sunucu + "/img?u=" + Uri.EscapeDataString(avatar);

        public string YeniSurum { get; private set; }

        IEnumerator SurumSor()
        {
            using var r = UnityWebRequest.Get(Sunucu + "/indir/kaos/surum.json");
            r.timeout = 10;
            yield return r.SendWebRequest();
            if (r.result != UnityWebRequest.Result.Success) yield break;
            var s = MiniJson.Nesne(r.downloadHandler.text);
            if (s == null || !MiniJson.Bool(s, "ok")) yield break;
            var v = MiniJson.Metin(s, "surum");
            // YeniSurum stays null unless the reply succeeds, has ok set to true, and carries a
            // version strictly higher than the running one.
            if (Surum(v) > Surum(OyunAdi.SURUM)) YeniSurum = v;
        }

        /// <summary>
        /// Packs the first three dot-separated parts into one comparable number, weighting each by
        /// 1000 and capping it at 999. For example, "1.2.3" gives 1002003 and "1.10" gives 1010000.
        /// Missing or non-numeric parts count as 0, and parts after the third are ignored.
        /// </summary>
        static long Surum(string s)
        {
            long d = 0;
            var p = (s ?? "").Split('.');
            for (int i = 0; i < 3; i++)
            {
                long n = 0;
                if (i < p.Length) long.TryParse(p[i], out n);
                d = d * 1000 + Math.Min(999, n);
            }
            return d;
        }

        void OnDestroy() => Durdur();
        void OnApplicationQuit() => Durdur();

        public void KodAyarla(string k)
        {
            kod = KodDuzelt(k);
            // Saved immediately so the normalized code survives a restart.
            PlayerPrefs.SetString("kod", kod);
            PlayerPrefs.Save();
            // The old socket loop must be cancelled here; otherwise it would keep running next to
            // the one a new Akis starts through Baglan.
            Durdur();
            Bagli = false;
            demoKod = false;
            Kullanici = "";
            // Stopping the previous Akis keeps an earlier check, possibly still retrying, from
            // overwriting the state for the new code.
            if (akis != null) StopCoroutine(akis);
            akis = StartCoroutine(Akis());
        }

        void Durdur()
        {
            // Cancelling ends the background loop's pending receive or delay. Any exception from
            // Cancel is ignored, so OnDestroy and OnApplicationQuit cannot throw here.
            try { iptal?.Cancel(); } catch (Exception) { }
            iptal = null;
            ws = null;
        }

        IEnumerator Akis()
        {

            // With an empty code the game stays in demo mode and opens no connection.
            if (kod.Length == 0)
            {
                DurumMetni = "DEMO · kod girilmedi (≡ menüsünden gir)";
                yield break;
            }
            if (!kod.StartsWith("KS-") && !kod.StartsWith("TO-"))
            {
                DurumMetni = "Oyun kodu KS- ile başlar";
                yield break;
            }
            DurumMetni = "Kod denetleniyor…";
            Dictionary<string, object> d;
            // Retries every 10 real-time seconds while the request fails at the network level
            // (responseCode 0), the server answers 500 or above, or the body does not parse. A 4xx
            // answer with a JSON body ends the loop and is treated as a verdict on the code.
            while (true)
            {
                d = null;
                bool sunucuda;
                using (var r = UnityWebRequest.Get(Sunucu + "/durum?kod=" + Uri.EscapeDataString(kod)
                                                   + "&oyun=kaos&cihaz=" + Cihaz + "&surum=1.0.16"))
                {
                    r.timeout = 10;
                    yield return r.SendWebRequest();
                    sunucuda = r.responseCode > 0 && r.responseCode < 500;
                    if (sunucuda) d = MiniJson.Nesne(r.downloadHandler.text);
                }
                if (sunucuda && d != null) break;
                DurumMetni = "İnternet bağlantısı yok, yeniden deneniyor…";
                yield return new WaitForSecondsRealtime(10);
            }
            if (d != null && MiniJson.Bool(d, "ok"))
            {
                demoKod = MiniJson.Bool(d, "demo");
                Kullanici = MiniJson.Metin(d, "kullanici");
                DurumMetni = demoKod ? "Deneme kodu" : Kullanici.Length > 0 ? "@" + Kullanici + " · bağlanıyor…" : "Kod geçerli ✓";
                // Only a code the server accepts opens the WebSocket.
                Baglan();
            }
            else
            {
                // The server's own message is preferred over the generic text.
                var m = MiniJson.Metin(d, "mesaj");
                DurumMetni = m.Length > 0 ? m : "Oyun kodu geçersiz";
            }
        }

        static string cihaz;
        /// <summary>
        /// Device id: the SHA-256 of a prefixed SystemInfo.deviceUniqueIdentifier, keeping the
        /// first 16 bytes as 32 lowercase hex characters, computed once per run.
        /// </summary>
        static string Cihaz
        {
            get
            {
                if (cihaz == null)
                    using (var sha = SHA256.Create())
                    {
                        var b = sha.ComputeHash(Encoding.UTF8.GetBytes("ks-cihaz|" + SystemInfo.deviceUniqueIdentifier));
                        var sb = new StringBuilder();
                        for (int i = 0; i < 16; i++) sb.Append(b[i].ToString("x2"));
                        cihaz = sb.ToString();
                    }
                return cihaz;
            }
        }

        void Baglan()
        {
            iptal = new CancellationTokenSource();
            var tok = iptal.Token;
            var b = Sunucu;
            var url = (b.StartsWith("https://") ? "wss://" + b.Substring(8) : "ws://" + b.Substring(7))
                      + "/ws?kod=" + Uri.EscapeDataString(kod) + "&cihaz=" + Cihaz
                      + "&oyun=kaos&surum=1.0.16";

            Task.Run(async () =>
            {
                // Reconnect delay in milliseconds. It doubles after each attempt up to 15000,
                // giving 1, 2, 4, 8, 15, 15 seconds across repeated failures, and drops back to
                // 1000 once a connection succeeds.
                int bekle = 1000;
                while (!tok.IsCancellationRequested)
                {
                    int kk = 0;
                    try
                    {
                        using var w = new ClientWebSocket();
                        await w.ConnectAsync(new Uri(url), tok);
                        bekle = 1000;
                        // Published so HazirGonder can send on the live socket from the main
                        // thread.
                        ws = w;
                        // A hazir signal given before this connection is repeated on every
                        // reconnect.
                        if (hazir) await Gonder(w, "{\"type\":\"hazir\"}", tok);
                        // Frames are gathered in the MemoryStream until EndOfMessage, so a message
                        // larger than the 64 KB buffer is still delivered whole.
                        var t = new byte[65536];
                        var ms = new System.IO.MemoryStream();
                        while (w.State == WebSocketState.Open && !tok.IsCancellationRequested)
                        {
                            var r = await w.ReceiveAsync(new ArraySegment<byte>(t), tok);
                            if (r.MessageType == WebSocketMessageType.Close) break;
                            ms.Write(t, 0, r.Count);
                            if (r.EndOfMessage) { gelen.Enqueue(Encoding.UTF8.GetString(ms.ToArray())); ms.SetLength(0); }
                        }
                        // kk stays 0 when the connection failed or ended without a close status,
                        // and that 0 is what gets queued.
                        if (w.CloseStatus.HasValue) kk = (int)w.CloseStatus.Value;
                        ws = null;
                    }
                    catch (Exception) { ws = null; }
                    // Cancellation by Durdur exits without reporting a close code.
                    if (tok.IsCancellationRequested) break;
                    kapanis.Enqueue(kk);
                    // 4001 stops reconnecting for good, and Update then runs DurumSor.
                    if (kk == 4001) break;
                    // 4002 waits a fixed 30 seconds instead of the backoff. A cancelled delay
                    // throws; the exception is caught, and the loop condition then ends the task.
                    try { await Task.Delay(kk == 4002 ? 30000 : bekle, tok); } catch (Exception) { }
                    bekle = Math.Min(bekle * 2, 15000);
                }
            }, tok);
        }

        /// <summary>
        /// Send failures are swallowed, so neither the receive loop nor HazirGonder fails on a
        /// closed socket.
        /// </summary>
        static async Task Gonder(ClientWebSocket w, string m, CancellationToken tok)
        {
            try { await w.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(m)), WebSocketMessageType.Text, true, tok); }
            catch (Exception) { }
        }

        public void HazirGonder()
        {
            // The flag is set first so that a socket connecting later still sends hazir from
            // Baglan.
            hazir = true;
            // ws is copied once because the background task can set it to null at any moment.
            var w = ws;
            if (w != null && w.State == WebSocketState.Open)
                _ = Task.Run(() => Gonder(w, "{\"type\":\"hazir\"}", CancellationToken.None));
        }

        void Update()
        {
            // At most 60 messages are handled per frame to bound the work; the rest wait for later
            // frames. A message that throws is logged and does not stop the others.
            for (int i = 0; i < 60 && gelen.TryDequeue(out var m); i++)
                try { Isle(m); }
                catch (Exception e) { Debug.LogWarning("mesaj " + e.Message); }

            while (kapanis.TryDequeue(out var k))
            {
                Bagli = false;
                // 4001 is the only code that ends reconnection, so the current Akis is replaced
                // with DurumSor, which fetches a server message to show.
                if (k == 4001)
                {
                    if (akis != null) StopCoroutine(akis);
                    akis = StartCoroutine(DurumSor());
                }
                else DurumMetni = k == 4002 ? "Bu kod başka bir cihazda açık" : "Bağlantı koptu, yeniden deneniyor…";
            }

            // The demo driver runs only without a code, with demoIzleyici enabled, and after
            // HazirGonder has been called.
            if (kod.Length == 0 && GameSettings.Aktif.demoIzleyici && hazir) Demo.Kare(Time.deltaTime);
        }

        IEnumerator DurumSor()
        {
            var adres = Sunucu + "/durum?kod=" + Uri.EscapeDataString(kod) + "&oyun=kaos&surum=1.0.16";
            using var r = UnityWebRequest.Get(adres);
            r.timeout = 10;
            yield return r.SendWebRequest();
            var d = MiniJson.Nesne(r.downloadHandler.text);
            // The server's mesaj is used only when the reply parses and ok is false; otherwise the
            // fixed fallback text is shown.
            var m = (d != null && !MiniJson.Bool(d, "ok")) ? MiniJson.Metin(d, "mesaj") : "";
            DurumMetni = m.Length > 0 ? m : "Oyun kodu geçersiz ya da süresi doldu";
            Bagli = false;
        }

        /// <summary>
        /// Handles one server message on the main thread. It reads the type and the optional user
        /// object, using the user's id when the name is empty, then dispatches on the type. Unknown
        /// types are ignored.
        /// </summary>
        public void Isle(string json)
        {
            var v = MiniJson.Nesne(json);
            if (v == null) return;
            var tip = MiniJson.Metin(v, "type");
            v.TryGetValue("user", out var us);
            var u = us as Dictionary<string, object>;
            var ad = MiniJson.Metin(u, "name");
            var uid = MiniJson.Metin(u, "id");
            if (ad.Length == 0) ad = uid;
            switch (tip)
            {
                case "status":
                {
                    var m = MiniJson.Metin(v, "text");
                    var durum = MiniJson.Metin(v, "durum");
                    if (m.Length > 0) DurumMetni = m;
                    // Bagli requires ok together with a durum of "bagli" or "demo"; a missing
                    // durum also counts as connected.
                    Bagli = MiniJson.Bool(v, "ok") && (durum == "bagli" || durum == "demo" || durum.Length == 0);
                    break;
                }
                case "lisans":
                {
                    demoKod = MiniJson.Bool(v, "demo");
                    var k = MiniJson.Metin(v, "kullanici");
                    // An empty kullanici keeps the previously known user.
                    if (k.Length > 0) Kullanici = k;
                    break;
                }
                case "gift":
                {
                    // Gifts arriving before HazirGonder are dropped, not queued.
                    if (!hazir) break;
                    // The count is at least 1, and the value falls back from diamonds to coins to
                    // 0.
                    Hediyeler.Hediye(
                        new Izleyici { ad = ad, resim = ResimAdresi(MiniJson.Metin(u, "avatar")) },
                        MiniJson.Metin(v, "giftName"),
                        (long)MiniJson.Sayi(v, "giftId", 0),
                        Mathf.Max(1, (int)MiniJson.Sayi(v, "count", 1)),
                        (int)MiniJson.Sayi(v, "diamonds", MiniJson.Sayi(v, "coins", 0)));
                    break;
                }
                case "ayarlar":
                {
                    v.TryGetValue("ayarlar", out var o);
                    var a = o as Dictionary<string, object>;
                    // A missing ayarlar object or hediyeler entry passes null to SunucuAyari.
                    Hediyeler.SunucuAyari((a != null && a.TryGetValue("hediyeler", out var h)) ? h as List<object> : null, MiniJson.Metin(a, "bilinmeyenHediye"));
                    Hediyeler.EylemAyari(a);
                    // Actions are turned off only when eylemler equals "kapali" in any letter
                    // case. Any other value turns them on, and an absent key leaves the flag
                    // unchanged.
                    if (a != null && a.ContainsKey("eylemler")) Hediyeler.eylemAcik = MiniJson.Metin(a, "eylemler").ToLowerInvariant() != "kapali";
                    if (NasilOynanir.I) NasilOynanir.I.Yenile();
                    break;
                }
                case "giftlist":
                {
                    v.TryGetValue("gifts", out var o);
                    var l = o as List<object>;
                    // Entries that are not objects are skipped, and the view is refreshed even
                    // when gifts is missing.
                    if (l != null) foreach (var x in l)
                    {
                        var e = x as Dictionary<string, object>;
                        if (e != null) NasilOynanir.ResimEkle(MiniJson.Metin(e, "giftName"), MiniJson.Metin(e, "giftImage"));
                    }
                    if (NasilOynanir.I) NasilOynanir.I.Yenile();
                    break;
                }
            }
        }
    }
}
