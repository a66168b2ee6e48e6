// Stand-in for UnityEngine (not Unity's code): Texture, Texture2D (LoadImage reads the PNG/JPEG size), RenderTexture, Sprite.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        // Takes the size from a PNG or JPEG header; false (and an 8x8 texture, as the engine shows an error
        // image) when the bytes are neither.
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (TryReadSize(data, out int w, out int h))
            {
                width = w;
                height = h;
                return true;
            }
            width = 8;
            height = 8;
            return false;
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        private static bool TryReadSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null)
            {
                return false;
            }
            // PNG: 8-byte signature, then the IHDR chunk with big-endian width and height.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BigEndian(data, 16, 4);
                h = BigEndian(data, 20, 4);
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker (C0..CF except C4, C8, CC).
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = BigEndian(data, i + 2, 2);
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = BigEndian(data, i + 5, 2);
                        w = BigEndian(data, i + 7, 2);
                        return w > 0 && h > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public void Release()
        {
        }
    }

    // Sprites come from art the tree does not hold; hosts and tests make blank ones.
    public sealed class Sprite : Object
    {
    }
}
