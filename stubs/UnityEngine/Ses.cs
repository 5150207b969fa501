// Stand-in for the Unity engine's audio (not the engine's code): clips hold their samples, and a
// source keeps its play state (playing until its clip's length has passed, unless it loops).
// Nothing is sent to a sound device.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Clips keep their samples as floats, which WavOku fills from 16-bit PCM, while an AudioSource
    /// only records until when it counts as playing.
    /// </summary>
    public class AudioClip : Object
    {
        float[] veri = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public static AudioClip Create(string ad, int ornek, int kanal, int hz, bool akis) =>
            new AudioClip { name = ad, samples = ornek, channels = kanal, frequency = hz, veri = new float[ornek * kanal] };

        public bool SetData(float[] d, int ofset)
        {
            Array.Copy(d, 0, veri, ofset * channels, Math.Min(d.Length, veri.Length - ofset * channels));
            return true;
        }

        public bool GetData(float[] d, int ofset)
        {
            Array.Copy(veri, ofset * channels, d, 0, Math.Min(d.Length, veri.Length - ofset * channels));
            return true;
        }

        /// <summary>A 16-bit PCM WAV file.</summary>
        internal static AudioClip WavOku(string ad, byte[] b)
        {
            int kanal = BitConverter.ToInt16(b, 22), hz = BitConverter.ToInt32(b, 24), i = 12;
            while (i + 8 <= b.Length && System.Text.Encoding.ASCII.GetString(b, i, 4) != "data") i += 8 + BitConverter.ToInt32(b, i + 4);
            int boy = Math.Min(BitConverter.ToInt32(b, i + 4), b.Length - i - 8) / 2;
            var k = Create(ad, boy / kanal, kanal, hz, false);
            for (int j = 0; j < boy; j++) k.veri[j] = BitConverter.ToInt16(b, i + 8 + j * 2) / 32768f;
            return k;
        }
    }

    public class AudioSource : Behaviour
    {
        float bitis = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// The value is stored but never starts playback here, whereas Unity plays the clip when
        /// such a source becomes enabled.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool isPlaying => enabled && gameObject.activeInHierarchy && bitis >= 0f && (loop || Time.unscaledTime < bitis);

        public void Play()
        {
            bitis = clip ? Time.unscaledTime + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)) : -1f;
        }
        public void Stop() => bitis = -1f;
        public void PlayOneShot(AudioClip k, float duzey = 1f)
        {
            if (!k) return;
            float son = Time.unscaledTime + k.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            if (!loop || bitis < 0f) bitis = Mathf.Max(bitis, son);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
