/*
 * Base for JSON-described scenes that load incrementally. The constructor reads optional script
 * and meta strings and creates the enumerator from the subclass's Load, whose body runs only once
 * enumeration starts. Each MoveNext advances Load one step and records IsDone. It then reports the
 * subclass's Progress through ProgressChanged, skipping values equal to the last one reported.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.Graphical
{
    public abstract class Scene : System.Collections.IEnumerator
    {
        private readonly System.Collections.IEnumerator _handler;
        /// <summary>
        /// Starts at -1, so a first progress of 0 still counts as a change and is raised.
        /// </summary>
        private float _lastProgress = -1f;

        protected Scene(JToken scene, Transform parent)
        {
            JToken script = scene.SelectToken("script");
            if (script != null)
            {
                Script = script.Value<string>();
            }

            JToken meta = scene.SelectToken("meta");
            if (meta != null)
            {
                Meta = meta.Value<string>();
            }

            _handler = Run();
        }

        #region Properties

        public abstract SceneCategory Category { get; }

        public string Script { get; private set; }

        public string Meta { get; private set; }

        public bool Success { get; protected set; }

        public bool IsDone { get; private set; }

        public abstract float Progress { get; }

        public event WWW.ProgressDelegate ProgressChanged;

        #endregion

        #region Members

        private System.Collections.IEnumerator Run()
        {
            return Load();
        }

        protected abstract System.Collections.IEnumerator Load();

        public abstract void Unload();

        private void OnProgressChanged(float progress)
        {
            // Equal consecutive values are dropped: reporting 0.5 twice raises the event once.
            if (Math.Abs(_lastProgress - progress) < float.Epsilon)
            {
                return;
            }

            _lastProgress = progress;

            if (ProgressChanged != null)
            {
                ProgressChanged(progress);
            }
        }

        #endregion

        #region IEnumerator

        bool System.Collections.IEnumerator.MoveNext()
        {
            IsDone = !_handler.MoveNext();
            // Progress is read after the step, so the final MoveNext, which returns false, still
            // reports the last value.
            OnProgressChanged(Progress);
            return !IsDone;
        }

        void System.Collections.IEnumerator.Reset()
        {
            _handler.Reset();
        }

        object System.Collections.IEnumerator.Current
        {
            get { return _handler.Current; }
        }

        #endregion
    }
}
