/*
 * Holds the single Tracer used for locator diagnostics, obtained once under a name built from the
 * shared prefix.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ServiceLocator
{
    public static class ServiceLocatorTracer
    {
        [Localizable(false)]
        public static readonly string TracerName = TracerManager.OBROTRO_PREFIX + "ServiceLocator";

        /// <summary>
        /// Declared after TracerName because static initializers run in textual order; with the
        /// order reversed, GetTracer would receive null.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(TracerName);

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
