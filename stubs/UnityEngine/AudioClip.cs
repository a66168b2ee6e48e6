// Stand-in for UnityEngine (not Unity's code): AudioClip (samples kept, nothing played) and AudioType.
namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        AIFF = 2,
        MPEG = 13,
        OGGVORBIS = 14,
        WAV = 20
    }

    public sealed class AudioClip : Object
    {
        private float[] _data;
        private int _samples;
        private int _channels;
        private int _frequency;

        private AudioClip()
        {
        }

        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Unlike Unity, which throws an ArgumentException when lengthSamples, channels or
            // frequency is zero or less, this stub accepts any values, and it ignores stream.
            return new AudioClip
            {
                name = name,
                _samples = lengthSamples,
                _channels = channels,
                _frequency = frequency,
                _data = new float[lengthSamples * channels]
            };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * _channels;
            if (data == null || start < 0 || start + data.Length > _data.Length)
            {
                return false;
            }
            data.CopyTo(_data, start);
            return true;
        }

        // The clip a WAV file's header describes (format chunk and data chunk size), as WWW.GetAudioClip makes it.
        internal static AudioClip FromWav(byte[] wav, string name)
        {
            int channels = 0, frequency = 0, bits = 0;
            for (int i = 12; wav != null && i + 8 <= wav.Length; i += 8 + System.BitConverter.ToInt32(wav, i + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                if (id == "fmt ")
                {
                    channels = System.BitConverter.ToInt16(wav, i + 10);
                    frequency = System.BitConverter.ToInt32(wav, i + 12);
                    bits = System.BitConverter.ToInt16(wav, i + 22);
                }
                else if (id == "data" && channels > 0 && bits > 0)
                {
                    return Create(name, System.BitConverter.ToInt32(wav, i + 4) / (channels * bits / 8), channels, frequency, false);
                }
            }
            return null;
        }
    }
}
