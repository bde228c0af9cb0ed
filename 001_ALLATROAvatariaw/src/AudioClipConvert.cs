/*
 * Turns raw 16-bit PCM bytes into a Unity AudioClip in one pass: bytes become floats, then the
 * clip is created and filled.
 */
using UnityEngine;

namespace ALLATRO.Avatariaw
{
    public static class AudioClipConvert
    {
        /// <summary>
        /// Makes a clip from 16-bit little-endian PCM bytes, channels interleaved.
        /// </summary>
        public static AudioClip ToAudioClipPCM(byte[] bytes, string name, int channels, int frequency, bool stream)
        {
            float[] samples = new float[bytes.Length / 2];
            for (int i = 0; i < samples.Length; i++)
            {
                // Low byte first; the short cast keeps the sign, so bytes 0x00, 0x80 give -32768
                // and -1f.
                samples[i] = (short)(bytes[2 * i] | bytes[2 * i + 1] << 8) / 32768f;
            }
            AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, frequency, stream);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
