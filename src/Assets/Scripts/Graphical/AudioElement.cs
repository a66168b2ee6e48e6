/*
 * Builds an audio player element from a JSON description. The constructor reads a source, the
 * autoplay and loop flags, an optional background and foreground text styling. The background is
 * an image source, or a color only when no source is given. Load runs lazily through the base
 * class's enumerator: it picks an audio type from the file extension, downloads the clip and then
 * the background texture, and instantiates the AudioPlayer prefab under the canvas, handing it
 * every value. Progress covers 0 to 0.5 for the audio download and 0.5 to 1 for the background.
 */
using System;
using Ixvalin.ComponentModel;
using Newtonsoft.Json.Linq;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.Graphical
{
    public sealed class AudioElement : Element
    {
        #region Construction

        /// <summary>
        /// Keys missing from the JSON leave their properties at defaults: null strings, false flags
        /// and zero font size.
        /// </summary>
        public AudioElement(JToken element, Canvas canvas)
            : base(element, canvas)
        {
            JToken source = element.SelectToken("source");
            if (source != null)
            {
                Source = source.Value<string>();
            }

            JToken autoPlay = element.SelectToken("autoplay");
            if (autoPlay != null)
            {
                AutoPlay = autoPlay.ToObject<bool>();
            }

            JToken loop = element.SelectToken("loop");
            if (loop != null)
            {
                Loop = loop.ToObject<bool>();
            }

            JToken background = element.SelectToken("background");
            if (background != null)
            {
                JToken bgUrl = background.SelectToken("source");

                // A background source wins over a color, and the color is read only when no source
                // is given. With neither, BackgroundColor keeps its default value.
                if (bgUrl != null)
                {
                    BackgroundSource = bgUrl.Value<string>();
                }
                else
                {
                    JToken color = background.SelectToken("color");

                    if (color != null)
                    {
                        BackgroundColor = ParseColor(color.Value<string>());
                    }
                }
            }

            JToken foreground = element.SelectToken("foreground");

            if (foreground != null)
            {
                JToken text = foreground.SelectToken("text");

                if (text != null)
                {
                    Text = text.Value<string>();
                }

                JToken fontSize = foreground.SelectToken("fontsize");

                if (fontSize != null)
                {
                    FontSize = fontSize.ToObject<int>();
                }

                JToken color = foreground.SelectToken("color");
                // A missing color falls back to white only inside a foreground object. Without a
                // foreground, Color keeps its default value.
                Color = color != null ? ParseColor(color.Value<string>()) : UnityEngine.Color.white;
            }
        }

        #endregion

        #region Properties

        public string Source { get; private set; }

        public bool AutoPlay { get; private set; }

        public bool Loop { get; private set; }

        public string BackgroundSource { get; private set; }

        public UnityEngine.Color BackgroundColor { get; private set; }

        public string Text { get; private set; }

        public UnityEngine.Color Color { get; private set; }

        public int FontSize { get; private set; }

        public override ElementType Type
        {
            get { return ElementType.Audio; }
        }

        #endregion

        #region Loading

        protected override System.Collections.IEnumerator Load()
        {
            // The extension is taken from the resolved URL and lower-cased, so "Song.MP3" maps to
            // MPEG just like "song.mp3".
            string ext = System.IO.Path.GetExtension(WWW.ResolveUrl(Source))?.ToLowerInvariant();
            AudioType type;

            switch (ext)
            {
                case ".mp3":
                    type = AudioType.MPEG;
                    break;
                case ".wav":
                    type = AudioType.WAV;
                    break;
                case ".aif":
                    type = AudioType.AIFF;
                    break;
                case ".ogg":
                    type = AudioType.OGGVORBIS;
                    break;
                default:
                    // An unrecognised extension is an error only when there is a source to load.
                    // Throwing here sends the exception to whoever calls MoveNext, before any
                    // download starts.
                    if (!string.IsNullOrEmpty(Source))
                        throw new NotSupportedException("Current audio format is not supported");
                    type = AudioType.UNKNOWN; // no source: no audio is loaded
                    break;
            }


            AudioClip audio = null;

            if (!string.IsNullOrEmpty(Source))
            {
                using (WWW www = new WWW(Source, true))
                {
                    // The audio download fills the first half of Progress: a download at 40%
                    // reports 0.2.
                    www.ProgressChanged += delegate(float progress) { Progress = 0.5f * progress; };

                    // Yielding the request hands it to whoever drives the enumerator. The code
                    // after it expects the download to have finished.
                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                        // On error the enumeration ends here. No player is created, Success stays
                        // false and Progress keeps its last value.
                        yield break;
                    }

                    audio = www.GetAudioClip(false, false, type);
                }
            }

            Texture2D texture = null;

            if (!string.IsNullOrEmpty(BackgroundSource))
            {
                using (WWW www = new WWW(BackgroundSource, true))
                {
                    // The background fills the second half: a download at 40% reports 0.7. Without
                    // audio, Progress moves from 0 straight into this half.
                    www.ProgressChanged += delegate(float progress) { Progress = 0.5f + 0.5f * progress; };

                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                        yield break;
                    }

                    texture = www.textureNonReadable;
                }
            }

            // The player view comes from a prefab loaded asynchronously by Resources path. It must
            // carry both a RectTransform and an AudioPlayerViewModel, because both are fetched
            // below without checks.
            ResourceRequest request = Resources.LoadAsync<GameObject>("Views/AudioPlayer");
            yield return request;

            // ReSharper disable once PossibleNullReferenceException
            GameObject gameObject = (GameObject) GameObject.Instantiate(request.asset);

            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            // Passing false keeps the local values set below relative to the canvas, instead of
            // preserving a world position.
            rectTransform.SetParent(Canvas.transform, false);
            rectTransform.localPosition = Position;
            rectTransform.localRotation = Quaternion.Euler(Rotation);
            rectTransform.sizeDelta = new Vector2(Width, Height);
            rectTransform.localScale = Vector3.one;

            AudioPlayerViewModel player = gameObject.GetComponent<AudioPlayerViewModel>();
            player.Background = texture;
            player.Foreground = Text;
            player.BackgroundColor = BackgroundColor;
            player.ForegroundColor = Color;
            player.FontSize = FontSize;
            // audio is still null here when Source was empty, so the view model receives no clip.
            player.Load(audio, AutoPlay, Loop);

            Progress = 1;

            // Success is set only on reaching the end; every early exit leaves it false.
            Success = true;
        }

        #endregion
    }
}
