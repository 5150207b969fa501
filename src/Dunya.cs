/*
 * Declares three enums numbered from zero by default; Eylem's seventeen members run 0 through 16,
 * with Yok last.
 */
namespace ObneRex {
    public enum HareketTuru { Salinim, Donme, GidipGel, Pres, Itici }
    public enum OyunDurumu { Bekliyor, Kosuyor, Patladi, Gecis }
    public enum Eylem { Saplak, SuperTokat, SeviyeAtla, SeviyeDus, Reset, Kalkan, Cark,
        Trol, Muz, Ters, DevKafa, Buz, Win50, WinSil, SureEkle, SureAzalt, Yok }
}
