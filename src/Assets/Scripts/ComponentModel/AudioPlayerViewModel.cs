/*
 * Plays an AudioClip through the AudioSource that RequireComponent guarantees on the same object.
 * It plugs that source into the base media player's play, pause and stop hooks. The background
 * texture, foreground text, colors and font size only store values and raise change notices for
 * bindings. Load sets the clip and copies autoplay and loop onto the AudioSource, where AutoPlay
 * and Loop read them back. A full-screen play command pauses this player if it is playing.
 */
using UnityEngine;

namespace Ixvalin.ComponentModel
{
    [RequireComponent(typeof(AudioSource))]
    public sealed class AudioPlayerViewModel: MediaPlayerViewModel
    {
        #region Private fields

        private string _foreground;
        private Texture2D _background;

        private Color _backgroundColor;
        private Color _foregroundColor;
        private int _fontSize;



        #endregion
        


        #region Constructors

        public AudioPlayerViewModel() { }

        #endregion



        #region Public properties

        public Texture2D Background
        {
            get { return _background; }

            set
            {
                if (_background == value)
                    return;

                _background = value;
                OnPropertyChanged("Background");
            }
        }

        public string Foreground
        {
            get { return _foreground; }

            set
            {
                if (_foreground == value)
                    return;

                _foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }

            set
            {
                if (_backgroundColor == value)
                    return;

                _backgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        public Color ForegroundColor
        {
            get { return _foregroundColor; }

            set
            {
                if (_foregroundColor == value)
                    return;

                _foregroundColor = value;
                OnPropertyChanged("ForegroundColor");
            }
        }

        public int FontSize
        {
            get { return _fontSize; }

            set
            {
                if (_fontSize == value)
                    return;

                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        public override bool AutoPlay
        {
            // Read from the AudioSource each time rather than from a stored field. Load and the
            // inspector therefore remain the only places this value is set.
            get { return GetComponent<AudioSource>().playOnAwake; }
        }

        public override bool Loop
        {
            get { return GetComponent<AudioSource>().loop; }
        }

        /// <summary>
        /// Returning false tells the base player that this player does not handle double taps.
        /// </summary>
        protected override bool SupportDoubleTap
        {
            get { return false; }
        }

        #endregion

        #region Protected routines

        protected override void OnPlay()
        {
            // GetComponent runs on every call. It always finds a source because of the
            // RequireComponent attribute on the class.
            GetComponent<AudioSource>().Play();
        }

        protected override void OnPause()
        {
            GetComponent<AudioSource>().Pause();
        }

        protected override void OnStop()
        {
            GetComponent<AudioSource>().Stop();
        }

        #endregion


        #region Public routines

        /// <summary>
        /// Load only configures the source. It does not start or stop playback.
        /// </summary>
        public void Load(AudioClip audio, bool autoplay, bool loop)
        {
            var audioSource = GetComponent<AudioSource>();
            audioSource.clip = audio;
            audioSource.playOnAwake = autoplay;
            audioSource.loop = loop;
        }

        #endregion

        
        #region Event handlers
        
        /// <summary>
        /// Pauses only while playing, so a player that is stopped or already paused is left as it
        /// is.
        /// </summary>
        [Ixvalin.ComponentModel.EventSystem.EventCallback(ApplicationCommand.PlayInFullScreen)]
        private void OnPlayInFullScreen()
        {
            if(IsPlaying)
                Pause();
        }
        
        #endregion
    }
}
