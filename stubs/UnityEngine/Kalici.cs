// Stand-in for the Unity engine's PlayerPrefs, JsonUtility and Resources (not the engine's code).
// PlayerPrefs persist as a JSON file in persistentDataPath; Resources reads the Resources/ folder
// copied next to the program: a GameObject from a JSON bone tree, AnimationClips from a JSON list,
// AudioClips from WAV files and textures from PNG files. Anything else is not there (null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> degerler;
        static string yuklenenYol;
        static string Yol => Path.Combine(Application.persistentDataPath, "oyuncu-tercihleri.json");

        static Dictionary<string, JsonElement> D
        {
            get
            {
                if (degerler == null || yuklenenYol != Yol)
                {
                    yuklenenYol = Yol;
                    try { degerler = File.Exists(Yol) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Yol)) : null; }
                    catch (Exception) { degerler = null; }
                    degerler ??= new Dictionary<string, JsonElement>();
                }
                return degerler;
            }
        }

        static void Koy(string k, object v) { D[k] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetInt(string k, int v) => Koy(k, v);
        public static void SetString(string k, string v) => Koy(k, v);
        public static int GetInt(string k, int v = 0) => D.TryGetValue(k, out var e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : v;
        public static string GetString(string k, string v = "") => D.TryGetValue(k, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : v;
        public static void Save()
        {
            if (degerler == null) return;
            try { File.WriteAllText(yuklenenYol, JsonSerializer.Serialize(degerler)); }
            catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: " + e.Message); }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions ayar = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };
        static readonly JsonSerializerOptions guzel = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true, WriteIndented = true };
        public static string ToJson(object o, bool guzelYaz) => o == null ? "" : JsonSerializer.Serialize(o, o.GetType(), guzelYaz ? guzel : ayar);
        public static T FromJson<T>(string json) => string.IsNullOrWhiteSpace(json) ? default : JsonSerializer.Deserialize<T>(json, ayar);
    }

    public static class Resources
    {
        static readonly Dictionary<string, object> onbellek = new Dictionary<string, object>();
        static string Kok => Path.Combine(AppContext.BaseDirectory, "Resources");

        static string Dosya(string yol, params string[] uzantilar)
        {
            foreach (var u in uzantilar)
            {
                var p = Path.Combine(Kok, yol + u);
                if (File.Exists(p)) return p;
            }
            return null;
        }

        public static T Load<T>(string yol) where T : Object => LoadAll<T>(yol).FirstOrDefault();

        public static T[] LoadAll<T>(string yol) where T : Object
        {
            string anahtar = typeof(T).Name + ":" + yol;
            if (!onbellek.TryGetValue(anahtar, out var v)) onbellek[anahtar] = v = Oku(typeof(T), yol);
            return ((Object[])v).OfType<T>().Where(o => o).ToArray();
        }

        static Object[] Oku(Type tur, string yol)
        {
            string p;
            if (tur == typeof(GameObject) && (p = Dosya(yol, ".json")) != null)
                return new Object[] { Agac(JsonNode.Parse(File.ReadAllText(p))) };
            if (tur == typeof(AnimationClip) && (p = Dosya(yol, ".json")) != null)
                return JsonNode.Parse(File.ReadAllText(p))["klipler"].AsArray()
                    .Select(k => (Object)new AnimationClip { name = (string)k["ad"], length = (float)k["uzunluk"] }).ToArray();
            if (tur == typeof(AudioClip) && (p = Dosya(yol, ".wav")) != null)
                return new Object[] { AudioClip.WavOku(Path.GetFileName(yol), File.ReadAllBytes(p)) };
            if (tur == typeof(Texture2D) && (p = Dosya(yol, ".png", ".jpg")) != null)
            {
                var t = new Texture2D(2, 2) { name = Path.GetFileName(yol) };
                t.LoadImage(File.ReadAllBytes(p));
                return new Object[] { t };
            }
            return new Object[0];
        }

        /// <summary>A bone tree: {"ad", "konum": [x, y, z], "bilesenler": [type names], "cocuklar": [...]}.</summary>
        static GameObject Agac(JsonNode n)
        {
            var go = new GameObject((string)n["ad"], true);
            if (n["konum"] is JsonArray k) go.transform.localPosition = new Vector3((float)k[0], (float)k[1], (float)k[2]);
            if (n["bilesenler"] is JsonArray b)
                foreach (var ad in b) go.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + (string)ad, true));
            if (n["cocuklar"] is JsonArray c)
                foreach (var cn in c)
                {
                    var cocuk = Agac(cn);
                    cocuk.transform.ust = go.transform;
                    go.transform.cocuklar.Add(cocuk.transform);
                }
            return go;
        }

        public static T GetBuiltinResource<T>(string ad) where T : Object
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = Path.GetFileNameWithoutExtension(ad);
            return o;
        }
    }
}
