/*
 * Exception the client throws when NotifySynchronisationStart fails with a WCF fault, keeping the
 * fault as the inner exception; it shares no base type with the data-source exception except
 * Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client
{
    public class SubscriptionsSynchroniserException : Exception
    {
        public SubscriptionsSynchroniserException()
            : base()
        {
        }

        public SubscriptionsSynchroniserException(string message)
            : base(message)
        {
        }

        public SubscriptionsSynchroniserException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected SubscriptionsSynchroniserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
