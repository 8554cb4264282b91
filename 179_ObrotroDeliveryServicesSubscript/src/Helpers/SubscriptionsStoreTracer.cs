/*
 * Holds one shared subscription-store tracer, built once from the prefixed name and handed out
 * through a getter.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Helpers
{
    public static class SubscriptionsStoreTracer
    {
        public static readonly string SubscriptionsStoreTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionStore";
        /// <summary>
        /// Static initializers run in textual order, so the name above must stay first or this
        /// would receive null.
        /// </summary>
        private static readonly Tracer SubscriptionStoreTracer = TracerManager.GetTracer(SubscriptionsStoreTracerName);

        public static Tracer Tracer { get { return SubscriptionStoreTracer; } }
    }
}
