/*
 * Covers the downloaders against the local test server: ones for bytes, text and files, ones that
 * build a texture, an asset bundle or an audio clip, segmented ones that fetch ranges and
 * reassemble them, a resumable one that pauses, resumes and cancels, and a DownloadManager that
 * runs a queue and raises events. Further tests cover cancelling and failing segments and how read
 * tokens handle streams of unknown or wrong length. Wav builds the audio files used here and by
 * MediaTests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ixvalin.Networking;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests.Networking
{
    public class DownloaderTests : HttpTest
    {
        /// <summary>
        /// The cast wraps i * 7 modulo 256, e.g. i = 40 gives 280, stored as 24, so the 1000 bytes
        /// are not a plain counter.
        /// </summary>
        private static readonly byte[] Data = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void WebClientDownloadersGetBytesTextAndFile()
        {
            Files["/data"] = Data;
            Files["/text"] = Encoding.UTF8.GetBytes("Grüße");
            var binary = new BinaryDownloader(Host + "data");
            var text = new StringDownloader(Host + "text");
            var file = new FileDownloader(Host + "data", Path.Combine(DataFolder, "data.bin"));

            Yield(binary, text, file);

            Assert.Equal(Data, binary.Data);
            Assert.Equal(1f, binary.Progress);
            Assert.True(binary.ElapsedSeconds >= 0);
            Assert.Equal("Grüße", text.Data);
            Assert.Equal(DownloadState.Completed, file.State);
            Assert.Equal(Data, File.ReadAllBytes(file.FileName));
        }

        [Fact]
        public void TextureAssetBundleAndWavDownloadersMakeEngineObjects()
        {
            Files["/image.png"] = Png;
            // The body is JSON naming one scene; GetAllScenePaths must return exactly that path.
            Files["/scenes.bundle"] = Encoding.UTF8.GetBytes("{\"scenes\":{\"Assets/Scenes/Stage.unity\":[{\"name\":\"Stage\"}]}}");
            // 4000 samples at 8000 Hz give the 0.5 s length asserted below.
            Files["/tone.wav"] = Wav(8000, 4000);
            var texture = new TextureDownloader(Host + "image.png");
            var bundle = new AssetBundleDownloader(Host + "scenes.bundle");
            var wav = new WavDownloader(Host + "tone.wav");

            Yield(texture, bundle, wav);

            Assert.Equal(3, texture.Data.width);
            Assert.Equal(2, texture.Data.height);
            Assert.Equal(new[] { "Assets/Scenes/Stage.unity" }, bundle.Data.GetAllScenePaths());
            Assert.Equal(0.5f, wav.Data.length);
        }

        [Fact]
        public void SegmentedDownloadersReassembleTheRanges()
        {
            Files["/data"] = Data;
            var memory = new SegmentedBinaryDownloader(Host + "data", 3);
            var file = new SegmentedFileDownloader(Host + "data", Path.Combine(DataFolder, "data.bin"), 3);

            Yield(memory, file);

            Assert.Equal(Data, memory.Data);
            Assert.Equal(Data, File.ReadAllBytes(file.FileName));
            // The folder may hold only the final file, so no segment parts may be left beside it.
            Assert.Equal(new[] { file.FileName }, Directory.GetFiles(DataFolder));
        }

        [Fact]
        public void ResumableDownloaderPausesResumesAndCancels()
        {
            var body = Enumerable.Range(0, 64 * 1024).Select(i => (byte)i).ToArray();
            Files["/drip"] = body;
            var resumed = new ResumableBinaryDownloader(Host + "drip");
            var cancelled = new ResumableBinaryDownloader(Host + "drip");
            var runner = Add<Runner>();
            runner.StartCoroutine(runner.Run(new[] { resumed }));
            // resumed runs inside runner.Run, so runner.Done marks its end; cancelled runs as its
            // own coroutine.
            runner.StartCoroutine(cancelled);

            Assert.True(RunUntil(() => cancelled.ReceivedLength > 0));
            cancelled.Cancel();
            Assert.True(RunUntil(() => resumed.ReceivedLength > 0));
            resumed.Pause();
            // A condition that never holds just runs frames up to the bound; ReceivedLength
            // unchanged across a second such wait shows Pause stopped the reading.
            RunUntil(() => false, 50);
            long paused = resumed.ReceivedLength;
            RunUntil(() => false, 50);
            Assert.Equal(paused, resumed.ReceivedLength);
            resumed.Resume();

            Assert.True(RunUntil(() => runner.Done));
            Assert.Equal(body, resumed.Data);
            Assert.Equal(DownloadState.Cancelled, cancelled.State);
        }

        [Fact]
        public void DownloadManagerQueuesAndSortsDownloads()
        {
            Files["/data"] = Data;
            var events = new List<string>();
            var manager = new DownloadManager();
            manager.DownloadStarted += d => events.Add("started " + d.Url);
            manager.DownloadCompleted += d => events.Add("completed " + d.Url);
            manager.DownloadError += d => events.Add("error " + d.Url);
            manager.DownloadProgressChanged += d => events.Add("progress");
            manager += new BinaryDownloader(Host + "data");
            manager += new StringDownloader(Host + "data");
            // Nothing is served at /missing, so this download produces the single error event.
            manager += new BinaryDownloader(Host + "missing", 1);
            Assert.Equal(3, manager.WaitingCount);

            Yield(manager);

            Assert.Equal(2, manager.CompletedCount);
            Assert.Equal(1, manager.ErrorCount);
            // Progress reaches 1 once all three have ended, the failed one included.
            Assert.Equal(1f, manager.Progress);
            // Enumerating the manager still yields all three downloads after they finish.
            Assert.Equal(3, manager.Count());
            Assert.Equal(3, events.Count(e => e.StartsWith("started")));
            Assert.Contains("progress", events);
            Assert.Equal(2, events.Count(e => e.StartsWith("completed")));
            Assert.Equal(new[] { "error " + Host + "missing" }, events.Where(e => e.StartsWith("error")));
        }

        [Fact]
        public void CancelStopsSegmentsThatHaveRetriesLeft()
        {
            Files["/slow"] = new byte[64 * 1024];
            var memory = new SegmentedBinaryDownloader(Host + "slow", 2, 3);
            var file = new SegmentedFileDownloader(Host + "slow", Path.Combine(DataFolder, "slow.bin"), 2, 3);
            Add<Runner>().StartCoroutine(memory);
            Add<Runner>().StartCoroutine(file);
            // Cancel is called only once both are Running, so their segments are already under
            // way.
            Assert.True(RunUntil(() => memory.State == DownloadState.Running && file.State == DownloadState.Running));

            memory.Cancel();
            file.Cancel();

            // The wait ends when both states lie past Completed in enum order; the asserts then
            // require Cancelled, not Error.
            Assert.True(RunUntil(() => memory.State > DownloadState.Completed && file.State > DownloadState.Completed, 1000));
            Assert.Equal(DownloadState.Cancelled, memory.State);
            Assert.Equal(DownloadState.Cancelled, file.State);
        }

        [Fact]
        public void SegmentThatFailsWhileAnotherRunsFailsTheDownload()
        {
            Files["/drip-broken"] = new byte[64 * 1024];
            var memory = new SegmentedBinaryDownloader(Host + "drip-broken", 2);
            var file = new SegmentedFileDownloader(Host + "drip-broken", Path.Combine(DataFolder, "drip.bin"), 2);
            var runner = Add<Runner>();
            runner.StartCoroutine(runner.Run(new IEnumerator[] { memory, file }));

            Assert.True(RunUntil(() => runner.Done, 3000));
            // Extra frames after Done let the other segment end; the state must stay Error rather
            // than be overwritten.
            RunUntil(() => false, 300);
            Assert.Equal(DownloadState.Error, memory.State);
            Assert.Equal(DownloadState.Error, file.State);
        }

        [Fact]
        public void TokensReadAStreamOfUnknownLengthToItsEndAndFailOneThatEndsEarly()
        {
            var body = new byte[10000];
            // A length of -1 means unknown: those two tokens must read all 10000 bytes without
            // error, while the two expecting 20000 get the same bytes but must report an exception
            // because the stream ends early.
            var tokens = new ReadWriteToken[]
            {
                new ReadWriteToken(null, -1, null, null, new MemoryStream(body)),
                new DownloaderToken(null, -1, null, null, new MemoryStream(body)),
                new ReadWriteToken(null, 20000, null, null, new MemoryStream(body)),
                new DownloaderToken(null, 20000, null, null, new MemoryStream(body))
            };

            foreach (var token in tokens) token.BeginRead();

            // No frames run here, so completion is awaited with SpinWait for up to 3 s.
            Assert.True(SpinWait.SpinUntil(() => tokens.All(t => t.Completed), 3000));
            Assert.All(tokens, t => Assert.Equal(body.Length, t.ReceivedLength));
            Assert.Equal(new[] { false, false, true, true }, tokens.Select(t => t.Exception != null));
        }

                // A mono 16-bit PCM WAV file with the given rate and number of samples.
        internal static byte[] Wav(int rate, int samples)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: 36 header bytes plus the data,
            // e.g. 16000 samples give 36 + 32000 = 32036.
            writer.Write(36 + samples * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // A 16-byte fmt chunk: format 1 (PCM), one channel, the sample rate, then the byte
            // rate of rate * 2 for one 2-byte sample per frame.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            writer.Write(rate * 2);
            // Block align 2 and 16 bits per sample match the 2 bytes per sample used in every size
            // field.
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples * 2);
            // Silent audio: zero bytes, 2 per sample.
            writer.Write(new byte[samples * 2]);
            return stream.ToArray();
        }
    }
}
