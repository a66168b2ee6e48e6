// Stand-in for UnityEngine (not Unity's code): AudioSource playback state - the clip, play/pause/stop and the
// time moving with the frame loop (looping or stopping at the clip's end); nothing is heard.
namespace UnityEngine
{
    public sealed partial class AudioSource
    {
        private bool _paused;

        public AudioClip clip { get; set; }

        public bool playOnAwake { get; set; } = true;

        public bool loop { get; set; }

        public bool isPlaying { get; private set; }

        public float time { get; set; }

        public void Play()
        {
            if (!_paused)
            {
                time = 0f;
            }
            _paused = false;
            isPlaying = clip != null;
        }

        public void Pause()
        {
            _paused = isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            _paused = false;
            isPlaying = false;
            time = 0f;
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= clip.length)
            {
                time = loop && clip.length > 0f ? time % clip.length : 0f;
                isPlaying = loop;
            }
        }
    }
}
