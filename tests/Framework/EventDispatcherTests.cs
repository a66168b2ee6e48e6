/*
 * Exercises event dispatch for view models. Callbacks are found by their EventCallback attribute
 * and get the event's data as a typed parameter, as EventArgs or not at all, while a callback
 * bound to the enum type hears every event of it. Queued events arrive on the next frame and
 * triggered or sent ones at once. Callbacks may send or schedule further events or run as
 * coroutines. Destroyed view models and unsubscribed listeners stop receiving, and subscribers are
 * told apart even when their hash codes match.
 */
using System.Collections;
using System.Collections.Generic;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using Xunit;
using EventArgs = Ixvalin.ComponentModel.EventSystem.EventArgs;

namespace Ixvalin.Tests
{
    public class EventDispatcherTests : EngineTest
    {
        public enum TestEvent { None, Ping, Data, Nested, Routine, Chain }

        public class Listener : ViewModel, IEventSource<TestEvent>, ICommander<TestEvent>
        {
            public readonly List<string> Calls = new List<string>();

            [EventCallback(TestEvent.Ping)]
            void OnPing() { Calls.Add("ping"); }

            /// <summary>
            /// Two callbacks share Data: this one gets the data as int, OnDataArgs gets the same
            /// event wrapped in EventArgs.
            /// </summary>
            [EventCallback(TestEvent.Data)]
            void OnData(int value) { Calls.Add("data " + value); }

            [EventCallback(TestEvent.Data)]
            void OnDataArgs(EventArgs args) { Calls.Add("args " + args.Data); }

            /// <summary>
            /// Bound to the enum type rather than one value, so it also fires for Ping, Data and
            /// the rest, recording args.Event.
            /// </summary>
            [EventCallback(typeof(TestEvent))]
            void OnAny(EventArgs args) { Calls.Add("any " + args.Event); }

            /// <summary>
            /// Sends a command while a dispatch is still under way; the nested command must still
            /// be delivered.
            /// </summary>
            [EventCallback(TestEvent.Nested)]
            void OnNested() { this.SendCommand(TestEvent.Ping); }

            [EventCallback(TestEvent.Chain)]
            void OnChain() { this.ScheduleEvent(TestEvent.Ping, 0f); }

            /// <summary>
            /// Returning IEnumerator makes this a coroutine: the first line runs on the command,
            /// the line after the yield on a later frame.
            /// </summary>
            [EventCallback(TestEvent.Routine)]
            IEnumerator OnRoutine()
            {
                Calls.Add("routine start");
                yield return null;
                Calls.Add("routine end");
            }
        }

        public class StaticListener : ViewModel
        {
            /// <summary>
            /// Static and never cleared, so values from other tests may remain; Contains in the
            /// test tolerates that.
            /// </summary>
            public static readonly List<int> Values = new List<int>();

            [EventCallback(TestEvent.Data)]
            static void OnData(int value) { Values.Add(value); }
        }

        public class SameHash
        {
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Both instances report 33, so subscribers have to be kept apart by more than their
            /// hash code.
            /// </summary>
            public override int GetHashCode() { return 33; }

            [EventCallback(TestEvent.Ping)]
            void OnPing() { Calls.Add("ping"); }
        }

        [Fact]
        public void QueuedEventArrivesNextFrameTriggeredAtOnce()
        {
            var listener = Add<Listener>();

            listener.QueueEvent(TestEvent.Ping);
            Assert.Empty(listener.Calls);
            EngineHost.Frame();
            Assert.Contains("ping", listener.Calls);
            Assert.Contains("any Ping", listener.Calls);

            listener.Calls.Clear();
            listener.TriggerEvent(TestEvent.Data, 7);
            Assert.Contains("data 7", listener.Calls);
            Assert.Contains("args 7", listener.Calls);
            Assert.Contains("any Data", listener.Calls);
        }

        [Fact]
        public void CommandSentFromInsideACallbackIsDelivered()
        {
            var listener = Add<Listener>();

            listener.SendCommand(TestEvent.Nested);

            Assert.Contains("ping", listener.Calls);
        }

        [Fact]
        public void EnumeratorCallbackRunsAsCoroutine()
        {
            var listener = Add<Listener>();

            listener.SendCommand(TestEvent.Routine);
            Assert.DoesNotContain("routine end", listener.Calls);
            EngineHost.Frame();

            Assert.Contains("routine end", listener.Calls);
        }

        [Fact]
        public void DestroyedViewModelIsUnsubscribed()
        {
            var listener = Add<Listener>();
            var sender = Add<Listener>();

            // Object.Destroy takes effect at the end of the frame, hence the Frame before sending.
            Object.Destroy(listener.gameObject);
            EngineHost.Frame();
            sender.SendCommand(TestEvent.Ping);

            Assert.Empty(listener.Calls);
            Assert.Contains("ping", sender.Calls);
        }

        [Fact]
        public void EventScheduledByAScheduledEventsCallbackIsDelivered()
        {
            var listener = Add<Listener>();

            listener.ScheduleEvent(TestEvent.Chain, 0f);
            // The first frame delivers Chain, whose callback schedules Ping with zero delay; the
            // second frame delivers Ping.
            EngineHost.Frame();
            EngineHost.Frame();

            Assert.Contains("ping", listener.Calls);
        }

        [Fact]
        public void StaticCallbackWithATypedParameterGetsTheData()
        {
            Add<StaticListener>();

            Add<Listener>().TriggerEvent(TestEvent.Data, 3);

            Assert.Contains(3, StaticListener.Values);
        }

        [Fact]
        public void SubscribersWithEqualHashCodesAreKeptApart()
        {
            var first = new SameHash();
            var second = new SameHash();

            first.SubscribeListener(BindingLevel.DynamicInvoke);
            second.SubscribeListener(BindingLevel.DynamicInvoke);
            first.UnsubscribeListener();
            Add<Listener>().SendCommand(TestEvent.Ping);
            // second stays subscribed through the send and gets exactly one ping; first, removed
            // before it, gets none despite the shared hash.
            second.UnsubscribeListener();

            Assert.Empty(first.Calls);
            Assert.Equal(new[] { "ping" }, second.Calls);
        }
    }
}
