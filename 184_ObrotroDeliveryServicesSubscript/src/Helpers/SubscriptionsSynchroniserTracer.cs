/*
 * Holds one shared Tracer for the subscriptions synchroniser, obtained from the tracer manager
 * under a prefixed name.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// Subscriptions Synchroniser Tracer
    /// </summary>
    [Localizable(false)]
    public static class SubscriptionsSynchroniserTracer
    {
        public static readonly string SubscriptionsSynchroniserTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionsSynchroniser";

        /// <summary>
        /// Being static readonly, it is created once with the class and then reused by every
        /// caller.
        /// </summary>
        private static readonly Tracer SubscriptionSynchroniserTracer = TracerManager.GetTracer(SubscriptionsSynchroniserTracerName);

        public static Tracer Tracer
        {
            get
            {
                return SubscriptionSynchroniserTracer;
            }
        }
    }
}
