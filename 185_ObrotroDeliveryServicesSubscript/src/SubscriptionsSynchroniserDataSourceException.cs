/*
 * Exception the client throws when GetChangedSubscriptionKeys or GetSubscriptions fails with a WCF
 * fault, keeping the fault as the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client
{
    public class SubscriptionsSynchroniserDataSourceException : Exception
    {
        public SubscriptionsSynchroniserDataSourceException()
            : base()
        {
        }

        public SubscriptionsSynchroniserDataSourceException(string message)
            : base(message)
        {
        }

        public SubscriptionsSynchroniserDataSourceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected SubscriptionsSynchroniserDataSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
