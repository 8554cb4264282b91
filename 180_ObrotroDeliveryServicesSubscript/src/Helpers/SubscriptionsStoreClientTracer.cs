/*
 * Holds one shared tracer for the subscriptions store client, looked up by name once in the static
 * constructor and handed out through a property.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    public static class SubscriptionsStoreClientTracer
    {
        public static readonly string SubscriptionsStoreClientTracerName;

        private static readonly Tracer SubscriptionsStoreTracer;

        static SubscriptionsStoreClientTracer()
        {
            // The name is the tracer manager's common prefix plus a fixed suffix; it is public so
            // other code can refer to the same tracer.
            SubscriptionsStoreClientTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionStore.Client";
            SubscriptionsStoreTracer = TracerManager.GetTracer(SubscriptionsStoreClientTracerName);
        }

        public static Tracer Tracer
        {
            get
            {
                return SubscriptionsStoreTracer;
            }
        }
    }
}
