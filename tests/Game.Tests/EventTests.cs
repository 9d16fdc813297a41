// Job 24: EventManager's subscribe, trigger with a payload and unsubscribe; Payload's pairs.
using Core.Event;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class EventTests
    {
        static EventManager Manager(string name)
        {
            // Builds the manager through the engine before any static EventManager call is made.
            return Engine.Build(() => new GameObject(name).AddComponent<EventManager>());
        }

        [Fact]
        public void ASubscriberGetsTheTriggeredPairsUntilItUnsubscribes()
        {
            Engine.Reset();
            Manager("Events");
            Payload got = null;
            int calls = 0;
            UnityAction<Payload> listener = p => { got = p; calls++; };
            EventManager.Subscribe(7, listener);
            // The arguments after the id are read as key-value pairs, so score 10 and level 2
            // become two entries.
            EventManager.TriggerEvent(7, "score", 10, "level", 2);
            Assert.Equal(1, calls);
            Assert.Equal(2, got.Contents.Count);
            Assert.Equal(10, got.Contents["score"]);
            Assert.Equal(2, got.Contents["level"]);

            int otherCalls = 0;
            EventManager.Subscribe(7, p => otherCalls++);
            EventManager.Unsubscribe(7, listener);
            EventManager.TriggerEvent(7, "score", 11, "level", 3);
            Assert.Equal(1, calls);
            Assert.Equal(1, otherCalls);   // the other subscriber still hears the event
        }

        [Fact]
        public void AnOddPayloadArrivesEmptyAnUnheardEventIsIgnoredAndASecondManagerGoes()
        {
            Engine.Reset();
            EventManager first = Manager("Events");
            Payload got = null;
            EventManager.Subscribe(3, p => got = p);
            // Three arguments cannot all form pairs, and the payload arrives with no entries at
            // all.
            EventManager.TriggerEvent(3, "score", 10, "level");
            Assert.Empty(got.Contents);
            // Triggering an id that has no subscribers must pass quietly.
            EventManager.TriggerEvent(4, "nobody", 1);

            EventManager second = Manager("MoreEvents");
            // One step later the second manager has been destroyed; the first is still the
            // Instance and keeps delivering events.
            Engine.Step();
            Assert.True(second == null);
            Assert.Same(first, EventManager.Instance);
            got = null;
            EventManager.TriggerEvent(3, "still", "here");
            Assert.Equal("here", got.Contents["still"]);
        }
    }
}
