/*
 * Signals a failure in the subscriptions data source. It derives from
 * SubscriptionsManagerException and is the base of SubscriptionsDataSourceUnavailableException, so
 * catching it also catches the unavailable case; constructors forward unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    public class SubscriptionsDataSourceException : SubscriptionsManagerException
    {
        public SubscriptionsDataSourceException()
        {
        }

        public SubscriptionsDataSourceException(String message)
            : base(message)
        {
        }

        public SubscriptionsDataSourceException(String message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor that passes the stored state to the base.
        /// </summary>
        protected SubscriptionsDataSourceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
