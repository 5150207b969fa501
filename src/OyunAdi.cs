/*
 * Groups string constants: a display name, a version number, two hyphen-ended prefixes and a short
 * tag.
 */
namespace ObneRex {
    public static class OyunAdi {
        public const string AD = "Kaos Koşucusu";
        public const string SURUM = "1.0.16";
        public const string KOD_ONEKI = "KS-";
        public const string TUM_ONEKI = "TO-";
        public const string OYUN = "kaos";
    }
}
