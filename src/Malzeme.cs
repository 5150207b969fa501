/*
 * Builds, tints and caches materials, cube meshes and primitive objects for building scenes.
 * Material templates are loaded from Resources and copied before tinting, with a plain URP Lit
 * material as the fallback. Each cache entry is reused only while the Unity object still exists,
 * because a destroyed object tests false. Sekil makes a primitive and removes its collider. For
 * cubes it swaps in a Kup mesh sized from the object's world scale, so textures tile per world
 * metre rather than stretching.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObneRex
{
    /// <summary>
    /// Malzeme, model ve mesh yardımcıları.
    /// Varlıklar Resources altında aranır; bulunamazsa düz renkli URP Lit malzemesi kullanılır.
    /// </summary>
    public static class Malzeme
    {
        private static readonly Dictionary<string, Material> onbellek
            = new Dictionary<string, Material>();
        /// <summary>
        /// Keys are the quantised cube dimensions packed into one long by Kup.
        /// </summary>
        private static readonly Dictionary<long, Mesh> kupler
            = new Dictionary<long, Mesh>();
        private static Material parcacik, duman;

        /// <summary>Sahnenin kendi kurduğu veya düz URP Lit malzemesi (yedek).</summary>
        public static Material Al(string ad, Color renk,
                                  float parlaklik = 0.35f, float metal = 0f)
        {
            // The same name, colour, smoothness and metallic value return one shared instance, so
            // changing a returned material changes it for every caller.
            string anahtar = ad + "|" + ColorUtility.ToHtmlStringRGBA(renk) + "|"
                             + parlaklik + "|" + metal;
            // Unity's bool conversion is false for a destroyed material, so such an entry is
            // rebuilt instead of being returned.
            if (onbellek.TryGetValue(anahtar, out Material yedek) && yedek)
                return yedek;

            Material kaynak = Resources.Load<Material>("Malzeme/LitIsikli");
            // The template is copied so that tinting never alters the asset in Resources.
            yedek = kaynak
                 ? new Material(kaynak)
                 : new Material(Shader.Find("Universal Render Pipeline/Lit"));
            yedek.name = ad;
            yedek.SetColor("_BaseColor", renk);
            yedek.SetFloat("_Smoothness", parlaklik);
            yedek.SetFloat("_Metallic", metal);
            // Emission is switched on but black, so plain materials do not glow.
            yedek.EnableKeyword("_EMISSION");
            yedek.SetColor("_EmissionColor", Color.black);
            onbellek[anahtar] = yedek;
            return yedek;
        }

        /// <summary>Işıklı malzeme — <c>_EmissionColor</c> verilen ışık rengiyle kurulur,
        /// emisyon gerçek zamanlı açılır.</summary>
        public static Material Isikli(string ad, Color renk, Color isik)
        {
            // The light colour is rounded to two decimals, so 0.501 and 0.499 both give "0.50" and
            // share one material. Alpha is left out of the key.
            string anahtar = "I|" + ad + "|" + ColorUtility.ToHtmlStringRGBA(renk)
                             + "|" + isik.r.ToString("0.00") + ","
                                   + isik.g.ToString("0.00") + ","
                                   + isik.b.ToString("0.00");
            if (onbellek.TryGetValue(anahtar, out Material yedek) && yedek)
                return yedek;
            // This copies the shared Al instance, so setting emission here does not make other Al
            // users glow.
            Material m = new Material(Al(ad, renk, 0.35f, 0f));
            onbellek[anahtar] = m;
            m.EnableKeyword("_EMISSION");
            m.globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
            m.SetColor("_EmissionColor", isik);
            return m;
        }

        /// <summary>Dokulu malzeme — ölçek tekrar sayısı dünya metresiyle aynı olacak şekilde ayarlanır.</summary>
        public static Material Doku(string ad, Color renk, float metre = 2f, float puruz = 1f)
        {
            string anahtar = "D|" + ad + "|" + ColorUtility.ToHtmlStringRGBA(renk) + "|" + metre + "|" + puruz;
            if (onbellek.TryGetValue(anahtar, out Material yedek) && yedek) return yedek;

            Material dokulu = Resources.Load<Material>($"Malzeme/PH_{ad}");
            // Without a PH_ template, Al is returned with smoothness 0.4, ignoring metre and
            // puruz. Nothing is stored under the D key, so the load is tried again on every call.
            if (!dokulu) return Al(ad, renk, 0.4f, 0f);

            var m = new Material(dokulu);
            m.name = "PH_" + ad;
            m.SetColor("_BaseColor", renk);
            m.SetFloat("_Smoothness", puruz);
            // The tiling is 1/metre, so metre = 2 gives 0.5. Since Kup UVs run in metres, the
            // texture repeats once every 2 m.
            m.SetTextureScale("_BaseMap", Vector2.one / metre);
            onbellek[anahtar] = m;
            return m;
        }

        /// <summary>Model örneği. Malzeme: verilen malzeme, yoksa M_ önekli malzeme, yoksa modelin kendisininki.</summary>
        public static GameObject Model(string ad, Transform ust, Vector3 konum, float olcek,
                                       Material mat = null)
        {
            GameObject kaynak = Resources.Load<GameObject>($"Model/{ad}");
            // Callers must handle null when no model of that name exists.
            if (!kaynak) return null;
            // worldPositionStays is false, so konum and olcek are taken as local to ust.
            GameObject ornek = Object.Instantiate(kaynak, ust, false);
            ornek.name = ad;
            ornek.transform.localPosition = konum;
            ornek.transform.localScale = Vector3.one * olcek;
            if (!mat) mat = Resources.Load<Material>($"Malzeme/M_{ad}");
            if (mat)
                foreach (var rend in ornek.GetComponentsInChildren<Renderer>())
                    rend.sharedMaterial = mat;
            return ornek;
        }

        /// <summary>Birim küp mesh'i — UV'ler verilen boyuta göre ölçeklenir, doku gerilmez. Boyut başına önbelleklenir.</summary>
        public static Mesh Kup(Vector3 o)
        {
            // Each size is quantised to 5 cm steps and clamped to 1..60000 steps. For example,
            // 1.23 gives round(24.6) = 25, which is 1.25 m, and 0 gives 1, which is 0.05 m.
            int x = Mathf.Clamp(Mathf.RoundToInt(Mathf.Abs(o.x) * 20f), 1, 60000);
            int y = Mathf.Clamp(Mathf.RoundToInt(Mathf.Abs(o.y) * 20f), 1, 60000);
            int z = Mathf.Clamp(Mathf.RoundToInt(Mathf.Abs(o.z) * 20f), 1, 60000);
            // y is at most 60000, which fits in 16 bits, so the x, y and z fields do not overlap
            // in the key.
            long anahtar = ((long)x << 32) | ((long)y << 16) | (long)z;
            if (kupler.TryGetValue(anahtar, out Mesh mesh) && mesh) return mesh;
            // These sizes are used only as UV extents. The vertices always span a unit cube of
            // ±0.5, and the transform scale supplies the real size.
            float lx = x / 20f, ly = y / 20f, lz = z / 20f;
            var v = new List<Vector3>(); var n = new List<Vector3>();
            var uv = new List<Vector2>(); var tr = new List<int>();
            // Adds one quad centred at nrm × 0.5 and spanned by u and w, with UVs running from 0
            // to us and ws.
            void Yuz(Vector3 nrm, Vector3 u, Vector3 w, float us, float ws)
            {
                int t = v.Count; Vector3 m = nrm * 0.5f;
                v.Add(m - u * 0.5f - w * 0.5f); v.Add(m + u * 0.5f - w * 0.5f);
                v.Add(m + u * 0.5f + w * 0.5f); v.Add(m - u * 0.5f + w * 0.5f);
                for (int i = 0; i < 4; i++) n.Add(nrm);
                uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(us, 0));
                uv.Add(new Vector2(us, ws)); uv.Add(new Vector2(0, ws));
                tr.Add(t); tr.Add(t + 1); tr.Add(t + 2); tr.Add(t); tr.Add(t + 2); tr.Add(t + 3);
            }
            // Each face takes the two dimensions lying in its plane, so the top face uses x and z
            // and the front face uses x and y.
            Yuz(Vector3.up, Vector3.right, Vector3.back, lx, lz);
            Yuz(Vector3.down, Vector3.right, Vector3.forward, lx, lz);
            Yuz(Vector3.forward, Vector3.right, Vector3.up, lx, ly);
            Yuz(Vector3.back, Vector3.left, Vector3.up, lx, ly);
            Yuz(Vector3.right, Vector3.back, Vector3.up, lz, ly);
            Yuz(Vector3.left, Vector3.forward, Vector3.up, lz, ly);
            mesh = new Mesh { name = "Kup" };
            mesh.SetVertices(v); mesh.SetNormals(n); mesh.SetUVs(0, uv); mesh.SetTriangles(tr, 0);
            // Tangents are computed after the UVs and normals exist, because they depend on both.
            mesh.RecalculateTangents(); mesh.RecalculateBounds();
            kupler[anahtar] = mesh;
            return mesh;
        }

        /// <summary>Parçacık malzemesi (Malzeme/Parcacik); yoksa URP Particles/Unlit.</summary>
        public static Material Parcacik => parcacik
            ? parcacik
            : (parcacik = Resources.Load<Material>("Malzeme/Parcacik") ??
                          new Material(Shader.Find("Universal Render Pipeline/Particles/Unlit")));

        /// <summary>Duman malzemesi (Malzeme/Duman); yoksa parçacık malzemesi.</summary>
        public static Material Duman => duman
            ? duman
            : (duman = Resources.Load<Material>("Malzeme/Duman") ?? Parcacik);

        /// <summary>Çarpıştırıcıyı kapatıp yok eder (oyunda Destroy, editörde DestroyImmediate).</summary>
        public static void CarpismaSil(Collider c)
        {
            if (!c) return;
            // The collider is disabled first because Destroy only takes effect at the end of the
            // frame.
            c.enabled = false;
            // Outside play mode, DestroyImmediate is used because Destroy is not allowed there.
            if (Application.isPlaying) Object.Destroy(c);
            else Object.DestroyImmediate(c);
        }

        /// <summary>İlkel geometri: küp/küre/kapsül/silindir. İstenmedikçe çarpıştırıcısı kaldırılır.</summary>
        public static GameObject Sekil(PrimitiveType tur, string ad,
                                       Transform ust, Vector3 konum, Vector3 olcek,
                                       Material mat, bool carpisma = false)
        {
            GameObject g = GameObject.CreatePrimitive(tur);
            g.name = ad;
            if (!carpisma) CarpismaSil(g.GetComponent<Collider>());
            g.transform.SetParent(ust, false);
            g.transform.localPosition = konum;
            g.transform.localScale = olcek;
            if (tur == PrimitiveType.Cube) // dünya boyutuna göre UV'li küp mesh'i
                g.GetComponent<MeshFilter>().sharedMesh = Kup(g.transform.lossyScale);
            g.GetComponent<MeshRenderer>().sharedMaterial = mat;
            return g;
        }
    }
}
