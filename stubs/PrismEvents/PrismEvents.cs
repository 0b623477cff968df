// Stand-in for Prism's event aggregator, which no package source here serves: one event object a type,
// whose subscribers each get every published payload on the publisher's thread.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            if (!events.TryGetValue(typeof(TEvent), out object found))
            {
                found = new TEvent();
                events.Add(typeof(TEvent), found);
            }
            return (TEvent)found;
        }
    }

    public class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            subscribers.Add(action);
        }

        public void Publish(TPayload payload)
        {
            // A copy, so that a subscriber may subscribe while the payload is handed out.
            foreach (var action in subscribers.ToArray())
            {
                action(payload);
            }
        }
    }
}
