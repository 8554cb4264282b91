/*
 * Provides one shared tracer for workflow integration, obtained once in the static constructor by
 * a name made from the common prefix plus "Workflow".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Workflow
{
    internal class TraceHelper
    {
        public static readonly string WorkflowIntegrationTracer = TracerManager.OBROTRO_PREFIX + "Workflow";

        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(WorkflowIntegrationTracer);
        }

        #region Utilities to trace

        /// <summary>
        /// Trace.
        /// </summary>
        internal static Tracer Tracer { get; private set; }

        #endregion
    }
}
