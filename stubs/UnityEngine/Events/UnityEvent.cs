// Stand-in for UnityEngine.Events (not Unity's code): UnityEvent with persistent (scene-wired) and runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState
    {
        Off = 0,
        RuntimeOnly = 2
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private sealed class Persistent
        {
            internal Delegate Call;
            internal UnityEventCallState State = UnityEventCallState.RuntimeOnly;
        }

        private readonly List<Persistent> _persistent = new List<Persistent>();
        private readonly List<Delegate> _runtime = new List<Delegate>();

        // Stand-in only: what a scene would wire in the inspector.
        protected void AddPersistent(Delegate call)
        {
            _persistent.Add(new Persistent { Call = call });
        }

        protected void AddRuntime(Delegate call)
        {
            _runtime.Add(call);
        }

        public int GetPersistentEventCount()
        {
            return _persistent.Count;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            _persistent[index].State = state;
        }

        public void RemoveAllListeners()
        {
            _runtime.Clear();
        }

        // Persistent listeners that are not Off, then runtime listeners, in the order added.
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (Persistent p in _persistent.ToArray())
            {
                if (p.State != UnityEventCallState.Off)
                {
                    call(p.Call);
                }
            }
            foreach (Delegate d in _runtime.ToArray())
            {
                call(d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        // Stand-in only: a listener as a scene would wire it.
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }

        public void AddListener(UnityAction call) { AddRuntime(call); }

        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        // Stand-in only: a listener as a scene would wire it.
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call); }

        public void AddListener(UnityAction<T0> call) { AddRuntime(call); }

        public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0)); }
    }
}
