namespace Obrotro.DeliveryServices.SubscriptionsManagement {
    using Diagnostics;

    /// <summary>
    /// Holds one shared tracer so every class in this module writes under the same tracer name.
    /// </summary>
    public static class SubscriptionsManagementTracer {
        /// <summary>
        /// The tracer name for Subscriptions Manager services.
        /// </summary>
        public static readonly string SubscriptionsManagementTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionsManagement";

        /// <summary>
        /// The tracer for Subscription Manager services.
        /// </summary>
        private static readonly Tracer SubscriptionManagementTracer;

        /// <summary>
        /// Gets the Subscriptions Manager tracer.
        /// </summary>
        public static Tracer Tracer {
            get { return SubscriptionManagementTracer; }
        }

        /// <summary>
        /// Initializes the <see cref="SubscriptionsManagementTracer"/> class.
        /// </summary>
        static SubscriptionsManagementTracer() {
            // Runs once on first use of the class, so the tracer exists before any instance method
            // traces.
            SubscriptionManagementTracer = TracerManager.GetTracer(SubscriptionsManagementTracerName);
        }
    }
}
