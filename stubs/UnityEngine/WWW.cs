// Stand-in for UnityEngine (not Unity's code): WWW - a GET over real HTTP (or a file:// read) on a worker thread;
// yielding it waits until the download is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();

        private readonly string _url;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private long _received;
        private long _length = -1;
        private byte[] _bytes;
        private string _error;
        private AssetBundle _assetBundle;

        public WWW(string url)
        {
            _url = url;
            Task.Run(Download);
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        public override bool keepWaiting
        {
            get { return !_isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : _length > 0 ? (float)Interlocked.Read(ref _received) / _length : 0f; }
        }

        // Null on success; "404 Not Found" and the like for an HTTP error, the failure's message otherwise.
        public string error
        {
            get { return _isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _isDone && _bytes != null ? _bytes : new byte[0]; }
        }

        public string text
        {
            // Unity's WWW takes the encoding from the response's Content-Type charset, falling
            // back to UTF-8; this stub always decodes as UTF-8.
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get { return Image(false); }
        }

        public Texture2D textureNonReadable
        {
            get { return Image(true); }
        }

        public AssetBundle assetBundle
        {
            get { return _assetBundle ?? (_assetBundle = AssetBundle.LoadFromMemory(bytes)); }
        }

        // WAV data gives a clip of its length; other formats are not decoded here (a clip of no length).
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            string name = Path.GetFileNameWithoutExtension(_url);
            return (audioType == AudioType.WAV ? AudioClip.FromWav(bytes, name) : null) ?? AudioClip.Create(name, 0, 1, 44100, stream);
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }

        private Texture2D Image(bool markNonReadable)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes, markNonReadable);
            return texture;
        }

        private async Task Download()
        {
            try
            {
                var uri = new Uri(_url);
                if (uri.IsFile)
                {
                    _bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                using (HttpResponseMessage response = await s_client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    _length = response.Content.Headers.ContentLength ?? -1;
                    var memory = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
                    {
                        var buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                        {
                            memory.Write(buffer, 0, read);
                            Interlocked.Add(ref _received, read);
                        }
                    }
                    _bytes = memory.ToArray();
                }
            }
            catch (Exception e)
            {
                _error = e is OperationCanceledException ? "Aborted" : e.Message;
            }
            finally
            {
                _isDone = true;
            }
        }
    }
}
