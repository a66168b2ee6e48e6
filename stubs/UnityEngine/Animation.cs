// Stand-in for UnityEngine (not Unity's code): the legacy Animation component, its clip states, AnimationClip and
// AnimationEvent. Nothing is animated: each playing state's time moves with the frame loop (speed x deltaTime),
// the clip's events are sent by name to the object as its time passes them, and a state stops at either end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField]
        private float _length;

        [SerializeField]
        private AnimationEvent[] _events = new AnimationEvent[0];

        public float length
        {
            get { return _length; }
        }

        internal AnimationEvent[] Events
        {
            get { return _events; }
        }
    }

    // A clip's event: at `time` the message `functionName` (with intParameter) goes to the animated object.
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        internal bool Playing { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField]
        private AnimationClip[] _clips = new AnimationClip[0];

        private Dictionary<string, AnimationState> _states;

        public AnimationState this[string name]
        {
            get { return States.TryGetValue(name, out AnimationState state) ? state : null; }
        }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip clip in _clips)
                    {
                        _states[clip.name] = new AnimationState(clip);
                    }
                }
                return _states;
            }
        }

        // Plays that clip from its state's time and stops the others; false if there is no such clip.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in States.Values)
            {
                other.Playing = false;
            }
            state.Playing = true;
            return true;
        }

        // Stops every clip and rewinds it.
        public void Stop()
        {
            foreach (AnimationState state in States.Values)
            {
                state.Playing = false;
                state.time = 0f;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.Playing;
        }

        private void Update()
        {
            foreach (AnimationState state in new List<AnimationState>(States.Values))
            {
                if (!state.Playing)
                {
                    continue;
                }
                float from = state.time;
                float to = Mathf.Clamp(from + state.speed * Time.deltaTime, 0f, state.clip.length);
                state.time = to;
                foreach (AnimationEvent e in state.clip.Events)
                {
                    if ((state.speed > 0f && e.time > from && e.time <= to) || (state.speed < 0f && e.time < from && e.time >= to))
                    {
                        Lifecycle.SendToObject(gameObject, e.functionName, e.intParameter);
                    }
                }
                if ((state.speed > 0f && to >= state.clip.length) || (state.speed < 0f && to <= 0f))
                {
                    // The time stays at the clip's end here, so a later Play at a positive speed
                    // stops again in the next frame; Unity, under the default wrap mode, rewinds a
                    // clip that ran out.
                    state.Playing = false;
                }
            }
        }
    }
}
