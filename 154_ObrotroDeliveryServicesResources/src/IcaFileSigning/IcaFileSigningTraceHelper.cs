/*
 * Provides one shared tracer for signing, named with the product prefix followed by
 * "IcaFileSigning".
 */
using System;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    public static class IcaFileSigningTraceHelper
    {
        public static readonly string IcaFileSigningTracerName;

        [CLSCompliant(false)]
        public static Tracer Tracer { get { return tracer; } }

        static IcaFileSigningTraceHelper()
        {
            IcaFileSigningTracerName = TracerManager.OBROTRO_PREFIX + @"IcaFileSigning";
            tracer = TracerManager.GetTracer(IcaFileSigningTracerName);
        }

        /// <summary>
        /// Declared after the static constructor but assigned inside it; the runtime runs that
        /// constructor before the first access, so Tracer is never read unset.
        /// </summary>
        private static readonly Tracer tracer;
    }
}
