using UnityEngine;

namespace ObneRex
{
    /// <summary>TELEFON GÖRÜNÜMÜ: ayara göre pencereyi dikey (9:16) ya da yatay (16:9) kurar.
    /// Oyun içinden mod değişirse <see cref="Uygula"/> "zorla" ile çağrılır. Pencere kipinde açar (FullScreenMode.Windowed).</summary>
    public static class Ekran
    {
        public static bool Dikey => Screen.height > Screen.width;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Basla() => Uygula(false);

        public static void Uygula(bool zorla)
        {
            // When a command-line width is given, that resolution is kept.
            if (OtoDeneme.Arg("-screen-width") != null) return; // denet kendi çözünürlüğünü verir
            int maxH = Display.main != null ? Display.main.systemHeight : 1080;
            int maxW = Display.main != null ? Display.main.systemWidth : 1920;
            if (GameSettings.Aktif.dikey)
            {
                // Without zorla, a window that is already portrait is left as it is.
                if (!zorla && Dikey) return;
                // dikey: 9:16'ya kur (en çok 720x1280)
                int h = Mathf.Min(1280, maxH - 120);
                // The height is rounded down to a multiple of 16 so 9/16 divides exactly. For
                // example, a 1080 display gives 960 and a 540×960 window.
                h -= h % 16;
                Screen.SetResolution(h * 9 / 16, h, FullScreenMode.Windowed);
            }
            else
            {
                if (!zorla && !Dikey) return;
                // For example, a 1920-wide display gives 1600 and a 1600×900 window.
                int w = Mathf.Min(1600, maxW - 80);
                w -= w % 16;
                int h = w * 9 / 16;
                Screen.SetResolution(w, h, FullScreenMode.Windowed);
            }
        }
    }
}
