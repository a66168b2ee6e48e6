/*
 * Downloads bytes through BinaryDownloader and, in OnSynchronize, decodes them into the Texture2D
 * held in Data.
 */
using System;
using UnityEngine;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class TextureDownloader : BinaryDownloader
    {
        public TextureDownloader(string url)
            : base(url)
        {
        }

        public TextureDownloader(string url, uint retryTimes)
            : base(url, retryTimes)
        {
        }

        public Texture2D Data { get; private set; }

        protected override void OnSynchronize()
        {
            base.OnSynchronize();

            try
            {
                // LoadImage resizes the 1x1 texture to the image's size. Passing true marks the
                // texture non-readable.
                Data = new Texture2D(1, 1);
                Data.LoadImage(base.Data, true);
            }
            catch (Exception ex)
            {
                OnException(ex);
                // A texture whose image failed to load is destroyed.
                UnityEngine.Object.DestroyImmediate(Data);
            }
        }
    }
}
