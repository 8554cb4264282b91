/*
 * Narrower data-source failure for an unavailable source. A catch for it must come before one for
 * SubscriptionsDataSourceException, because C# rejects a derived catch placed after its base. Each
 * constructor only forwards to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    public class SubscriptionsDataSourceUnavailableException : SubscriptionsDataSourceException
    {
        public SubscriptionsDataSourceUnavailableException()
        {
        }

        public SubscriptionsDataSourceUnavailableException(String message)
            : base(message)
        {
        }

        public SubscriptionsDataSourceUnavailableException(String message, Exception inner)
            : base(message, inner)
        {
        }

        protected SubscriptionsDataSourceUnavailableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
