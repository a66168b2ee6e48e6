/*
 * Downloads bytes through BinaryDownloader and, in OnSynchronize, decodes them as a 16-bit WAV
 * file into the AudioClip held in Data. Decoding errors go to OnException.
 */
using System;
using System.IO;
using UnityEngine;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class WavDownloader : BinaryDownloader
    {
        public WavDownloader(string url)
            : base(url)
        {
        }

        public WavDownloader(string url, uint retryTimes)
            : base(url, retryTimes)
        {
        }

        public AudioClip Data { get; private set; }

        protected override void OnSynchronize()
        {
            base.OnSynchronize();

            try
            {
                Data = Decode(base.Data);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        // 16-bit PCM: the "fmt " chunk gives channels and sample rate, the "data" chunk the samples.
        private static AudioClip Decode(byte[] wav)
        {
            using (var reader = new BinaryReader(new MemoryStream(wav)))
            {
                // Skips the 12-byte RIFF header. After it, each chunk is a 4-character id followed
                // by a 32-bit size.
                reader.ReadBytes(12);
                int channels = 1, frequency = 0;
                // The loop ends only at a data chunk. Input without one runs past its end, and the
                // reader's exception reaches the catch in OnSynchronize.
                while (true)
                {
                    var chunk = new string(reader.ReadChars(4));
                    var size = reader.ReadInt32();
                    if (chunk == "data")
                    {
                        // Each sample takes two bytes, and dividing by 32768 scales it into -1 up
                        // to just under 1; for example, -32768 becomes -1.
                        var samples = new float[size / 2];
                        for (var i = 0; i < samples.Length; i++) samples[i] = reader.ReadInt16() / 32768f;
                        // Clip length is counted in frames, so the sample count is divided by
                        // channels: 88200 stereo samples make 44100 frames.
                        var clip = AudioClip.Create("wav", samples.Length / channels, channels, frequency, false);
                        clip.SetData(samples, 0);
                        return clip;
                    }
                    var body = reader.ReadBytes(size);
                    if (chunk != "fmt ") continue;
                    // Channels default to 1 and frequency to 0 when no fmt chunk comes before
                    // data.
                    channels = BitConverter.ToInt16(body, 2);
                    frequency = BitConverter.ToInt32(body, 4);
                }
            }
        }
    }
}
