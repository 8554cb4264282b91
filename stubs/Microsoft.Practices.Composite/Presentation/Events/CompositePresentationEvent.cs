// Replacement for the Composite Application Library: an event with a payload; Publish calls every
// subscriber, in subscription order, on the publishing thread.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public virtual void Publish(TPayload payload)
        {
            Action<TPayload>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }
            foreach (Action<TPayload> subscriber in current)
            {
                subscriber(payload);
            }
        }
    }
}
