using System.Collections;
using System.Collections.Generic;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;
using Xunit;
using EventArgs = Ixvalin.ComponentModel.EventSystem.EventArgs;

namespace Ixvalin.Tests
{
    public class EventDispatcherTests : EngineTest
    {
        public enum TestEvent { None, Ping, Data, Nested, Routine }

        public class Listener : ViewModel, IEventSource<TestEvent>, ICommander<TestEvent>
        {
            public readonly List<string> Calls = new List<string>();

            [EventCallback(TestEvent.Ping)]
            void OnPing() { Calls.Add("ping"); }

            [EventCallback(TestEvent.Data)]
            void OnData(int value) { Calls.Add("data " + value); }

            [EventCallback(TestEvent.Data)]
            void OnDataArgs(EventArgs args) { Calls.Add("args " + args.Data); }

            [EventCallback(typeof(TestEvent))]
            void OnAny(EventArgs args) { Calls.Add("any " + args.Event); }

            [EventCallback(TestEvent.Nested)]
            void OnNested() { this.SendCommand(TestEvent.Ping); }

            [EventCallback(TestEvent.Routine)]
            IEnumerator OnRoutine()
            {
                Calls.Add("routine start");
                yield return null;
                Calls.Add("routine end");
            }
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

            Object.Destroy(listener.gameObject);
            EngineHost.Frame();
            sender.SendCommand(TestEvent.Ping);

            Assert.Empty(listener.Calls);
            Assert.Contains("ping", sender.Calls);
        }
    }
}
