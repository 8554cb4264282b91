#region Using Directives

using Obrotro.DeliveryServices.Diagnostics;

#endregion

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    /// <summary>
    /// Utility to manage our trace file.
    /// </summary>
    internal class TraceHelper
    {
        #region Public Properties, Indexers

        /// <summary>
        /// Tracer string to trace the Workflow integration with ASM and Workflow NFuse from Wing
        /// </summary>
        public static readonly string WorkflowIntegrationTracer = TracerManager.OBROTRO_PREFIX + "Workflow.NFuse";

        #endregion

        #region Internal Properties, Indexers

        /// <summary>
        /// Gets the tracer.
        /// </summary>
        /// <value>The tracer.</value>
        internal static Tracer Tracer { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="TraceHelper"/> class.
        /// </summary>
        static TraceHelper()
        {
            // Tracer initialization
            Tracer = TracerManager.GetTracer(WorkflowIntegrationTracer);
        }

        #endregion
    }
}
