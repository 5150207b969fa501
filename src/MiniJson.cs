/*
 * Parses JSON text by recursive descent into plain .NET values: objects become Dictionary<string,
 * object>, arrays become List<object>, numbers become double, and true, false and null map to
 * their C# values. Nesne starts Deger at index 0. Deger, Dizgi and Kelime share one index passed
 * by ref, and each moves it past what it consumed. Any failure returns the shared HATA marker,
 * which every caller passes up unchanged, so Nesne ends with null. Metin, Sayi and Bool then read
 * typed fields from a parsed object.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ObneRex
{
    /// <summary>Küçük JSON okuyucu: sunucu mesajlarını sözlüğe çevirir, bozuk metinde null döner.</summary>
    public static class MiniJson
    {
        /// <summary>
        /// Top-level object of the text, or null when the text does not start with a valid object.
        /// </summary>
        public static Dictionary<string, object> Nesne(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // The as cast turns the HATA marker, or a top-level array, string, number or literal,
            // into null, so only an object succeeds.
            int i = 0;
            // Anything after the closing brace is ignored.
            return Deger(json, ref i, 0) as Dictionary<string, object>;
        }

        /// <summary>
        /// Yields "" for a null dictionary, a missing key or a non-string value, so a missing field
        /// and an empty one look alike.
        /// </summary>
        public static string Metin(Dictionary<string, object> d, string ad)
            => d != null && ad != null && d.TryGetValue(ad, out var v) && v is string s ? s : "";

        public static double Sayi(Dictionary<string, object> d, string ad, double varsayilan)
            => d != null && ad != null && d.TryGetValue(ad, out var v) && v is double x ? x : varsayilan;

        public static bool Bool(Dictionary<string, object> d, string ad)
            => d != null && ad != null && d.TryGetValue(ad, out var v) && v is bool b && b;

        // Marker for a parse failure; it is passed up through every level.
        static readonly object HATA = new object();

        static void Bosluk(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        /// <summary>
        /// Depth counts containers: Nesne starts at 0 and each nested element adds 1, so a value
        /// sitting 65 levels down returns HATA.
        /// </summary>
        static object Deger(string s, ref int i, int derinlik)
        {
            Bosluk(s, ref i);
            // Deep nesting is rejected so hostile input cannot overflow the stack.
            if (i >= s.Length || derinlik > 64) return HATA;
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++; Bosluk(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return d; }
                while (true)
                {
                    Bosluk(s, ref i);
                    if (i >= s.Length || s[i] != '"') return HATA;
                    var ad = Dizgi(s, ref i);
                    Bosluk(s, ref i);
                    if (ad == null || i >= s.Length || s[i] != ':') return HATA;
                    i++;
                    var v = Deger(s, ref i, derinlik + 1);
                    if (v == HATA) return HATA;
                    d[ad] = v;   // a repeated key keeps the last value
                    Bosluk(s, ref i);
                    if (i >= s.Length) return HATA;
                    if (s[i] == '}') { i++; return d; }
                    // s[i++] consumes the comma; a trailing comma as in {"a":1,} then finds '}'
                    // where a quote must be, and the parse fails.
                    if (s[i++] != ',') return HATA;
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++; Bosluk(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return l; }
                while (true)
                {
                    var v = Deger(s, ref i, derinlik + 1);
                    if (v == HATA) return HATA;
                    l.Add(v);
                    Bosluk(s, ref i);
                    if (i >= s.Length) return HATA;
                    if (s[i] == ']') { i++; return l; }
                    if (s[i++] != ',') return HATA;
                }
            }
            // The cast to object lets ?? map a failed string to HATA rather than to null, which
            // would mean JSON null.
            if (c == '"') return (object)Dizgi(s, ref i) ?? HATA;
            // Kelime checks only the prefix, so the character after a literal is left for the
            // caller's comma or bracket test.
            if (Kelime(s, ref i, "true")) return true;
            if (Kelime(s, ref i, "false")) return false;
            if (Kelime(s, ref i, "null")) return null;
            // Any run of digits and +-.eE is handed to TryParse; "1.5e3" yields 1500, while an
            // empty run (as at ']' after a comma) or "1e400", which parses to infinity, yields
            // HATA.
            int bas = i;
            while (i < s.Length && ((s[i] >= '0' && s[i] <= '9') || "+-.eE".IndexOf(s[i]) >= 0)) i++;
            if (double.TryParse(s.Substring(bas, i - bas), NumberStyles.Float, CultureInfo.InvariantCulture, out double x) && !double.IsInfinity(x)) return x;
            return HATA;
        }

        static bool Kelime(string s, ref int i, string k)
        {
            // Past the end of s the ordinal comparison comes out unequal, so a truncated literal
            // such as "tru" fails without moving i.
            if (string.CompareOrdinal(s, i, k, 0, k.Length) != 0) return false;
            i += k.Length;
            return true;
        }

        // s[i] is the opening quote; returns null for an unterminated string or a bad escape.
        static string Dizgi(string s, ref int i)
        {
            var sb = new StringBuilder();
            for (i++; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') { i++; return sb.ToString(); }
                if (c != '\\') { sb.Append(c); continue; }
                if (++i >= s.Length) return null;
                switch (s[i])
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        // Surrogate pairs arrive as two \u escapes and join up in the builder.
                        if (i + 4 >= s.Length || !int.TryParse(s.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int kod)) return null;
                        // Four hex digits fit one UTF-16 unit; i += 4 leaves i on the last digit,
                        // so the loop's i++ steps past it.
                        sb.Append((char)kod); i += 4; break;
                    default: return null;
                }
            }
            return null;
        }
    }
}
