/*
 * Root of the subscriptions exception hierarchy. The data-conflict, data-source and unavailable
 * exceptions all derive from it, so one handler for this type covers them; it adds no state of its
 * own.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    public class SubscriptionsManagerException : Exception
    {
        public SubscriptionsManagerException()
        {
        }

        public SubscriptionsManagerException(string message)
            : base(message)
        {
        }

        public SubscriptionsManagerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Restores serialized instances, and is protected so that subclasses can chain to it.
        /// </summary>
        protected SubscriptionsManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
