using System;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    ///     For easier use with the 'using' pattern (start/end trace).
    ///     - Dispose == End Trace.
    /// </summary>
    public class FileTracerWrapper : IDisposable
    {
        /// <summary>
        ///     The file tracer
        /// </summary>
        protected FileTracer fileTracer;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FileTracerWrapper" /> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="category">The category.</param>
        public FileTracerWrapper(string path, string category)
        {
            fileTracer = new FileTracer(path, category);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FileTracerWrapper" /> class.
        /// </summary>
        /// <param name="tracer">The tracer.</param>
        public FileTracerWrapper(FileTracer tracer)
        {
            // A null tracer is accepted; Dispose then does nothing.
            fileTracer = tracer;
        }

        #region IDisposable Members

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            if (fileTracer != null)
            {
                // Dispose only ends the trace; StartTrace must be called separately by the user.
                fileTracer.EndTrace();
            }
            // Cleared so a second Dispose does nothing instead of writing another end stamp.
            fileTracer = null;
        }

        #endregion
    }
}
