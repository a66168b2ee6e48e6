/*
 * Loads text, bytes and an image through the app's WWW wrapper against the local HTTP server the
 * base class starts, each one yielded from an engine coroutine until done. It also checks progress
 * reports, HTTP errors, the disk cache that a true second constructor argument turns on, and how
 * URLs and paths resolve. Files must hold a body under its path before the matching WWW is
 * yielded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.Tests.Networking
{
    public class PolicyWWWTests : HttpTest
    {
        /// <summary>
        /// 300 bytes of i*3 cut to a byte (i = 86 gives 258, stored as 2), so the values run out of
        /// step with their index and any shifted or shortened copy differs.
        /// </summary>
        private static readonly byte[] Data = Enumerable.Range(0, 300).Select(i => (byte)(i * 3)).ToArray();

        [Fact]
        public void LoadsTextBytesAndTexture()
        {
            Files["/text.json"] = Encoding.UTF8.GetBytes("{\"name\":\"Grüße\"}");
            Files["/data"] = Data;
            Files["/cover.png"] = Png;
            var text = new WWW(Host + "text.json", false);
            var bytes = new WWW(Host + "data", false);
            var image = new WWW(Host + "cover.png", false);

            Yield(text, bytes, image);

            Assert.Equal("{\"name\":\"Grüße\"}", text.text);
            Assert.Equal(Data, bytes.bytes);
            Assert.Equal(3, image.texture.width);
            Assert.Equal(2, image.textureNonReadable.height);
            Assert.True(string.IsNullOrEmpty(image.error));
        }

        [Fact]
        public void ReportsProgressOnTheMainThread()
        {
            // 48 KB under a /drip path arrive as 48 writes of 1 KB, 5 ms apart, so progress is
            // reported several times before it reaches 1.
            Files["/drip"] = new byte[48 * 1024];
            var reports = new List<float>();
            var thread = Thread.CurrentThread;
            var www = new WWW(Host + "drip", false);
            www.ProgressChanged += p => { Assert.Same(thread, Thread.CurrentThread); reports.Add(p); };

            Yield(www);

            Assert.True(reports.Count > 2);
            // Sorting the reports must leave them as they are: progress never goes down.
            Assert.Equal(reports.OrderBy(p => p), reports);
            Assert.Equal(1f, reports.Last());
        }

        [Fact]
        public void MissingFileGivesError()
        {
            var www = new WWW(Host + "missing.png", true);

            Yield(www);

            Assert.StartsWith("404", www.error);
            // A failed load with caching on leaves nothing in the cache.
            Assert.Equal(0, WWW.GetCacheSize());
        }

        [Fact]
        public void CacheServesTheSecondLoadFromDisk()
        {
            Files["/video.mp4"] = Data;
            var first = new WWW(Host + "video.mp4", true);
            Yield(first);
            // With the file gone the server answers 404, so the second load can only succeed from
            // the cache.
            Files.Remove("/video.mp4");
            var second = new WWW(Host + "video.mp4", true);

            Yield(second);

            Assert.Equal(Data, second.bytes);
            string file;
            Assert.True(WWW.GetCacheUrl(Host + "video.mp4", out file));
            Assert.Equal(Data, File.ReadAllBytes(new Uri(file).LocalPath));
            Assert.Equal(Data.Length, WWW.GetCacheSize());
            WWW.ClearCache();
            Assert.Equal(0, WWW.GetCacheSize());
            Assert.False(WWW.GetCacheUrl(Host + "video.mp4", out file));
        }

        [Fact]
        public void ResolvesUrlsAgainstTheServerAndPathsUnderPersistentData()
        {
            // Relative paths resolve against the configured server with spaces escaped, a
            // scheme-relative URL gets http, and dot segments collapse (c/e/../d.json becomes
            // c/d.json).
            Assert.Equal("http://127.0.0.1:8765/albums/a%20b.zip", WWW.ResolveUrl("albums/a b.zip"));
            Assert.Equal("http://cdn.example/x.png", WWW.ResolveUrl("//cdn.example/x.png"));
            Assert.Equal("http://cdn.example/c/d.json", WWW.ResolveUrl("http://cdn.example/c/e/../d.json"));
            Assert.Equal(Path.Combine(Application.persistentDataPath, "remote"), WWW.ResolvePath("remote"));
        }
    }
}
