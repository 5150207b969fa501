// Stand-in for the Unity engine's UnityWebRequest (not the engine's code): a sent request is handed
// on to a shared HttpClient in a background task; its operation is done when the answer, the
// timeout or a connection error arrives. A 4xx/5xx answer is a ProtocolError that keeps its body;
// a texture download is decoded when it arrives and becomes a Texture2D on the main thread.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient istemci = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly string adres;
        readonly CancellationTokenSource iptal = new CancellationTokenSource();
        UnityWebRequestAsyncOperation islem;
        volatile bool bitti, atildi;

        internal UnityWebRequest(string url, DownloadHandler indirici) { adres = url; downloadHandler = indirici; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; }
        /// <summary>The HTTP status, 0 while no answer has arrived.</summary>
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        internal bool Bitti => bitti;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (islem != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            islem = new UnityWebRequestAsyncOperation(this);
            if (timeout > 0) iptal.CancelAfter(TimeSpan.FromSeconds(timeout));
            Task.Run(Gonder);
            return islem;
        }

        async Task Gonder()
        {
            try
            {
                using var cevap = await istemci.GetAsync(adres, iptal.Token);
                responseCode = (long)cevap.StatusCode;
                downloadHandler.veri = await cevap.Content.ReadAsByteArrayAsync(iptal.Token);
                if (responseCode >= 400)
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + responseCode + " " + cevap.ReasonPhrase;
                }
                else
                {
                    error = downloadHandler.Isle();
                    result = error == null ? Result.Success : Result.DataProcessingError;
                }
            }
            catch (Exception e)
            {
                responseCode = 0;
                downloadHandler.veri = null;
                result = Result.ConnectionError;
                error = e is OperationCanceledException ? (atildi ? "Request aborted" : "Request timeout") : "Cannot connect to destination host";
            }
            bitti = true;
        }

        /// <summary>Aborts a request still on its way.</summary>
        public void Dispose()
        {
            atildi = true;
            if (!bitti) iptal.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest istek;
        internal UnityWebRequestAsyncOperation(UnityWebRequest r) { istek = r; }
        public override bool isDone => istek.Bitti;
    }

    public class DownloadHandler
    {
        internal byte[] veri;
        internal DownloadHandler() { }
        /// <summary>The body as UTF-8, empty when nothing arrived.</summary>
        public string text => veri == null || veri.Length == 0 ? "" : Encoding.UTF8.GetString(veri);
        /// <summary>Works on a body that arrived (on the request's task); gives an error or null.</summary>
        internal virtual string Isle() => null;
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Color32[] pikseller;
        int genislik, yukseklik;
        Texture2D doku;

        internal DownloadHandlerTexture() { }
        internal override string Isle() => Texture2D.Coz(veri, out pikseller, out genislik, out yukseklik) ? null : "Failed to decode the downloaded image";

        /// <summary>Made on first use, so the Texture2D is created on the main thread.</summary>
        public Texture2D texture
        {
            get
            {
                if (doku is null && pikseller != null) doku = Texture2D.Pikselden(pikseller, genislik, yukseklik);
                return doku;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
