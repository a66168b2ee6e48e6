// Stand-in for UnityEngine (not Unity's code): ScreenCapture and ImageConversion. Nothing renders here, so a
// screenshot is a blank texture of the screen's size, and a texture encodes as a blank PNG of its size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture()
        {
            return new Texture2D(Screen.width, Screen.height);
        }
    }

    public static class ImageConversion
    {
        // An RGBA PNG whose pixels are all zero.
        public static byte[] EncodeToPNG(this Texture2D texture)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, texture.width);
            BigEndian(header, 4, texture.height);
            header[8] = 8; // bits per channel
            header[9] = 6; // RGBA
            Chunk(png, "IHDR", header);
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + texture.width * 4]; // filter byte 0, then the row
                for (int y = 0; y < texture.height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var bytes = new byte[data.Length + 12];
            BigEndian(bytes, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, bytes, 4);
            Array.Copy(data, 0, bytes, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < bytes.Length - 4; i++)
            {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
                }
            }
            BigEndian(bytes, bytes.Length - 4, (int)~crc);
            png.Write(bytes, 0, bytes.Length);
        }

        private static void BigEndian(byte[] bytes, int offset, int value)
        {
            for (int i = 0; i < 4; i++)
            {
                bytes[offset + i] = (byte)(value >> (24 - 8 * i));
            }
        }
    }
}
