/*
 * Provides one shared tracer for the synchroniser client, named by adding
 * "SubscriptionsSynchroniser.Client" to the shared tracer prefix; the client writes its WCF fault
 * errors through it.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Helpers
{
    public static class SynchroniserClientTracer
    {
        public static readonly string SubscriptionsSynchroniserClientTracerName;
        private static readonly Tracer SubscriptionsSynchroniserTracer;

        static SynchroniserClientTracer()
        {
            SubscriptionsSynchroniserClientTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionsSynchroniser.Client";
            // The tracer is looked up once, in the static constructor, so every read of Tracer
            // returns the same instance.
            SubscriptionsSynchroniserTracer =
                TracerManager.GetTracer(SubscriptionsSynchroniserClientTracerName);
        }

        public static Tracer Tracer
        {
            get
            {
                return SubscriptionsSynchroniserTracer;
            }
        }
    }
}
