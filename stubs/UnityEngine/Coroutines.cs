// Stand-in for UnityEngine (not Unity's code): coroutines, yield instructions, AsyncOperation and Invoke scheduling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return _predicate(); }
        }
    }

    // Whoever starts the operation sets _progress and calls Complete(); a waiting coroutine resumes the frame after.
    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;
        internal float _progress;

        /// <summary>
        /// Unity's AsyncOperation also has allowSceneActivation, priority and a completed event;
        /// this one has only isDone and progress.
        /// </summary>
        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : _progress; }
        }

        internal void Complete()
        {
            _progress = 1f;
            _isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal readonly Coroutine _parent;
        internal object _wait;
        internal int _yieldFrame;
        internal int _yieldSerial;
        internal float _resumeTime;
        internal bool _finished;
        internal bool _stopped;
        internal bool _stepping;
        internal List<Coroutine> _waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine parent)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
            _parent = parent;
        }
    }

    // Runs coroutines and Invoke calls for EngineHost.Frame.
    internal static class Scheduler
    {
        private sealed class InvokeEntry
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float Due;
            internal float Rate;
            internal bool Cancelled;
        }

        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static int s_serial;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            return Start(owner, routine, methodName, null);
        }

        private static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine parent)
        {
            if (!owner || owner._gameObject == null || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
                return null;
            }
            var coroutine = new Coroutine(owner, routine, methodName, parent);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine c)
        {
            if (c._finished || c._stopped)
            {
                return;
            }
            bool more;
            c._stepping = true;
            try
            {
                more = c._routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, c._owner);
                more = false;
            }
            finally
            {
                c._stepping = false;
            }
            if (c._stopped)
            {
                return;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            object instruction = c._routine.Current;
            c._wait = instruction;
            c._yieldFrame = Time.frameCount;
            c._yieldSerial = ++s_serial;
            switch (instruction)
            {
                case WaitForSeconds wait:
                    c._resumeTime = Time.time + wait._seconds;
                    break;
                case Coroutine other:
                    WaitFor(c, other);
                    break;
                case CustomYieldInstruction _:
                    break;
                case IEnumerator nested:
                    Coroutine child = Start(c._owner, nested, null, c);
                    c._wait = child;
                    WaitFor(c, child);
                    break;
            }
        }

        private static void WaitFor(Coroutine waiter, Coroutine other)
        {
            if (other != null && !other._finished)
            {
                (other._waiters ??= new List<Coroutine>()).Add(waiter);
            }
        }

        // A coroutine that ends resumes its waiters at once (one that ended within the yield resumes next frame).
        private static void Finish(Coroutine c)
        {
            c._finished = true;
            List<Coroutine> waiters = c._waiters;
            c._waiters = null;
            if (waiters == null)
            {
                return;
            }
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter._finished && !waiter._stopped && !waiter._stepping && ReferenceEquals(waiter._wait, c))
                {
                    Step(waiter);
                }
            }
        }

        // Stopped coroutines never resume whoever waits on them.
        private static void Stop(Coroutine c)
        {
            c._stopped = true;
            if (c._wait is Coroutine child && ReferenceEquals(child._parent, c))
            {
                Stop(child);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (ReferenceEquals(c._owner, owner) && !c._finished && !c._stopped && match(c))
                {
                    Stop(c);
                }
            }
        }

        internal static void ResumeAfterUpdate()
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c._finished && !c._stopped && !c._stepping && c._yieldFrame < frame && Ready(c))
                {
                    Step(c);
                }
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c._wait)
            {
                case WaitForEndOfFrame _:
                    return false;
                case WaitForSeconds _:
                    return Time.time >= c._resumeTime;
                case Coroutine other:
                    return other._finished;
                case AsyncOperation operation:
                    return operation.isDone;
                case CustomYieldInstruction custom:
                    try
                    {
                        return !custom.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, c._owner);
                        c._stopped = true;
                        return false;
                    }
                default:
                    return true;
            }
        }

        internal static void ResumeEndOfFrame()
        {
            int serial = s_serial;
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c._finished && !c._stopped && !c._stepping && c._wait is WaitForEndOfFrame && c._yieldSerial <= serial)
                {
                    Step(c);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float rate)
        {
            Invokes.Add(new InvokeEntry { Owner = owner, Method = methodName, Due = Time.time + delay, Rate = rate });
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry entry in Invokes.ToArray())
            {
                if (entry.Cancelled || Time.time < entry.Due)
                {
                    continue;
                }
                if (!entry.Owner)
                {
                    entry.Cancelled = true;
                    continue;
                }
                if (entry.Rate > 0f)
                {
                    entry.Due += entry.Rate;
                }
                else
                {
                    entry.Cancelled = true;
                }
                MethodInfo method = Array.Find(Lifecycle.FindMethods(entry.Owner.GetType(), entry.Method), m => m.GetParameters().Length == 0);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.Method + " couldn't be called.", entry.Owner);
                    continue;
                }
                try
                {
                    method.Invoke(entry.Owner, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e, entry.Owner);
                }
            }
            Invokes.RemoveAll(e => e.Cancelled);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry entry in Invokes)
            {
                if (ReferenceEquals(entry.Owner, owner) && (methodName == null || entry.Method == methodName))
                {
                    entry.Cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return Invokes.Exists(e => !e.Cancelled && ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName));
        }

        internal static void Compact()
        {
            Coroutines.RemoveAll(c => c._finished || c._stopped);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in Coroutines)
            {
                c._stopped = true;
            }
            Coroutines.Clear();
            Invokes.Clear();
        }
    }
}
