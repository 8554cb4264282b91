// Replacement for the Composite Application Library: an event with a payload; Publish calls every
// subscriber whose filter accepts the payload, in subscription order, on the publishing thread.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<KeyValuePair<Action<TPayload>, Predicate<TPayload>>> subscribers = new List<KeyValuePair<Action<TPayload>, Predicate<TPayload>>>();

        /// <summary>
        /// Returns no SubscriptionToken, unlike the library's Subscribe overloads, and this class
        /// offers no way to remove a subscriber. The library's one-argument overload also holds the
        /// action only weakly, whereas this overload passes true for keeping it alive.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            Subscribe(action, ThreadOption.PublisherThread, true, null);
        }

        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)

        {
            Subscribe(action, threadOption, true, null);
        }

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        // Subscribers are always held strongly; a null filter accepts every payload.
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            lock (subscribers)
            {
                subscribers.Add(new KeyValuePair<Action<TPayload>, Predicate<TPayload>>(action, filter));
            }
        }

        public virtual void Publish(TPayload payload)
        {
            KeyValuePair<Action<TPayload>, Predicate<TPayload>>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }
            foreach (KeyValuePair<Action<TPayload>, Predicate<TPayload>> subscriber in current)
            {
                if (subscriber.Value == null || subscriber.Value(payload))
                {
                    subscriber.Key(payload);
                }
            }
        }
    }
}
