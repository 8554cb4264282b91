/*
 * Marks a data conflict in subscription handling. It derives from SubscriptionsManagerException,
 * so handlers for that base type also catch it, and each constructor only forwards to the matching
 * base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    public class SubscriptionsDataConflictException : SubscriptionsManagerException
    {
        public SubscriptionsDataConflictException()
        {
        }

        public SubscriptionsDataConflictException(String message)
            : base(message)
        {
        }

        public SubscriptionsDataConflictException(String message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used when an instance is rebuilt from serialized data.
        /// </summary>
        protected SubscriptionsDataConflictException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
