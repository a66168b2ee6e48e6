/*
 * Base for tap-controlled media players. A single tap toggles play and pause, an optional double
 * tap is passed to subclasses, and playback can start automatically when the target loads. Play,
 * Stop and Pause update IsPlaying before calling the subclass hook. Each is skipped while Ready is
 * false or when the state would not change. Progress is pushed through its own event rather than
 * through property notification.
 */
using System;
using System.Collections;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Coroutines;
using TouchScript.Gestures;
using UnityEngine;

namespace Ixvalin.ComponentModel
{
    public abstract class MediaPlayerViewModel : ViewModel
    {
        public event Action<float> ProgressChanged;

        private bool _isPlaying;
        private float _progress;

        /// <summary>
        /// Subclasses override this to block play, stop and pause requests until their media is
        /// available; the base is always ready.
        /// </summary>
        protected virtual bool Ready
        {
            get { return true; }
        }

        public abstract bool AutoPlay { get; }

        public abstract bool Loop { get; }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            private set
            {
                if (_isPlaying == value) return;
                _isPlaying = value;
                OnPropertyChanged();
            }
        }

        public float Progress
        {
            get { return _progress; }
            protected set
            {
                // Changes smaller than float.Epsilon count as equal and raise nothing. Only
                // ProgressChanged listeners hear about progress; property-change listeners do not.
                if (Math.Abs(_progress - value) < float.Epsilon) return;
                _progress = value;
                if (ProgressChanged != null)
                {
                    ProgressChanged(value);
                }
            }
        }

        [EventCallback(ApplicationEvent.TargetStateChanged)]
        protected virtual void OnTargetStateChanged(TargetState state)
        {
            switch (state)
            {
                case TargetState.Loaded:
                    if (AutoPlay) Play();
                    break;
            }
        }

        /// <summary>
        /// Gestures are added once at start, so a subclass override that skips AttachGesture gets
        /// no taps.
        /// </summary>
        protected virtual IEnumerator Start()
        {
            AttachGesture();
            yield break;
        }

        protected void AttachGesture()
        {
            var tapGesture = gameObject.AddComponent<TapGesture>();
            tapGesture.NumberOfTapsRequired = 1;
            tapGesture.Tapped += OnSingleTapped;
            // With double tap on, the single tap waits for the double tap to fail. A lone tap
            // therefore toggles playback only after the 0.3 s window, and a double tap never also
            // toggles.
            if (SupportDoubleTap)
            {
                var doubleTapGesture = gameObject.AddComponent<TapGesture>();
                doubleTapGesture.NumberOfTapsRequired = 2;
                doubleTapGesture.TimeLimit = 0.3f;
                doubleTapGesture.Tapped += OnDoubleTapped;
                tapGesture.RequireGestureToFail = doubleTapGesture;
            }
        }

        protected virtual void OnDoubleTapped(object sender, System.EventArgs e)
        {
        }

        private void OnSingleTapped(object sender, System.EventArgs e)
        {
            if (IsPlaying)
                Pause();
            else
                Play();
        }

        /// <summary>
        /// IsPlaying is set before OnPlay runs, so a hook that calls Play or Pause already sees the
        /// new state.
        /// </summary>
        public void Play()
        {
            if (!Ready || IsPlaying) return;
            IsPlaying = true;
            OnPlay();
        }

        protected abstract void OnPlay();

        public void Stop()
        {
            if (!Ready || !IsPlaying) return;
            IsPlaying = false;
            OnStop();
        }
        
        protected abstract void OnStop();

        /// <summary>
        /// Also bound to the application pause event, so playback pauses with the app; nothing here
        /// resumes it.
        /// </summary>
        [EventCallback(ApplicationEvent.Paused)]
        public void Pause()
        {
            if (!Ready || !IsPlaying) return;
            IsPlaying = false;
            OnPause();
        }

        protected abstract void OnPause();

        protected abstract bool SupportDoubleTap { get; }
    }
}
