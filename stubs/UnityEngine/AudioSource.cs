// Stand-in for UnityEngine (not Unity's code): AudioSource - state only, no sound (partial: other members live beside their callers' stand-ins).
namespace UnityEngine
{
    public sealed partial class AudioSource : Behaviour
    {
        private float _volume = 1f;

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }
    }
}
