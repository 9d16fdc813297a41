/*
 * Routes game events, keyed by integer id, to callbacks that receive an optional key–value
 * payload. A single EventManager survives scene loads and owns the map from id to BrivaRixEvent.
 * The static methods all go through that instance, so it must have woken before any of them is
 * called. An id's event is created by its first subscription and removed once nothing listens to
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Event
{
    public class EventManager : MonoBehaviour
    {
        private static EventManager _instance;

        private Dictionary<int, BrivaRixEvent> _eventDict = new Dictionary<int, BrivaRixEvent>();

        public static EventManager Instance { get { return _instance; } }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                // Because the instance persists across scene loads, subscriptions made in one
                // scene still fire in the next.
                DontDestroyOnLoad(this);
            }
            else {
                Destroy(gameObject);
            }
        }

        public static void Subscribe(int eventId, UnityAction<Payload> callback)
        {
            BrivaRixEvent outEv;
            if (_instance._eventDict.TryGetValue(eventId, out outEv))
            {
                outEv.AddListener(callback);
                // Recording the callback alongside AddListener lets Unsubscribe tell when the
                // event is empty. Subscribing the same callback twice records it twice.
                outEv.listeners.Add(callback);
            }
            else
            {
                outEv = new BrivaRixEvent();
                outEv.AddListener(callback);
                outEv.listeners.Add(callback);
                _instance._eventDict.Add(eventId, outEv);
            }
        }

        public static void Unsubscribe(int eventId, UnityAction<Payload> callback)
        {
            BrivaRixEvent outEv;
            if (_instance._eventDict.TryGetValue(eventId, out outEv))
            {
                outEv.RemoveListener(callback);
                outEv.listeners.RemoveAll(l => l == callback);

                // The event goes once no listener is left, neither from the inspector nor from code.
                if (outEv.GetPersistentEventCount() == 0 && outEv.listeners.Count == 0)
                {
                    _instance._eventDict.Remove(eventId);
                }
            }
        }

        /// <summary>
        /// Calling with no extra arguments still yields an empty array rather than null, so
        /// subscribers get a Payload with an empty table. An id with no subscribers is ignored.
        /// </summary>
        public static void TriggerEvent(int eventId, params object[] args)
        {
            Payload payload = null;
            if (args != null)
            {
                payload = new Payload(args);
            }
            BrivaRixEvent outEvent;
            if (_instance._eventDict.TryGetValue(eventId, out outEvent))
            {
                outEvent.Invoke(payload);
            }
        }
    }

    public class BrivaRixEvent : UnityEvent<Payload>
    {
        /// <summary>
        /// The listeners added in code, which GetPersistentEventCount does not count.
        /// </summary>
        public readonly List<UnityAction<Payload>> listeners = new List<UnityAction<Payload>>();
    }

    public class Payload
    {
        public Hashtable Contents { get; private set; }

        public Payload(params object[] args)
        {
            if (Contents == null) Contents = new Hashtable();
            // Arguments are read as key, value pairs: ("score", 10, "lives", 3) gives score→10 and
            // lives→3. An odd count or no arguments leaves the table empty, and a repeated key
            // makes Hashtable.Add throw.
            if (args.Length > 0 && args.Length % 2 == 0)
            {
                int accIndex = 0;
                for (int i = 0; i < args.Length / 2; i++)
                {
                    Contents.Add(args[accIndex], args[accIndex + 1]);
                    accIndex += 2;
                }
            }
        }
    }
}
