/*
 * After the base download synchronizes, turns the downloaded bytes into a Unity AssetBundle
 * exposed as Data.
 */
using System;
using UnityEngine;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class AssetBundleDownloader : BinaryDownloader
    {
        public AssetBundleDownloader(string url)
            : base(url)
        {
        }

        public AssetBundleDownloader(string url, uint retryTimes)
            : base(url, retryTimes)
        {
        }

        public AssetBundle Data { get; private set; }

        protected override void OnSynchronize()
        {
            base.OnSynchronize();

            try
            {
                // base.Data is the byte array kept by BinaryDownloader; if loading throws,
                // OnException records the exception, sets State to Error and disposes the
                // downloader.
                Data = AssetBundle.LoadFromMemory(base.Data);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
    }
}
