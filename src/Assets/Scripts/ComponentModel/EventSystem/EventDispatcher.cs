/*
 * Routes events from senders to the callbacks of subscribed objects. Delivery happens at once, on
 * the next frame update, or after a delay. A hidden MonoBehaviour created after scene load drives
 * the per-frame work. Each frame it first drains the queue and fires due scheduled events, then
 * runs subscribe or unsubscribe requests that were deferred because a dispatch was in progress.
 * EventSubscriberExtension uses reflection to turn an object's attributed methods into callbacks.
 * EventSubscriberPool stores those callbacks per subscriber and counts active iterations, so its
 * dictionary is not changed while it is being enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Ixvalin.ComponentModel.Observable;
using JetBrains.Annotations;
using UnityEngine;

namespace Ixvalin.ComponentModel.EventSystem
{
    public static class EventDispatcher
    {
        /// <summary>
        /// The pool that every dispatch iterates; whether it is iterating decides if subscription
        /// changes apply now or wait.
        /// </summary>
        static readonly EventSubscriberPool EventSubscriberPool = new EventSubscriberPool();
        /// <summary>
        /// Events waiting for the next Update, drained in first-in, first-out order.
        /// </summary>
        static readonly Queue<EventArgs> Events = new Queue<EventArgs>();
        static readonly List<ScheduledEvent> ScheduledEvents = new List<ScheduledEvent>();
        static Dispatcher _dispatcher;
        /// <summary>
        /// Subscription changes requested during a dispatch; invoked and cleared once per frame.
        /// </summary>
        static event Action OneShotEvent;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void Init()
        {
            // Unity's bool conversion is false for a destroyed dispatcher as well as for null, so
            // a lost object is recreated.
            if(_dispatcher)
                return;

            _dispatcher = new GameObject("EventQueueDispatcher"){ hideFlags = HideFlags.HideAndDontSave }.AddComponent<Dispatcher>();
            _dispatcher.UpdateHandler += DispatcherOnUpdateHandler;
            // Added second so that, within a frame, deferred subscription changes run only after
            // all queued and due events are dispatched.
            _dispatcher.UpdateHandler += OnOneShotEvent;
        }

        static void DispatcherOnUpdateHandler()
        {
            // Events queued by handlers during this loop are dequeued in the same frame, so the
            // loop runs until no handler queues more.
            while(Events.Count > 0)
                TriggerEvent(Events.Dequeue());

            // The snapshot lets due events be removed from the list first and triggered
            // afterwards; events scheduled by handlers go to the list, not this array.
            var scheduledEvents = ScheduledEvents.ToArray();
            ScheduledEvents.RemoveAll(@event => @event.Delay <= 0);

            foreach(var @event in scheduledEvents)
            {
                // Example: scheduled with delay 0.5 and deltaTime 0.2, the delay ticks to 0.3,
                // 0.1, then -0.1, and the event fires on the fourth update; a delay of zero or
                // less fires on the next update.
                if(@event.Delay <= 0)
                    TriggerEvent(@event);
            }

            // Only events not yet due remain here, plus any that handlers scheduled above, and
            // each loses this frame's deltaTime.
            ScheduledEvents.ForEach(@event => @event.Tick(Time.deltaTime));
        }

        internal static void TriggerEvent(EventArgs args)
        {
            // foreach calls the pool's GetEnumerator, which raises its depth, and the using
            // block's Dispose lowers it again; nested triggers from callbacks stack, and
            // IsIterating stays true until the outermost dispatch ends.
            using(EventSubscriberPool)
                foreach(var collection in EventSubscriberPool)
                    collection.Notify(args);
        }

        public static void TriggerEvent<T>(this IEventSource<T> sender, [NotNull] T @event)
            where T : IConvertible
        {
            TriggerEvent(new EventArgs(sender, @event));
        }

        public static void TriggerEvent<T>(this IEventSource<T> sender, [NotNull] T @event, object data)
            where T : IConvertible
        {
            TriggerEvent(new EventArgs(sender, @event, data));
        }

        internal static void QueueEvent(EventArgs args)
        {
            Events.Enqueue(args);
        }

        public static void QueueEvent<T>(this IEventSource<T> sender, [NotNull] T @event)
            where T : IConvertible
        {
            QueueEvent(new EventArgs(sender, @event));
        }

        public static void QueueEvent<T>(this IEventSource<T> sender, [NotNull] T @event, object data)
            where T : IConvertible
        {
            QueueEvent(new EventArgs(sender, @event, data));
        }

        /// <summary>
        /// The delay is counted in Time.deltaTime units, seconds, and is first checked on the next
        /// Update.
        /// </summary>
        internal static void ScheduleEvent(EventArgs args, float delay)
        {
            ScheduledEvents.Add(new ScheduledEvent(args, delay));
        }

        public static void ScheduleEvent<T>(this IEventSource<T> sender, [NotNull] T @event, float delay)
            where T : IConvertible
        {
            ScheduleEvent(new EventArgs(sender, @event), delay);
        }

        public static void ScheduleEvent<T>(this IEventSource<T> sender, [NotNull] T @event, object data, float delay)
            where T : IConvertible
        {
            ScheduleEvent(new EventArgs(sender, @event, data), delay);
        }

        /// <summary>
        /// Commands skip the queue and reach subscribers synchronously.
        /// </summary>
        public static void SendCommand<T>(this ICommander<T> sender, [NotNull] T command)
            where T : IConvertible
        {
            TriggerEvent(new EventArgs(sender, command));
        }

        public static void SendCommand<T>(this ICommander<T> sender, [NotNull] T command, object data)
            where T : IConvertible
        {
            TriggerEvent(new EventArgs(sender, command, data));
        }

        public static void SubscribeListener<T>([NotNull] this T subscriber, BindingLevel level)
            where T : class
        {
            // The dictionary must not change while it is enumerated, so a subscribe made from
            // inside a callback becomes a one-shot action that runs after this frame's dispatch.
            if (EventSubscriberPool.IsIterating)
            {
                // if in iterate, schedule subscribe for next turn
                OneShotEvent += () =>
                {
                    // Rechecked when the action runs, so repeated subscribes within one dispatch
                    // add the object once; an object already subscribed keeps its first binding
                    // level.
                    if(EventSubscriberPool.Contains(subscriber))
                        return;

                    EventSubscriberPool.Add(subscriber, level);
                };
            }
            else if(!EventSubscriberPool.Contains(subscriber))
                EventSubscriberPool.Add(subscriber, level);
        }

        public static void UnsubscribeListener<T>([NotNull] this T subscriber)
            where T : class
        {
            // Removing an object that is not subscribed does nothing, because Dictionary.Remove
            // just returns false.
            if(EventSubscriberPool.IsIterating)
            {
                OneShotEvent += () => EventSubscriberPool.Remove(subscriber); // if in iterate, schedule unsubscribe for next turn
            }
            else
            {
                EventSubscriberPool.Remove(subscriber);
            }
        }

        static void OnOneShotEvent()
        {
            // Copied and cleared before invoking, so actions added while these run wait for the
            // next frame.
            var oneShotEvent = OneShotEvent;
            OneShotEvent = null;
            oneShotEvent?.Invoke();
        }

        sealed class Dispatcher : MonoBehaviour
        {
            public event Action UpdateHandler;

            void Update()
            {
                UpdateHandler?.Invoke();
            }

            void OnApplicationQuit()
            {
                DestroyImmediate(gameObject);
            }
        }

        /// <summary>
        /// Rebuilds the args from the original's Sender, Event and Data and adds a countdown that
        /// the dispatcher lowers each frame.
        /// </summary>
        sealed class ScheduledEvent : EventArgs
        {
            public ScheduledEvent(EventArgs @event, float delay)
              : base(@event.Sender, @event.Event, @event.Data)
            {
                Delay = delay;
            }

            public float Delay { get; private set; }

            public void Tick(float delta)
            {
                Delay -= delta;
            }
        }
    }

    static class EventSubscriberExtension
    {
        /// <summary>
        /// Lazily yields one subscriber per EventCallbackAttribute on each method, so a method with
        /// three attributes gives three subscribers; validation errors are raised only on
        /// enumeration.
        /// </summary>
        static IEnumerable<EventSubscriber> Build<T>(T subscriber, BindingLevel level) where T : class
        {
            // Uses the runtime type rather than T, so attributed methods of a derived class are
            // found even when it is subscribed through a base type.
            var methods = subscriber.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            foreach(var method in methods)
            {
                // Filter invalid method (without EventCallbackAttribute or wrong signature)
                if(!method.IsDefined(typeof(EventCallbackAttribute), true))
                    continue;

                // Unsupported attributed methods throw rather than being skipped, so one bad
                // method keeps the whole object from subscribing.
                if(method.IsGenericMethod || method.IsAbstract)
                    throw new ArgumentException("Generic/abstract method is not supported", $"{typeof(T).Name}.{method.Name}");

                if(method.ReturnType != typeof(void))
                {
                    if(method.ReturnType != typeof(IEnumerator))
                        throw new ArgumentException("Only method with return type of void or IEnumerator is supported", $"{typeof(T).Name}.{method.Name}");

                    // A coroutine callback needs both the Coroutine flag in the level and a
                    // MonoBehaviour to run on.
                    if((level & BindingLevel.Coroutine) != BindingLevel.Coroutine)
                        throw new ArgumentException("Coroutine support is not enabled", $"{typeof(T).Name}.{method.Name}");

                    if(!(subscriber is MonoBehaviour))
                        throw new ArgumentException("Coroutine is supported on MonoBehaviour target only", $"{typeof(T).Name}.{method.Name}");
                }

                var attributes = method.GetCustomAttributes(typeof(EventCallbackAttribute), true).Cast<EventCallbackAttribute>().ToArray();
                var parameters = method.GetParameters();

                if(parameters.Length > 1)
                    throw new ArgumentException("Only method with no arguments or one is supported", $"{typeof(T).Name}.{method.Name}");

                // A method with no parameter takes any number of attributes, and an EventArgs
                // parameter always works; any other parameter type needs exactly one attribute,
                // and that attribute's EventValue must not be null.
                if(parameters.Length == 1)
                {
                    if(attributes.Length > 1)
                    {
                        if(parameters[0].ParameterType != typeof(EventArgs))
                            throw new ArgumentException("Only method with no arguments or one argument of EventArgs can subscribe to multiple events", $"{typeof(T).Name}.{method.Name}");
                    }
                    else if(attributes[0].EventValue == null && parameters[0].ParameterType != typeof(EventArgs))
                    {
                        throw new ArgumentException("Only method with no arguments, one argument of EventArgs can subscribe to an event type", $"{typeof(T).Name}.{method.Name}");
                    }
                }

                // Methods with no parameter or an EventArgs parameter bind directly as delegates;
                // other parameter types go through a compiled expression. Coroutine subscribers
                // also carry the MonoBehaviour.
                if(method.ReturnType == typeof(void))
                {
                    foreach(var callback in attributes)
                    {
                        yield return parameters.Length == 0
                          ? new EventCallbackSubscriber(callback, BuildDelegate<T, Action>(subscriber, method))
                          : parameters[0].ParameterType == typeof(EventArgs)
                              ? new EventCallbackSubscriber(callback, BuildDelegate<T, Action<EventArgs>>(subscriber, method))
                              : new EventCallbackSubscriber(callback, BuildLambda<T>(subscriber, method, parameters[0].ParameterType));
                    }
                }
                else
                {
                    foreach(var callback in attributes)
                    {
                        yield return parameters.Length == 0
                          ? new EventCallbackSubscriber(callback, BuildDelegate<T, Func<IEnumerator>>(subscriber, method), subscriber as MonoBehaviour)
                          : parameters[0].ParameterType == typeof(EventArgs)
                              ? new EventCallbackSubscriber(callback, BuildDelegate<T, Func<EventArgs, IEnumerator>>(subscriber, method), subscriber as MonoBehaviour)
                              : new EventCallbackSubscriber(callback, BuildLambdaCoroutine<T>(subscriber, method, parameters[0].ParameterType), subscriber as MonoBehaviour);
                    }
                }
            }
        }

        static TDelegate BuildDelegate<T, TDelegate>(T target, MethodInfo method)
            where T : class
            where TDelegate : class
        {
            // Static methods are bound with a null target; Delegate.CreateDelegate throws if the
            // signature does not match TDelegate.
            return Delegate.CreateDelegate(typeof(TDelegate), method.IsStatic ? null : target, method) as TDelegate;
        }

        static Action<object> BuildLambda<T>(T target, MethodInfo method, Type parameterType)
            where T : class
        {
            // @delegate = (object target, object value) => ((T)target).method((TParameter)value);
            var targetParameter = Expression.Parameter(typeof(object), "target");
            var parameter = Expression.Parameter(typeof(object), "value");
            // Example: for void OnScore(int points), the value is unboxed to int and the target is
            // cast to the declaring type; a value of another type fails the cast at call time.
            // Static methods ignore the target.
            var methodCallExpression = Expression.Call(method.IsStatic ? null : Expression.Convert(targetParameter, method.DeclaringType), method, Expression.Convert(parameter, parameterType));
            var @delegate = Expression.Lambda<Action<object, object>>(methodCallExpression, targetParameter, parameter).Compile();

            // Closes over the subscriber, so the returned action needs only the event value.
            return arg => @delegate(target, arg);
        }

        static Func<object, IEnumerator> BuildLambdaCoroutine<T>(T target, MethodInfo method, Type parameterType)
            where T : class
        {
            // @delegate = (object target, object value) => ((T)target).method((TParameter)value);
            var targetParameter = Expression.Parameter(typeof(object), "target");
            var parameter = Expression.Parameter(typeof(object), "value");
            var methodCallExpression = Expression.Call(method.IsStatic ? null : Expression.Convert(targetParameter, method.DeclaringType), method, Expression.Convert(parameter, parameterType));
            var @delegate = Expression.Lambda<Func<object, object, IEnumerator>>(methodCallExpression, targetParameter, parameter).Compile();

            return arg => @delegate(target, arg);
        }

        public static EventSubscriberCollection GetEventSubscribers<T>(this T subscriber, BindingLevel level)
            where T : class
        {
            // ToArray forces Build to run now, so validation errors are thrown before Add stores
            // anything.
            return new EventSubscriberCollection(Build(subscriber, level).ToArray());
        }
    }

    sealed class EventSubscriberPool : IDisposable, IEnumerable<EventSubscriberCollection>
    {
        /// <summary>
        /// Static, so every pool instance shares these subscribers while each instance keeps its
        /// own depth.
        /// </summary>
        static readonly Dictionary<object, EventSubscriberCollection> Subscribers = new Dictionary<object, EventSubscriberCollection>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Number of active enumerations, raised by GetEnumerator and lowered by Dispose.
        /// </summary>
        int _depth;
        public bool IsIterating => _depth > 0;
        public int Count => Subscribers.Count;

        public void Add<T>([NotNull] T subscriber, BindingLevel level)
            where T : class
        {
            // Changes are refused during enumeration; EventDispatcher defers them instead and
            // checks Contains first, since Dictionary.Add throws on a duplicate key.
            if(IsIterating)
                throw new InvalidOperationException();

            Subscribers.Add(subscriber, subscriber.GetEventSubscribers(level));
        }

        public void Remove<T>([NotNull] T subscriber)
            where T : class
        {
            Remove((object)subscriber);
        }

        public void Remove(object subscriber)
        {
            if(IsIterating)
                throw new InvalidOperationException();

            Subscribers.Remove(subscriber);
        }

        public bool Contains<T>([NotNull] T subscriber)
            where T : class
        {
            return Contains((object)subscriber);
        }

        public bool Contains(object subscriber)
        {
            return Subscribers.ContainsKey(subscriber);
        }

        /// <summary>
        /// Paired with GetEnumerator by the using block in TriggerEvent; an enumeration outside
        /// such a block never lowers the depth.
        /// </summary>
        void IDisposable.Dispose()
        {
            _depth--;
        }

        IEnumerator<EventSubscriberCollection> IEnumerable<EventSubscriberCollection>.GetEnumerator()
        {
            _depth++;
            return Subscribers.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<EventSubscriberCollection>)this).GetEnumerator();
        }
    }
}
