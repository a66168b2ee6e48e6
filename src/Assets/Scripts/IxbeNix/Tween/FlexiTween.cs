/*
 * Core tweening engine in which tweens and runners are IEnumerators played as Unity coroutines, on
 * a caller's MonoBehaviour or on a hidden global one. Fluent setters throw while Busy is set. A
 * Tweener run initializes once, sets Busy, waits out the delay, then writes one fraction per
 * frame, ends each pass on an exact endpoint and loops, bounces or ends per LoopType. Subclasses
 * hook OnInitialize, OnBegin, OnUpdate, GetFraction and OnEnd to add easing, paths, child tweens
 * or helper scene objects. Generic classes re-type the setters for chaining. Runner repeats a
 * callback on a frame or time tick until an optional counter stops it.
 */
using System;
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween
{
    // tween static functions
    public static partial class FlexiTween
    {
        /// <summary>
        /// Adapts a value-only callback to the update event. The result is a plain Tweener, so the
        /// value is the linear time / Duration with no easing.
        /// </summary>
        public static Tweener Tween([NotNull] TweenUpdateDelegate updateCallback)
        {
            var tweener = new Tweener();
            tweener.AddUpdate((tweenable, value) => updateCallback(value));
            return tweener;
        }

        /// <summary>
        /// Same adapter on an EaseTweener, whose value goes through the selected easing.
        /// </summary>
        public static EaseTweener TweenEase([NotNull] TweenUpdateDelegate updateCallback)
        {
            var tweener = new EaseTweener();
            tweener.AddUpdate((tweenable, value) => updateCallback(value));
            return tweener;
        }

        public static Runner Run([NotNull] RunUpdateDelegate updateCallback)
        {
            // The new Runner has TickType Frames with a frame count of 0. Its enumerator throws
            // ArgumentException on start unless SetFrameTick or SetTimeTick is called first.
            var runner = new Runner();
            runner.AddUpdate((runnable, time) => updateCallback(time));
            return runner;
        }

        public static void WarmUpGlobal()
        {
            // Reading Instance creates the hidden global object if it does not exist yet. Calling
            // this ahead of time moves that creation out of the first StartGlobal.
            if (!GlobalTweenBehaviour.Instance)
                throw new InvalidOperationException();
        }

        public static void StopGlobal([NotNull] Tweenable tweenable)
        {
            // StopCoroutine with an IEnumerator stops the coroutine started from that same object
            // on the global behaviour. Busy and the cached iterator are left as they are, so call
            // Reset before reconfiguring or replaying the instance.
            GlobalTweenBehaviour.Instance.StopCoroutine(tweenable);
        }

        public static void StopGlobal([NotNull] Runnable runnable)
        {
            GlobalTweenBehaviour.Instance.StopCoroutine(runnable);
        }

        public static void StopGlobal([NotNull] Coroutine coroutine)
        {
            GlobalTweenBehaviour.Instance.StopCoroutine(coroutine);
        }

        public static void StopAllGlobal()
        {
            // Stops every coroutine on the global behaviour, including ones other code started
            // there, and resets none of them.
            GlobalTweenBehaviour.Instance.StopAllCoroutines();
        }
    }

    // tween enums
    public static partial class FlexiTween
    {
        /// <summary>
        /// Order matters. CompoundTweener adopts the numerically highest child loop type, and
        /// SequanceTweener treats anything above BounceBack (Loop, PingPong) as endless.
        /// </summary>
        public enum LoopType
        {
            /// <summary>
            /// Plays forward once, writes the end value and raises End.
            /// </summary>
            None,
            /// <summary>
            /// Plays forward, then backward once to the start value, then raises End.
            /// </summary>
            BounceBack,
            /// <summary>
            /// Restarts the forward pass forever and never raises End.
            /// </summary>
            Loop,
            /// <summary>
            /// Alternates forward and backward passes forever and never raises End.
            /// </summary>
            PingPong
        }

        /// <summary>
        /// Chooses whether Runner waits a number of frames or an amount of time between callbacks.
        /// </summary>
        public enum TickType
        {
            Frames,
            Seconds
        }

        /// <summary>
        /// Chooses what ends a Runner; with None it runs until its coroutine is stopped.
        /// </summary>
        public enum CounterType
        {
            None,
            Calls,
            Frames,
            Seconds
        }
    }

    // tween delegates
    public static partial class FlexiTween
    {
        public delegate void RunUpdateDelegate(float deltaTime);

        /// <summary>
        /// deltaTime is the delta of the frame in which the callback fires.
        /// </summary>
        public delegate void RunnableUpdateCallback([NotNull] Runnable runnable, float deltaTime);

        public delegate void TweenCallback([NotNull] Tweenable tweenable);

        /// <summary>
        /// fromIndex and toIndex are adjacent path indices, and value is the local fraction between
        /// them, as computed by PathTweener.
        /// </summary>
        public delegate void TweenPathUpdateCallback([NotNull] Tweenable tweenable,int fromIndex, int toIndex, float value);

        public delegate void TweenUpdateCallback([NotNull] Tweenable tweenable, float value);

        public delegate void TweenUpdateDelegate(float value);
    }

    // tween classes
    public static partial class FlexiTween
    {
        // tweenable objects should inherit from this class 
        public abstract class Tweenable : IEnumerator
        {
            /// <summary>
            /// True while a run is in progress. Fluent setters refuse changes while it is set, and
            /// Reset clears it.
            /// </summary>
            public bool Busy { get; protected set; }
            public float Duration { get; protected set; }
            public float Delay { get; protected set; }
            public LoopType Loop { get; protected set; }
            public bool IgnoreTimeScale { get; protected set; }
            /// <summary>
            /// When true, fractions are computed from the remaining time, so the tween plays from
            /// its end value to its start value.
            /// </summary>
            public bool Inversed { get; protected set; }
            /// <summary>
            /// Guards the one-time OnInitialize. Reset does not clear it, so initialization work
            /// and Initialized callbacks happen once per instance.
            /// </summary>
            public bool IsInitialized { get; protected set; }

            /// <summary>
            /// The running iterator. It is kept between MoveNext calls so the coroutine resumes
            /// where it paused.
            /// </summary>
            IEnumerator _enumerator;

            /// <summary>
            /// The explicit interface members forward to the cached iterator, so Unity's coroutine
            /// runner steps through GetEnumerator's body one frame at a time.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                return Enumerator.MoveNext();
            }

            object IEnumerator.Current => Enumerator.Current;

            /// <summary>
            /// Created on first access. Once it finishes, further MoveNext calls return false until
            /// Reset discards it, so a finished tween cannot be replayed without Reset.
            /// </summary>
            IEnumerator Enumerator => _enumerator ?? (_enumerator = GetEnumerator());

            /// <summary>
            /// Subclasses supply the run loop as an iterator method. It is called only when no
            /// cached iterator exists.
            /// </summary>
            protected abstract IEnumerator GetEnumerator();

            /// <summary>
            /// Clearing the iterator makes the next MoveNext start a fresh run. OnReset runs first
            /// so compounds can reset their children, and Busy is cleared last so setters work
            /// again.
            /// </summary>
            public void Reset()
            {
                _enumerator = null;
                OnReset();
                Busy = false;
            }

            /// <summary>
            /// Hook for subclass state; it runs before Busy is cleared.
            /// </summary>
            protected virtual void OnReset()
            {
                // nothing
            }

            public Coroutine StartWith(MonoBehaviour monoBehaviour)
            {
                // A destroyed, disabled or inactive behaviour cannot run coroutines, so it is
                // rejected up front with InvalidOperationException.
                if (!monoBehaviour || !monoBehaviour.enabled || !monoBehaviour.gameObject.activeInHierarchy)
                    throw new InvalidOperationException();
                // The tweenable itself is the IEnumerator, so the same object is the handle that
                // StopGlobal and StopCoroutine accept.
                return monoBehaviour.StartCoroutine(this);
            }

            public Coroutine StartGlobal()
            {
                // Uses the shared hidden behaviour, creating it if needed; the coroutine lasts
                // only as long as that object.
                return StartWith(GlobalTweenBehaviour.Instance);
            }

            public static Tweenable operator +(Tweenable tweener, Tweenable other)
            {
                // a + b plays a, then b. A chain a + b + c nests a two-item sequence inside
                // another, and SequanceTweener's loop-type rule applies at each level.
                return new SequanceTweener(tweener, other);
            }

            public static Tweenable operator *(Tweenable tweener, Tweenable other)
            {
                // a * b plays both at once; longer chains nest in the same way.
                return new ParallelTweener(tweener, other);
            }
        }

        // runnable objects should inherit from this class 
        public abstract class Runnable : IEnumerator
        {
            public bool Busy { get; protected set; }
            public float Delay { get; protected set; }
            public bool IgnoreTimeScale { get; protected set; }
            public bool IsInitialized { get; protected set; }
            /// <summary>
            /// Only the field matching TickType is meaningful; each tick setter zeroes the other.
            /// </summary>
            public TickType TickType { get; protected set; }
            public int TickFrameCount { get; protected set; }
            public float TickTimeDuration { get; protected set; }
            /// <summary>
            /// Only the limit matching CounterType is nonzero after a counter setter. A value of
            /// zero or less for the selected counter makes the run throw ArgumentException when it
            /// starts.
            /// </summary>
            public CounterType CounterType { get; protected set; }
            public int CounterCallCount { get; protected set; }
            public int CounterFrameCount { get; protected set; }
            public float CounterTimeDuration { get; protected set; }

            IEnumerator _enumerator;

            bool IEnumerator.MoveNext()
            {
                return Enumerator.MoveNext();
            }

            object IEnumerator.Current => Enumerator.Current;

            IEnumerator Enumerator => _enumerator ?? (_enumerator = GetEnumerator());

            protected abstract IEnumerator GetEnumerator();

            public void Reset()
            {
                _enumerator = null;
                OnReset();
                Busy = false;
            }

            protected virtual void OnReset()
            {
                // nothing
            }

            public Coroutine StartWith(MonoBehaviour monoBehaviour)
            {
                if (!monoBehaviour || !monoBehaviour.enabled || !monoBehaviour.gameObject.activeInHierarchy)
                    throw new InvalidOperationException();
                return monoBehaviour.StartCoroutine(this);
            }

            public Coroutine StartGlobal()
            {
                return StartWith(GlobalTweenBehaviour.Instance);
            }
        }

        // run-able class
        public sealed class Runner : Runnable
        {
            public Runner()
            {
            }

            /// <summary>
            /// Private multicast event. Callbacks are added only through AddUpdate and run in
            /// subscription order on each tick.
            /// </summary>
            event RunnableUpdateCallback Update;

            public Runner SetDelay(float delay)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Negative delays are clamped to zero.
                Delay = Mathf.Max(0, delay);
                return this;
            }

            public Runner SetIgnoreTimeScale(bool enabled)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                IgnoreTimeScale = enabled;
                return this;
            }

            public Runner SetTimeTick(float duration)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // The duration is not checked here; zero or less is rejected with
                // ArgumentException when the run starts.
                TickTimeDuration = duration;
                TickType = TickType.Seconds;
                TickFrameCount = 0;
                return this;
            }

            public Runner SetFrameTick(int frameCount)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // The frame count is not checked here; zero or less is rejected with
                // ArgumentException when the run starts.
                TickFrameCount = frameCount;
                TickType = TickType.Frames;
                TickTimeDuration = 0;
                return this;
            }

            public Runner RemoveCounter()
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Makes the runner open-ended again, so it runs until its coroutine is stopped.
                CounterType = CounterType.None;
                CounterCallCount = 0;
                CounterTimeDuration = 0;
                CounterFrameCount = 0;
                return this;
            }

            public Runner SetCallCounter(int callCount)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Each counter setter switches the type and zeroes the other limits, so only one
                // counter is active at a time.
                CounterType = CounterType.Calls;
                CounterCallCount = callCount;
                CounterTimeDuration = 0;
                CounterFrameCount = 0;
                return this;
            }

            public Runner SetFrameCounter(int frameCount)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                CounterType = CounterType.Frames;
                CounterFrameCount = frameCount;
                CounterCallCount = 0;
                CounterTimeDuration = 0;
                return this;
            }

            public Runner SetTimeCounter(float duration)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                CounterType = CounterType.Seconds;
                CounterTimeDuration = duration;
                CounterCallCount = 0;
                CounterFrameCount = 0;
                return this;
            }

            public Runner AddUpdate([NotNull] RunnableUpdateCallback callback)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Callbacks accumulate, and there is no method to remove them; build a new runner
                // to change them.
                Update += callback;
                return this;
            }

            protected override IEnumerator GetEnumerator()
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Runner has no initialization hook, so the flag only records that a run has
                // started.
                if (!IsInitialized)
                {
                    IsInitialized = true;
                }
                if (Delay < 0)
                    throw new ArgumentException();
                if (Delay > 0)
                {
                    // The delay counts down by per-frame delta time and can overshoot by up to one
                    // frame. The first callback runs on the frame the countdown reaches zero or
                    // below.
                    var delay = Delay;
                    while (delay > 0)
                    {
                        yield return null;
                        delay -= IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                    }
                }

                // Tick and counter settings are validated after the delay, so an invalid setup
                // throws only once the delay has passed.
                switch (TickType)
                {
                    case TickType.Frames:
                        if (TickFrameCount <= 0)
                            throw new ArgumentException();
                        break;
                    case TickType.Seconds:
                        if (TickTimeDuration <= 0)
                            throw new ArgumentException();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                switch (CounterType)
                {
                    case CounterType.None:
                        // nothing
                        break;
                    case CounterType.Calls:
                        if (CounterCallCount <= 0)
                            throw new ArgumentException();
                        break;
                    case CounterType.Frames:
                        if (CounterFrameCount <= 0)
                            throw new ArgumentException();
                        break;
                    case CounterType.Seconds:
                        if (CounterTimeDuration <= 0)
                            throw new ArgumentException();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // frames starts at 1 to count the frame of the first call. seconds accumulates
                // only time spent waiting between calls.
                var calls = 0;
                var frames = 1;
                var seconds = 0f;

                while (true)
                {
                    // The first callback fires at once after validation, before any tick wait.
                    OnUpdate();
                    calls++;

                    switch (TickType)
                    {
                        case TickType.Frames:
                        {
                            // With a tick of 1 frame the callback runs every frame; with 3 it runs
                            // every third frame.
                            var count = TickFrameCount;
                            while (count > 0)
                            {
                                yield return null;
                                count--;
                                frames++;
                                seconds += IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                            }
                            break;
                        }
                        case TickType.Seconds:
                        {
                            // Waits until at least TickTimeDuration has passed. With a 0.5 s tick
                            // and 0.2 s frames the wait spans three frames (0.6 s), and the 0.1 s
                            // overshoot is not carried into the next tick.
                            var length = TickTimeDuration;
                            while (length > 0)
                            {
                                yield return null;
                                var delta = IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                                length -= delta;
                                frames++;
                                seconds += delta;
                            }
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Counters are checked after the tick wait, so the run ends one tick after the
                    // last callback. With a one-frame tick, SetCallCounter(3) gives three calls.
                    // SetFrameCounter(3) stops once frames reaches 3, which happens after the
                    // second call.
                    switch (CounterType)
                    {
                        case CounterType.None:
                            // nothing
                            break;
                        case CounterType.Calls:
                            if (calls >= CounterCallCount)
                                yield break;
                            break;
                        case CounterType.Frames:
                            if (frames >= CounterFrameCount)
                                yield break;
                            break;
                        case CounterType.Seconds:
                            if (seconds >= CounterTimeDuration)
                                yield break;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            void OnUpdate()
            {
                // The argument is the delta of the frame in which the callback fires, not the time
                // since the previous callback. With a multi-frame or time tick it covers only the
                // last frame.
                Update?.Invoke(this, IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        // a lambda wrapper for tween with linear fraction
        public class Tweener : Tweenable
        {
            /// <summary>
            /// Shared instance with zero duration and no callbacks. Enumerating it writes the value
            /// 1 and completes on the first MoveNext without yielding.
            /// </summary>
            public static readonly Tweener Empty = new Tweener();

            /// <summary>
            /// AddBegin subscribes to Initialized, which fires once per instance. Begin is raised
            /// at the start of every run but can only be subscribed to from subclasses.
            /// </summary>
            protected event TweenCallback Initialized;
            protected event TweenCallback Begin;
            protected event TweenCallback Start;
            protected event TweenUpdateCallback Update;
            protected event TweenCallback End;
            /// <summary>
            /// True during forward passes and false during the backward pass of BounceBack or
            /// PingPong. PathTweener reads it to pick its index direction.
            /// </summary>
            protected bool Forward { get; private set; }

            /// <summary>
            /// Sealed, so every subclass shares this run loop and changes it only through the
            /// virtual hooks.
            /// </summary>
            protected sealed override IEnumerator GetEnumerator()
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                if (!IsInitialized)
                {
                    // OnInitialize runs once per instance, before validation and before OnBegin.
                    OnInitialize();
                    IsInitialized = true;
                }
                if (Duration < 0 || Delay < 0)
                    throw new ArgumentException();
                // OnBegin sets Busy before the delay, so the tween already counts as running while
                // it waits.
                OnBegin();
                if (Delay > 0)
                {
                    var delay = Delay;
                    while (delay > 0)
                    {
                        yield return null;
                        delay -= IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                    }
                }
                // Start handlers fire after the delay, immediately before the first update.
                OnStart();
                while (true)
                {
                    Forward = true;
                    var time = 0f;
                    // Forward pass: one update per frame at the current elapsed time, then a
                    // yield. With Duration 2 and 0.5 s frames the fractions are 0, 0.25, 0.5 and
                    // 0.75, followed by the exact 1 below.
                    while (time < Duration)
                    {
                        // Inversed mirrors the elapsed time, so GetFraction sees Duration - time
                        // and the values run from 1 toward 0.
                        OnUpdate(GetFraction(Inversed ? Duration - time : time));
                        yield return null;
                        time += IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                    }
                    // The last in-loop fraction is below 1, so the exact endpoint is written here.
                    // With Duration 0 this is the only forward update.
                    OnUpdate(Inversed ? 0 : 1);
                    switch (Loop)
                    {
                        case LoopType.None:
                        {
                            OnEnd();
                            yield break;
                        }
                        case LoopType.BounceBack:
                        case LoopType.PingPong:
                        {
                            // The backward pass counts the same time variable down to zero, then
                            // writes the exact start value.
                            Forward = false;
                            while (time > 0)
                            {
                                OnUpdate(GetFraction(Inversed ? Duration - time : time));
                                yield return null;
                                time -= IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                            }
                            OnUpdate(Inversed ? 1 : 0);
                            // PingPong leaves the switch and starts another forward pass;
                            // BounceBack raises End and stops.
                            if (Loop == LoopType.PingPong)
                                break;
                            OnEnd();
                            yield break;
                        }
                        case LoopType.Loop:
                        {
                            // Loop restarts the forward pass at time zero. Looping types never
                            // call OnEnd, so Busy stays true until Reset.
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            protected virtual float GetFraction(float time)
            {
                // Linear fraction. The run loop calls it only while Duration is positive, so the
                // division never has a zero divisor.
                return time / Duration;
            }

            protected virtual void OnBegin()
            {
                // Busy is set before Begin handlers run, so they already see the tween as running.
                Busy = true;
                if (Begin != null)
                    Begin(this);
            }

            protected virtual void OnInitialize()
            {
                if (Initialized != null)
                    Initialized(this);
            }

            protected virtual void OnStart()
            {
                if (Start != null)
                    Start(this);
            }

            protected virtual void OnUpdate(float value)
            {
                if (Update != null)
                    Update(this, value);
            }

            protected virtual void OnEnd()
            {
                if (End != null)
                    End(this);
                // Busy is cleared after the End handlers, so setters called from inside an End
                // handler still throw.
                Busy = false;
            }

            public Tweener SetDuration(float duration)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Negative durations clamp to zero, which makes the tween jump straight to its end
                // value.
                Duration = Mathf.Max(0, duration);
                return this;
            }

            public Tweener SetDelay(float delay)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Negative delays clamp to zero.
                Delay = Mathf.Max(0, delay);
                return this;
            }

            public Tweener SetLoop(LoopType type)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Only changeable between runs. A compound reads its children's loop types when it
                // is constructed, so changing a child afterwards does not change the compound.
                Loop = type;
                return this;
            }

            public Tweener SetIgnoreTimeScale(bool enabled)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                IgnoreTimeScale = enabled;
                return this;
            }

            public Tweener SetInversed(bool inversed)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Inversed = inversed;
                return this;
            }

            public Tweener AddBegin(TweenCallback callback)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Despite the name, this subscribes to Initialized. The callback fires once per
                // instance on first enumeration, not at the start of each replay.
                Initialized += callback;
                return this;
            }

            public Tweener AddStart(TweenCallback callback)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Start += callback;
                return this;
            }

            public Tweener AddUpdate(TweenUpdateCallback callback)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Update handlers receive the fraction after GetFraction, which is eased for
                // EaseTweener.
                Update += callback;
                return this;
            }

            public Tweener AddEnd(TweenCallback callback)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // End handlers run only when a None or BounceBack run finishes, not for Loop or
                // PingPong and not when the coroutine is stopped.
                End += callback;
                return this;
            }
        }

        // generics
        public abstract class Tweener<T> : Tweener where T : Tweener<T>
        {
            protected Tweener()
            {
                // nothing
            }

            /// <summary>
            /// Each wrapper hides the base setter with one that returns the concrete type, so
            /// chains keep subclass methods in reach. A call through a plain Tweener reference
            /// reaches the base version, which returns the same object.
            /// </summary>
            public new T SetDuration(float duration)
            {
                return (T)base.SetDuration(duration);
            }

            public new T SetDelay(float delay)
            {
                return (T)base.SetDelay(delay);
            }

            public new T SetLoop(LoopType type)
            {
                return (T)base.SetLoop(type);
            }

            public new T SetIgnoreTimeScale(bool enabled)
            {
                return (T)base.SetIgnoreTimeScale(enabled);
            }

            public new T SetInversed(bool inversed)
            {
                return (T)base.SetInversed(inversed);
            }

            public new T AddBegin(TweenCallback callback)
            {
                return (T)base.AddBegin(callback);
            }

            public new T AddStart(TweenCallback callback)
            {
                return (T)base.AddStart(callback);
            }

            public new T AddUpdate(TweenUpdateCallback callback)
            {
                return (T)base.AddUpdate(callback);
            }

            public new T AddEnd(TweenCallback callback)
            {
                return (T)base.AddEnd(callback);
            }
        }

        // a lambda wrapper for tween with easing curve support
        public class EaseTweener : Tweener<EaseTweener>
        {
            public EaseTweener()
            {
                // nothing
            }

            public EasingCurve.EaseType EaseType { get; protected set; }
            public AnimationCurve Curve { get; protected set; }

            /// <summary>
            /// Turns elapsed time into an eased fraction. t / Duration goes through the
            /// AnimationCurve for Custom, or through EasingCurve.GetValue between 0 and 1 for the
            /// named easings.
            /// </summary>
            protected override float GetFraction(float t)
            {
                switch (EaseType)
                {
                    // ReSharper disable once RedundantCaseLabel
                    case EasingCurve.EaseType.Custom:
                        // Mathf.Lerp clamps its parameter, so a custom curve's output is limited
                        // to 0..1 and cannot overshoot. Named easings do not pass through this
                        // Lerp.
                        return Mathf.Lerp(0, 1, Curve.Evaluate(t / Duration));
                    default:
                        return EasingCurve.GetValue(EaseType, 0, 1, t / Duration);
                }
            }

            public EaseTweener SetEase(EasingCurve.EaseType type)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                EaseType = type;
                return this;
            }

            public EaseTweener SetCurve(AnimationCurve curve)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Curve = curve;
                // Setting a curve switches to Custom. A later SetEase replaces it as the easing
                // but leaves Curve stored.
                EaseType = EasingCurve.EaseType.Custom;
                return this;
            }
        }

        // generics
        public abstract class EaseTweener<T> : EaseTweener where T : EaseTweener<T>
        {
            protected EaseTweener()
            {
                // nothing
            }

            /// <summary>
            /// Same re-typing as Tweener&lt;T&gt;, extended below with the easing setters.
            /// </summary>
            public new T SetDuration(float duration)
            {
                return (T)base.SetDuration(duration);
            }

            public new T SetDelay(float delay)
            {
                return (T)base.SetDelay(delay);
            }

            public new T SetLoop(LoopType type)
            {
                return (T)base.SetLoop(type);
            }

            public new T SetIgnoreTimeScale(bool enabled)
            {
                return (T)base.SetIgnoreTimeScale(enabled);
            }

            public new T SetInversed(bool inversed)
            {
                return (T)base.SetInversed(inversed);
            }

            public new T AddBegin(TweenCallback callback)
            {
                return (T)base.AddBegin(callback);
            }

            public new T AddStart(TweenCallback callback)
            {
                return (T)base.AddStart(callback);
            }

            public new T AddUpdate(TweenUpdateCallback callback)
            {
                return (T)base.AddUpdate(callback);
            }

            public new T AddEnd(TweenCallback callback)
            {
                return (T)base.AddEnd(callback);
            }

            public new T SetEase(EasingCurve.EaseType type)
            {
                return (T)base.SetEase(type);
            }

            public new T SetCurve(AnimationCurve curve)
            {
                return (T)base.SetCurve(curve);
            }
        }

        // generics
        public abstract class PersistentTweener<T> : EaseTweener<T> where T : PersistentTweener<T>
        {
            protected PersistentTweener()
            {
                // nothing
            }

            /// <summary>
            /// When false, subclasses that own helper objects destroy them at the end of each run.
            /// When true they keep them, and the caller disposes them.
            /// </summary>
            public bool Persistent { get; private set; }

            public T SetPersistent(bool enabled)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Persistent = enabled;
                return (T)this;
            }
        }

        // a container for other tweens
        public abstract class CompoundTweener<T> : Tweener<T> where T : CompoundTweener<T>
        {
            /// <summary>
            /// Child tweenables, driven by calling their MoveNext from this tween's OnUpdate rather
            /// than through coroutines of their own.
            /// </summary>
            protected readonly Tweenable[] tweenables;

            protected CompoundTweener(params Tweenable[] tweenables)
            {
                this.tweenables = tweenables;
                // The compound adopts the highest child loop type in enum order; children with
                // None and PingPong make the compound PingPong.
                foreach (var tweenable in tweenables)
                    Loop = (LoopType) Mathf.Max((int) tweenable.Loop, (int) Loop);
            }

            protected override void OnReset()
            {
                base.OnReset();
                // Every child is reset, so a replay of the compound starts each child from
                // scratch.
                foreach (IEnumerator tweenable in tweenables)
                    tweenable.Reset();
            }

            protected override void OnBegin()
            {
                // Only Tweener children receive the flag. SetInversed throws on a busy child, so
                // children must not be running separately when the compound begins.
                foreach (var tweener in tweenables.OfType<Tweener>())
                    tweener.SetInversed(Inversed);
                base.OnBegin();
            }
        }

        // tweens objects one by one
        public sealed class SequanceTweener : CompoundTweener<SequanceTweener>
        {
            public SequanceTweener(params Tweenable[] tweenables) : base(tweenables)
            {
                // Loop and PingPong children never finish, so they are allowed only in the last
                // position; BounceBack ends and is allowed anywhere.
                if (tweenables.Where((t, i) => t.Loop > LoopType.BounceBack && i < tweenables.Length - 1).Any())
                    throw new InvalidOperationException("only the last tween in the tween sequence can be infinite");
                // Duration is the sum of child durations plus delays. A 1 s tween with a 0.5 s
                // delay followed by a 2 s tween gives 3.5 s.
                foreach (var tweenable in tweenables)
                    Duration += tweenable.Duration + tweenable.Delay;
            }

            protected override void OnUpdate(float value)
            {
                // Each frame the children are stepped in order until one reports it is still
                // running. Finished children return false and are passed over, so at most one
                // child advances per frame.
                foreach (IEnumerator tweenable in tweenables)
                    if (tweenable.MoveNext())
                        break;
                // The compound's own update callbacks still receive the compound's overall
                // fraction.
                base.OnUpdate(value);
            }
        }

        // tweens objects all at once
        public sealed class ParallelTweener : CompoundTweener<ParallelTweener>
        {
            public ParallelTweener(params Tweenable[] tweenables) : base(tweenables)
            {
                // Duration is the longest child duration plus delay; children of 1 s with a 0.5 s
                // delay and of 1.2 s give 1.5 s.
                foreach (var tweenable in tweenables)
                    Duration = Mathf.Max(Duration, tweenable.Duration + tweenable.Delay);
            }

            protected override void OnUpdate(float value)
            {
                // Every child steps once per frame, whether or not the others have finished.
                foreach (IEnumerator tweenable in tweenables)
                    tweenable.MoveNext();
                base.OnUpdate(value);
            }
        }

        // path tweener class
        public sealed class PathTweener : Tweener<PathTweener>
        {
            /// <summary>
            /// Number of segments between consecutive path points.
            /// </summary>
            readonly int _count;
            /// <summary>
            /// Current segment, kept between updates so it moves step by step. Forward passes use
            /// 0..count-1 as the segment start, backward passes use 1..count as the segment end.
            /// </summary>
            int _index;

            public PathTweener(int count)
            {
                // At least one segment is required. The path helpers pass Length - 1, so arrays
                // with fewer than two points throw here.
                if (count < 1)
                    throw new ArgumentException();
                _count = count;
            }

            event TweenPathUpdateCallback PathUpdate;

            public PathTweener AddUpdate(TweenPathUpdateCallback callback)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                PathUpdate += callback;
                return this;
            }

            protected override void OnUpdate(float value)
            {
                if (Forward)
                {
                    // A fraction at or below 0, as at a loop restart, sends the index back to the
                    // first segment.
                    if (value <= 0)
                        _index = 0;
                    // Moves the index up until value lies in [index / count, (index + 1) / count),
                    // stopping at the last segment so that value 1 maps to its end. With count 4
                    // and value 0.6 the index becomes 2 and the local fraction is 0.6 * 4 - 2 =
                    // 0.4.
                    while (value >= (_index + 1f) / _count && _index < _count - 1)
                        _index++;
                    // Moves the index back down for decreasing values, as in an Inversed run.
                    while (value < (float) _index / _count && _index > 0)
                        _index--;
                    PathUpdate?.Invoke(this, _index, _index + 1, value * _count - _index);
                }
                else
                {
                    // In a backward pass the index is a segment end, and a value at or above 1
                    // starts from the last point.
                    if (value >= 1)
                        _index = _count;
                    // With count 4 and value 0.6 from index 4, the index drops to 3. The callback
                    // then gets (3, 2, 3 - 2.4 = 0.6): 0.6 of the way from point 3 back toward
                    // point 2.
                    while (value < (_index - 1f) / _count && _index > 1)
                        _index--;
                    // Raises the index when value has moved past its segment end. It also keeps
                    // the index at least 1, so index - 1 stays a valid point.
                    while ((_index < 1 || value >= (float) _index / _count) && _index < _count)
                        _index++;
                    PathUpdate?.Invoke(this, _index, _index - 1, _index - value * _count);
                }
                // Base update callbacks still receive the overall fraction.
                base.OnUpdate(value);
            }
        }

        // bezier curve
        [Serializable]
        public class BezierCurve
        {
            /// <summary>
            /// p0 and p1 are the endpoints and c0 and c1 the control points; the constructor takes
            /// them in this same order.
            /// </summary>
            public Vector3 p0, p1, c0, c1;

            public BezierCurve(Vector3 p0, Vector3 p1, Vector3 c0, Vector3 c1)
            {
                this.p0 = p0;
                this.p1 = p1;
                this.c0 = c0;
                this.c1 = c1;
            }

            /// <summary>
            /// Cubic Bezier in Bernstein form: t = 0 gives p0 and t = 1 gives p1. t = 0.5 gives
            /// 0.125 p0 + 0.375 c0 + 0.375 c1 + 0.125 p1. t is not clamped.
            /// </summary>
            public Vector3 Evaluate(float t)
            {
                var u = 1f - t;
                var t2 = t * t;
                var u2 = u * u;
                var u3 = u2 * u;
                var t3 = t2 * t;

                var result = u3 * p0;
                result += 3f * u2 * t * c0;
                result += 3f * u * t2 * c1;
                result += t3 * p1;

                return result;
            }
        }

        // bezier point
        [Serializable]
        public class BezierPoint
        {
            /// <summary>
            /// Serializable data only: a point with a handle on each side.
            /// </summary>
            public Vector3 point;
            public Vector3 leftHandle;
            public Vector3 rightHandle;
        }

        sealed class GlobalTweenBehaviour : MonoBehaviour
        {
            /// <summary>
            /// Cached instance. Unity's overloaded bool test treats a destroyed component as false,
            /// which triggers re-creation.
            /// </summary>
            static MonoBehaviour _instance;

            public static MonoBehaviour Instance
            {
                get
                {
                    // Created on first access on a new GameObject hidden from the Hierarchy
                    // window.
                    if (!_instance)
                        _instance = new GameObject(typeof(GlobalTweenBehaviour).Name)
                        {
                            hideFlags = HideFlags.HideInHierarchy
                        }.AddComponent<GlobalTweenBehaviour>();
                    return _instance;
                }
            }

            void OnDestroy()
            {
                // Cleared so that the next Instance access builds a fresh object, for example
                // after a scene unload destroys this one.
                _instance = null;
            }
        }

        public class SpaceTweener : EaseTweener<SpaceTweener>
        {
            public SpaceTweener()
            {
                // nothing
            }

            /// <summary>
            /// Read by the Transform tween callbacks on every update to choose local or world
            /// values. It keeps the default enum value until SetSpace is called.
            /// </summary>
            public Space Space { get; private set; }

            public SpaceTweener SetSpace(Space space)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Space = space;
                return this;
            }
        }

        internal sealed class TransformTweener : SpaceTweener
        {
            public TransformTweener()
            {
                // nothing
            }

            /// <summary>
            /// Scratch slots for a start value captured by a Transform tween's initialization
            /// callback; each tween uses only one of them.
            /// </summary>
            public Vector3 Vector3 { get; set; }
            public Quaternion Quaternion { get; set; }
        }

        public sealed class AlphaTweener : PersistentTweener<AlphaTweener>, IDisposable
        {
            /// <summary>
            /// The CanvasGroup that updates write to, found or created during initialization.
            /// </summary>
            CanvasGroup _group;

            public AlphaTweener(RectTransform transform)
            {
                Transform = transform;
            }

            /// <summary>
            /// True when this tweener added the CanvasGroup itself, which is the only case in which
            /// Dispose destroys it.
            /// </summary>
            public bool Generated { get; private set; }
            public RectTransform Transform { get; private set; }
            public float From { get; private set; }
            public float To { get; private set; }

            public AlphaTweener SetFrom(float from)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Endpoints are clamped to 0..1, though an overshooting ease can still carry the
                // written alpha past them.
                From = Mathf.Clamp01(from);
                return this;
            }

            public AlphaTweener SetTo(float to)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                To = Mathf.Clamp01(to);
                return this;
            }

            protected override void OnInitialize()
            {
                // An existing CanvasGroup is reused and left in place on Dispose; only a group
                // added here is marked as generated.
                _group = Transform.GetComponent<CanvasGroup>();
                if (!_group)
                {
                    _group = Transform.gameObject.AddComponent<CanvasGroup>();
                    Generated = true;
                }
                base.OnInitialize();
            }

            protected override void OnBegin()
            {
                // If Dispose destroyed the group after an earlier run, initialization runs again.
                // That also raises the Initialized callbacks again.
                if (!_group)
                    OnInitialize();
                base.OnBegin();
            }

            protected override void OnEnd()
            {
                // Disposal happens before the End callbacks run and before Busy is cleared.
                if (!Persistent)
                    Dispose();
                base.OnEnd();
            }

            protected override void OnUpdate(float value)
            {
                // Writes the group directly; the base Update callbacks then receive the same
                // fraction.
                _group.alpha = Mathf.LerpUnclamped(From, To, value);
                base.OnUpdate(value);
            }

            public void Dispose()
            {
                // Only a group this tweener created is destroyed; a pre-existing group keeps its
                // final alpha.
                if (Generated && _group)
                    Object.Destroy(_group);
            }
        }

        public sealed class MaskTweener : PersistentTweener<MaskTweener>, IDisposable
        {
            /// <summary>
            /// Defaults: sorting order 999 draws the mask above canvases with a lower sortingOrder;
            /// layer -1 means the camera's own layer; raycasts are blocked; plane distance is 0.3.
            /// </summary>
            int _sortingOrder = 999;
            int _layer = -1;
            bool _blockRaycast = true;
            float _planeDistance = 0.3f;
            Image _image;

            public MaskTweener()
            {
                // nothing
            }

            public int SortingOrder
            {
                get { return _sortingOrder; }
                private set { _sortingOrder = value; }
            }

            public int Layer
            {
                get { return _layer; }
                // The setter clamps to 0..31, so once SetLayer has been called the -1 camera-layer
                // default cannot come back.
                private set { _layer = Mathf.Clamp(value, 0, 31); }
            }

            public bool BlockRaycast
            {
                get { return _blockRaycast; }
                private set { _blockRaycast = value; }
            }

            public float PlaneDistance
            {
                get { return _planeDistance; }
                // Floored at 0.3; SetPlaneDistance applies the same floor.
                private set { _planeDistance = Mathf.Max(value, 0.3f); }
            }

            public Camera Camera { get; private set; }
            public Color From { get; private set; }
            public Color To { get; private set; }

            public MaskTweener SetLayer(int layer)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Layer = layer;
                return this;
            }

            public MaskTweener SetBlockRaycast(bool enabled)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                BlockRaycast = enabled;
                return this;
            }

            public MaskTweener SetPlaneDistance(float distance)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                PlaneDistance = Mathf.Max(0.3f, distance);
                return this;
            }

            public MaskTweener SetCamera(Camera camera)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Camera = camera;
                return this;
            }

            public MaskTweener SetOrder(int order)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                SortingOrder = order;
                return this;
            }

            public MaskTweener SetFrom(Color color)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                From = color;
                return this;
            }

            public MaskTweener SetTo(Color color)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                To = color;
                return this;
            }

            protected override void OnBegin()
            {
                // The overlay is built lazily on the first run, and again whenever Dispose has
                // destroyed it.
                if (!_image)
                    Build();
                base.OnBegin();
            }

            protected override void OnEnd()
            {
                if (!Persistent)
                    Dispose();
                base.OnEnd();
            }

            protected override void OnUpdate(float value)
            {
                // Only the color animates. With From (0, 0, 0, 0) and To (0, 0, 0, 1) the screen
                // fades to black.
                _image.color = Color.LerpUnclamped(From, To, value);
                base.OnUpdate(value);
            }

            void Build()
            {
                // The Image sits on the canvas root, whose rect a screen-space canvas sizes to the
                // screen, so it covers the whole view.
                var canvas = new GameObject("--mask--", typeof(Canvas), typeof(GraphicRaycaster), typeof(Image))
                    .GetComponent<Canvas>();
                if (Camera)
                {
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                    canvas.worldCamera = Camera;
                    // Layer is below zero only while SetLayer has not been called, and then the
                    // camera's layer is used.
                    canvas.gameObject.layer = Layer < 0 ? Camera.gameObject.layer : Layer;
                    canvas.planeDistance = PlaneDistance;
                }
                else
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingOrder = SortingOrder;
                _image = canvas.GetComponent<Image>();
                // With raycastTarget on, the GraphicRaycaster lets the image catch pointer events,
                // so lower-ordered UI receives no clicks while the mask exists.
                _image.raycastTarget = BlockRaycast;
            }

            public void Dispose()
            {
                // Destroys the whole canvas object, not only the image.
                if (_image)
                    Object.Destroy(_image.gameObject);
            }
        }

        /// <summary>
        /// Left and Right names align this rect's side with the parent's left edge, pivot position
        /// or right edge. Center names place this rect's pivot at those positions. None keeps the
        /// current x.
        /// </summary>
        public enum HorizontalAlignment
        {
            None,
            LeftOnLeft,
            LeftOnCenter,
            LeftOnRight,
            CenterOnLeft,
            CenterOnCenter,
            CenterOnRight,
            RightOnLeft,
            RightOnCenter,
            RightOnRight
        }

        public sealed class HorizontalTweener : EaseTweener<HorizontalTweener>
        {
            /// <summary>
            /// World x endpoints, resolved once in OnInitialize.
            /// </summary>
            float _from;
            float _to;

            public HorizontalTweener(RectTransform transform)
            {
                Transform = transform;
            }

            public RectTransform Transform { get; private set; }
            public RectTransform Parent { get; private set; }
            public HorizontalAlignment From { get; private set; }
            public HorizontalAlignment To { get; private set; }
            public float Offset { get; private set; }

            public HorizontalTweener SetParent(RectTransform parent)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Parent = parent;
                return this;
            }

            public HorizontalTweener SetFrom(HorizontalAlignment alignment)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                From = alignment;
                return this;
            }

            public HorizontalTweener SetTo(HorizontalAlignment alignment)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                To = alignment;
                return this;
            }

            public HorizontalTweener SetOffset(float offset)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Offset = offset;
                return this;
            }

            /// <summary>
            /// Resolves both alignments into world x values once per instance, from the world
            /// corners of this rect (src) and its parent (dst). Corners come ordered bottom-left,
            /// top-left, top-right, bottom-right, so index 0 gives the left edge and index 3 the
            /// right.
            /// </summary>
            protected override void OnInitialize()
            {
                // An explicit parent takes precedence. Otherwise the direct parent must be a
                // RectTransform, or ArgumentException is thrown.
                var parent = Parent ?? Transform.parent as RectTransform;
                if (!parent)
                    throw new ArgumentException();
                var src = new Vector3[4];
                Transform.GetWorldCorners(src);
                var dst = new Vector3[4];
                parent.GetWorldCorners(dst);

                switch (From)
                {
                    case HorizontalAlignment.None:
                        _from = Transform.position.x;
                        break;
                    case HorizontalAlignment.LeftOnLeft:
                        // Transform.position.x - src[0].x is the distance from this rect's pivot
                        // to its left edge, so adding it to the parent's left edge puts the two
                        // left edges together. With the parent spanning 0..100 and the rect's left
                        // edge at 40 with pivot at 50: 0 + 50 - 40 = 10.
                        _from = dst[0].x + Transform.position.x - src[0].x;
                        break;
                    case HorizontalAlignment.LeftOnCenter:
                        _from = parent.position.x + Transform.position.x - src[0].x;
                        break;
                    case HorizontalAlignment.LeftOnRight:
                        _from = dst[3].x + Transform.position.x - src[0].x;
                        break;
                    case HorizontalAlignment.CenterOnLeft:
                        _from = dst[0].x;
                        break;
                    case HorizontalAlignment.CenterOnCenter:
                        _from = parent.position.x;
                        break;
                    case HorizontalAlignment.CenterOnRight:
                        _from = dst[3].x;
                        break;
                    case HorizontalAlignment.RightOnLeft:
                        _from = dst[0].x - Transform.position.x + src[0].x;
                        break;
                    case HorizontalAlignment.RightOnCenter:
                        _from = parent.position.x - Transform.position.x + src[0].x;
                        break;
                    case HorizontalAlignment.RightOnRight:
                        // Right cases subtract the same pivot-to-left distance from the target.
                        // With a centred pivot that distance is half the width, so the right edge
                        // lands on the target: parent right 100, pivot 50 and left edge 40 give
                        // 90, putting the right edge at 100.
                        _from = dst[3].x - Transform.position.x + src[0].x;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                switch (To)
                {
                    case HorizontalAlignment.None:
                        _to = Transform.position.x;
                        break;
                    case HorizontalAlignment.LeftOnLeft:
                        _to = dst[0].x + Transform.position.x - src[0].x;
                        break;
                    case HorizontalAlignment.LeftOnCenter:
                        _to = parent.position.x + Transform.position.x - src[0].x;
                        break;
                    case HorizontalAlignment.LeftOnRight:
                        _to = dst[3].x + Transform.position.x - src[0].x;
                        break;
                    case HorizontalAlignment.CenterOnLeft:
                        _to = dst[0].x;
                        break;
                    case HorizontalAlignment.CenterOnCenter:
                        _to = parent.position.x;
                        break;
                    case HorizontalAlignment.CenterOnRight:
                        _to = dst[3].x;
                        break;
                    case HorizontalAlignment.RightOnLeft:
                        _to = dst[0].x - Transform.position.x + src[0].x;
                        break;
                    case HorizontalAlignment.RightOnCenter:
                        _to = parent.position.x - Transform.position.x + src[0].x;
                        break;
                    case HorizontalAlignment.RightOnRight:
                        _to = dst[3].x - Transform.position.x + src[0].x;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                // The offset is in this rect's local units, converted to world units, and is added
                // to the end position only.
                _to += Transform.TransformVector(Offset, 0, 0).x;
                base.OnInitialize();
            }

            protected override void OnUpdate(float value)
            {
                // Only x is interpolated. y and z are taken from the current position every frame,
                // so vertical motion from other code is kept.
                var a = Transform.position;
                var b = Transform.position;
                a.x = _from;
                b.x = _to;
                Transform.position = Vector3.LerpUnclamped(a, b, value);
                base.OnUpdate(value);
            }
        }

        /// <summary>
        /// Same scheme as HorizontalAlignment, on the y axis with Top and Bottom.
        /// </summary>
        public enum VerticalAlignment
        {
            None,
            TopOnTop,
            TopOnCenter,
            TopOnBottom,
            CenterOnTop,
            CenterOnCenter,
            CenterOnBottom,
            BottomOnTop,
            BottomOnCenter,
            BottomOnBottom
        }

        public sealed class VerticalTweener : EaseTweener<VerticalTweener>
        {
            float _from;
            float _to;

            public VerticalTweener(RectTransform transform)
            {
                Transform = transform;
            }

            public RectTransform Transform { get; private set; }
            public RectTransform Parent { get; private set; }
            public VerticalAlignment From { get; private set; }
            public VerticalAlignment To { get; private set; }
            public float Offset { get; private set; }

            public VerticalTweener SetParent(RectTransform parent)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Parent = parent;
                return this;
            }

            public VerticalTweener SetFrom(VerticalAlignment alignment)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                From = alignment;
                return this;
            }

            public VerticalTweener SetTo(VerticalAlignment alignment)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                To = alignment;
                return this;
            }

            public VerticalTweener SetOffset(float offset)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Offset = offset;
                return this;
            }

            /// <summary>
            /// Same resolution as HorizontalTweener. Corner 1 gives the top edge and corner 0 the
            /// bottom, and Transform.position.y - src[1].y is the distance from the pivot to the
            /// top edge.
            /// </summary>
            protected override void OnInitialize()
            {
                var parent = Parent ?? Transform.parent as RectTransform;
                if (!parent)
                    throw new ArgumentException();
                var src = new Vector3[4];
                Transform.GetWorldCorners(src);
                var dst = new Vector3[4];
                parent.GetWorldCorners(dst);

                switch (From)
                {
                    case VerticalAlignment.None:
                        _from = Transform.position.y;
                        break;
                    case VerticalAlignment.TopOnTop:
                        _from = dst[1].y + Transform.position.y - src[1].y;
                        break;
                    case VerticalAlignment.TopOnCenter:
                        _from = parent.position.y + Transform.position.y - src[1].y;
                        break;
                    case VerticalAlignment.TopOnBottom:
                        _from = dst[0].y + Transform.position.y - src[1].y;
                        break;
                    case VerticalAlignment.CenterOnTop:
                        _from = dst[1].y;
                        break;
                    case VerticalAlignment.CenterOnCenter:
                        _from = parent.position.y;
                        break;
                    case VerticalAlignment.CenterOnBottom:
                        _from = dst[0].y;
                        break;
                    case VerticalAlignment.BottomOnTop:
                        _from = dst[1].y - Transform.position.y + src[1].y;
                        break;
                    case VerticalAlignment.BottomOnCenter:
                        _from = parent.position.y - Transform.position.y + src[1].y;
                        break;
                    case VerticalAlignment.BottomOnBottom:
                        _from = dst[0].y - Transform.position.y + src[1].y;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                switch (To)
                {
                    case VerticalAlignment.None:
                        _to = Transform.position.y;
                        break;
                    case VerticalAlignment.TopOnTop:
                        _to = dst[1].y + Transform.position.y - src[1].y;
                        break;
                    case VerticalAlignment.TopOnCenter:
                        _to = parent.position.y + Transform.position.y - src[1].y;
                        break;
                    case VerticalAlignment.TopOnBottom:
                        _to = dst[0].y + Transform.position.y - src[1].y;
                        break;
                    case VerticalAlignment.CenterOnTop:
                        _to = dst[1].y;
                        break;
                    case VerticalAlignment.CenterOnCenter:
                        _to = parent.position.y;
                        break;
                    case VerticalAlignment.CenterOnBottom:
                        _to = dst[0].y;
                        break;
                    case VerticalAlignment.BottomOnTop:
                        _to = dst[1].y - Transform.position.y + src[1].y;
                        break;
                    case VerticalAlignment.BottomOnCenter:
                        _to = parent.position.y - Transform.position.y + src[1].y;
                        break;
                    case VerticalAlignment.BottomOnBottom:
                        _to = dst[0].y - Transform.position.y + src[1].y;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                // The offset is converted along y only and shifts the end position.
                _to += Transform.TransformVector(0, Offset, 0).y;
                base.OnInitialize();
            }

            protected override void OnUpdate(float value)
            {
                var a = Transform.position;
                var b = Transform.position;
                a.y = _from;
                b.y = _to;
                // Only y is interpolated; x and z come from the current position each frame.
                Transform.position = Vector3.LerpUnclamped(a, b, value);
                base.OnUpdate(value);
            }
        }

        public sealed class ShadowTweener : EaseTweener<ShadowTweener>, IDisposable
        {
            /// <summary>
            /// Embedded base64 image data, used as the default shadow texture when none is set; it
            /// is decoded into a new texture during initialization.
            /// </summary>
            const string Shadow =
                "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAQAAAAAYLlVAAAABGdBTUEAALGPC/xhBQAAACBjSFJNAAB6JgAAgIQAAPoAAACA6AAAdTAAAOpgAAA6mAAAF3CculE8AAAAAmJLR0QAAKqNIzIAAAAJcEhZcwAADdcAAA3XAUIom3gAAAAHdElNRQfgBgoVECqx+R76AAACDUlEQVRo3u2ZsUsjQRTGfzsphOB1Z5MggcA1FtddZ5U6XmFjbbAQa8HS/8D/wdJOLCxD+mBz4DUHATk2hVrdhWAE/SyWTdYY7jbJ7r4p8k2TkDC/772ZZHbeC8ScWqdBncp4QH88erQZzDmf0o+qDnWtJ/1LT7rWoarpZ033tbKO1dWr0upVXR2rnI2Bkg4UpkYnFepApWUNNHW7EDzWrZqLG6ipsxQ8Vke1RQxs6z4TvCTda3teAy2NMsNL0kit9AZKOssUHuts1pachb/MBS9Jlx8tfDSQT/STLPzHQCtXvKTpvTC987PderM0ev+LCBKHUY0uG/OeTQvogW/cxW9c4oPzQvCwwfms07CZe/KTak4vQYkfbBUSf6SffOUluQT7heJhi/3oRZSBMr+oFGoA+nxhGGfgqHA8VDiC2MBe4fgxNRBU+U1gYEBsEjpgxwQPATvREnw3wRORA63zyJqRgRGfHQ0zPKzRcNTN8AB1Z/APkFRlZcDcQKA/fDI08NctP8dycvRN+f2VgZUBR8/UQM+D43hA2yz+NgMHXJkZuPLkoTTkxiT+G8L4XnBhYuACvLmaDTktPP5ThpMMeHA9f+Gk0PhPIjzvilTZVIbTqONpkeqOXZ5zxz+zO8HjW6HSg1KtB8Vq83K9Bw0LL1o2yLxpFVeQDdt28ZY0bVxGw7R1Oxm5NK8D6/b9G3F/W+WeCVSJAAAAJXRFWHRkYXRlOmNyZWF0ZQAyMDE2LTA2LTEwVDIxOjE2OjQyKzAyOjAwW0ag6AAAACV0RVh0ZGF0ZTptb2RpZnkAMjAxNi0wNi0xMFQyMToxNjo0MiswMjowMCobGFQAAAAZdEVYdFNvZnR3YXJlAHd3dy5pbmtzY2FwZS5vcmeb7jwaAAAAAElFTkSuQmCC";

            RectTransform _mask;
            RectTransform _shadow;
            RawImage _image;
            Vector3 _fromScale;
            Vector3 _toScale;
            Color _toColor;
            /// <summary>
            /// True when the texture was created here, so that Dispose destroys it.
            /// </summary>
            bool _generated;
            /// <summary>
            /// The default shadow color is half-transparent black, and SetColor caps alpha at 0.5.
            /// </summary>
            Color _color = new Color(0f, 0f, 0f, 0.5f);
            /// <summary>
            /// The scale reached at the end of the tween when Overflow is false.
            /// </summary>
            float _spread = 1.5f;
            /// <summary>
            /// When true, the end scale comes from the rect size instead of Spread.
            /// </summary>
            bool _overflow = true;

            public ShadowTweener(RectTransform transform)
            {
                Transform = transform;
            }

            public RectTransform Transform { get; private set; }
            public Texture2D Texture { get; private set; }
            public Vector2 Position { get; private set; }

            public bool Overflow
            {
                get { return _overflow; }
                private set { _overflow = value; }
            }

            public float Spread
            {
                get { return _spread; }
                private set { _spread = value; }
            }

            public Color Color
            {
                get { return _color; }
                private set { _color = value; }
            }

            public ShadowTweener SetColor(Color color)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                // Alpha is capped at 0.5, so an opaque color is stored with alpha 0.5.
                color.a = Mathf.Min(0.5f, color.a);
                Color = color;
                return this;
            }

            public ShadowTweener SetTexture(Texture2D texture)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Texture = texture;
                return this;
            }

            public ShadowTweener SetSpread(float spread)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Spread = Mathf.Max(0, spread);
                return this;
            }

            public ShadowTweener SetOverflow(bool overflow)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Overflow = overflow;
                return this;
            }

            public ShadowTweener SetPosition(Vector2 position)
            {
                if (Busy)
                    throw new InvalidOperationException("Tweening is not stopped yet");
                Position = position;
                return this;
            }

            protected override void OnInitialize()
            {
                // A RectMask2D child stretched over the whole rect clips the growing shadow to the
                // rect's bounds. It is made the last sibling so it draws above the other children.
                _mask = new GameObject("--mask--", typeof(RectMask2D)).GetComponent<RectTransform>();
                _mask.SetParent(Transform, false);
                _mask.SetAsLastSibling();
                _mask.anchorMin = Vector2.zero;
                _mask.anchorMax = Vector2.one;
                _mask.sizeDelta = Vector2.zero;
                _shadow = new GameObject("--shadow--", typeof(RawImage)).GetComponent<RectTransform>();
                _shadow.SetParent(_mask, false);
                // Position is the shadow's local offset inside the mask; zero puts it at the
                // mask's pivot.
                _shadow.localPosition = Position;
                if (!Texture)
                {
                    Texture = new Texture2D(64, 64);
                    // LoadImage replaces the 64x64 placeholder's contents and size with the
                    // decoded image. Passing true marks the texture non-readable.
                    Texture.LoadImage(Convert.FromBase64String(Shadow), true);
                    _generated = true;
                }
                _image = _shadow.GetComponent<RawImage>();
                _image.texture = Texture;
                // SetNativeSize gives the RawImage the texture's pixel size, so a localScale of 1
                // matches the texture size.
                _image.SetNativeSize();
                _image.color = Color;
                _image.raycastTarget = false;
                _fromScale = Vector3.zero;
                if (Overflow)
                {
                    // Scales the texture so that its shorter side spans 1.2 times the rect's
                    // longer side. A 300 by 200 rect with a 64 by 64 texture gives 300 / 64 * 1.2
                    // = 5.625.
                    _toScale = Mathf.Max(Transform.rect.width, Transform.rect.height) /
                               Mathf.Min(Texture.width, Texture.height) * Vector3.one * 1.2f;
                }
                else
                    _toScale = Vector3.one * Spread;
                // The shadow grows from zero scale while fading from Color to the same color with
                // alpha 0.
                _toColor = Color;
                _toColor.a = 0;
                base.OnInitialize();
            }

            protected override void OnBegin()
            {
                // The helper objects are rebuilt if the Dispose of an earlier run destroyed them.
                if (!_mask)
                    OnInitialize();
                base.OnBegin();
            }

            protected override void OnUpdate(float value)
            {
                _shadow.localScale = Vector3.LerpUnclamped(_fromScale, _toScale, value);
                _image.color = Color.LerpUnclamped(Color, _toColor, value);
                base.OnUpdate(value);
            }

            protected override void OnEnd()
            {
                // Unlike the persistent tweeners, the shadow is always torn down at the end of a
                // run.
                Dispose();
                base.OnEnd();
            }

            public void Dispose()
            {
                if (_mask)
                    Object.Destroy(_mask.gameObject);
                // A caller-supplied texture is left alone; only the generated one is destroyed.
                if (_generated && Texture)
                    Object.Destroy(Texture);
            }
        }
    }
}
