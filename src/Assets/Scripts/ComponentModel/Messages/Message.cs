/*
 * Builds a form-encoded POST body from name/value pairs, sends it when the message is first
 * stepped as an enumerator, and turns the server's JSON answer into a typed Reply. A subclass
 * passes its path and fields to the constructor. A caller yields the message in a coroutine, then
 * reads Success, Error, RawResponse and Response once stepping ends. Reply.Parse does not throw on
 * bad text; it falls back to a new reply whose IsValid is false. Reply<TStates> requires a State
 * whose value must be a member of TStates.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.Networking;
using Newtonsoft.Json;

namespace Ixvalin.ComponentModel.Messages
{
    // A request to the app's server (server.host): its input is checked on construction; yielding it POSTs
    // the form to the server and parses the JSON reply. The formats are listed in stubs/Server.
    public abstract class Message<TResponse> : IDisposable, IEnumerator where TResponse : Reply, new()
    {
        [Configurable("server.host")]
        private string _server;

        private readonly string _path;

        private IStringRequest _request;

        protected Message(string path, params string[] fields)
        {
            this.Config(true);
            _path = path;
            // Fields are read as name, value pairs, so a trailing unpaired name is dropped and a
            // null value becomes empty. Only values are escaped: ("userid", "5", "content", "a b")
            // gives userid=5&content=a%20b.
            RawPostData = string.Join("&", Enumerable.Range(0, fields.Length / 2)
                .Select(i => fields[2 * i] + "=" + Uri.EscapeDataString(fields[2 * i + 1] ?? "")));
        }

        public string RawPostData { get; private set; }

        public string RawResponse { get; private set; }

        public TResponse Response { get; private set; }

        public WebException Error
        {
            get { return _request == null ? null : _request.Error; }
        }

        public bool Success
        {
            get { return _request != null && _request.Error == null; }
        }

        /// <summary>
        /// The first call starts the POST, and calls return true while the transfer runs. When it
        /// finishes without error, the raw text and the parsed reply are kept. After an error
        /// Response stays null.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (_request == null) _request = AsyncRequest.Post(_server + _path, RawPostData);
            if (_request.MoveNext()) return true;
            if (_request.Error == null)
            {
                RawResponse = _request.Response;
                Response = Reply.Parse<TResponse>(RawResponse);
            }
            return false;
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            if (_request != null) _request.Dispose();
        }
    }

    // A reply of the server: IsValid is false when the text is not the expected JSON.
    public abstract class Reply
    {
        [JsonIgnore]
        public bool IsValid { get; private set; }

        protected abstract bool Defined { get; }

        /// <summary>
        /// Each failure yields a new T whose IsValid is false: a JSON error (including a missing
        /// State, through Required.Always), a null result, or a State outside TStates.
        /// </summary>
        internal static T Parse<T>(string json) where T : Reply, new()
        {
            try
            {
                var reply = JsonConvert.DeserializeObject<T>(json ?? "");
                if (reply != null && reply.Defined)
                {
                    reply.IsValid = true;
                    return reply;
                }
            }
            catch (JsonException)
            {
            }
            return new T();
        }
    }

    public abstract class Reply<TStates> : Reply where TStates : struct
    {
        [JsonProperty(Required = Required.Always)]
        public TStates State { get; set; }

        protected override bool Defined
        {
            get { return Enum.IsDefined(typeof(TStates), State); }
        }
    }
}
