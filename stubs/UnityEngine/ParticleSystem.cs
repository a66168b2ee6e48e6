// Stand-in for UnityEngine (not Unity's code): ParticleSystem - play, stop, pause and whether it is alive; no particles
// exist. A system plays on awake (unless _playOnAwake is off) and is alive while it plays or is paused, until its
// _duration has run (a looping one stays alive); Stop ends it at once.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private float _duration = 5f;

        [SerializeField]
        private bool _loop;

        [SerializeField]
        private bool _playOnAwake = true;

        private float _startTime;
        private float _pausedAt;

        public bool isPlaying { get; private set; }

        public bool isPaused { get; private set; }

        private float Elapsed
        {
            get { return isPaused ? _pausedAt : Time.time - _startTime; }
        }

        private void Awake()
        {
            if (_playOnAwake)
            {
                Play(false);
            }
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (!system.isPlaying)
                {
                    system._startTime = Time.time - (system.isPaused ? system._pausedAt : 0f);
                }
                system.isPlaying = true;
                system.isPaused = false;
            }
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.isPaused = false;
            }
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.isPlaying)
                {
                    system._pausedAt = system.Elapsed;
                    system.isPlaying = false;
                    system.isPaused = true;
                }
            }
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if ((system.isPlaying || system.isPaused) && (system._loop || system.Elapsed < system._duration))
                {
                    return true;
                }
            }
            return false;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
