// Stand-in for the Unity player (the host program that runs a built game): loads the game's
// assembly, runs its [RuntimeInitializeOnLoadMethod] hooks and the player loop until
// Application.Quit. Frames are paced to 60 a second of wall time while vSync is on.
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace ObneRex.Oynatici
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var oyun = Assembly.Load("ObneRex");
            Motor.OyunuBaslat(oyun);
            var saat = Stopwatch.StartNew();
            long kare = 0;
            while (!Motor.CikisIstendi)
            {
                Motor.Kare();
                kare++;
                if (QualitySettings.vSyncCount <= 0) continue;
                long bekle = kare * 1000 / 60 - saat.ElapsedMilliseconds;
                if (bekle > 0) Thread.Sleep((int)bekle);
            }
            System.Console.Out.Flush();
            return 0;
        }
    }
}
