using System;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    ///     Class FileTracer.
    /// </summary>
    public class FileTracer
    {
        private readonly string category = "<Unknown>";

        private readonly string filePath;

        /// <summary>
        ///     The file trace listener
        /// </summary>
        private TextWriterTraceListener fileTraceListener;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FileTracer" /> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="category">
        ///     The category. This allows the caller to group trace entries in the text file according to the component being traced
        ///     (like ICA Player)
        /// </param>
        public FileTracer(string path, string category)
        {
            // Null or empty falls back to "<Unknown>" so every entry has a category.
            this.category = !string.IsNullOrEmpty(category) ? category : "<Unknown>";
            filePath = path;
        }

        /// <summary>
        ///     Starts the trace.
        /// </summary>
        public void StartTrace()
        {
            // create a writer and open the file
            try
            {
                if (filePath != null)
                {
                    // File.Create truncates an existing file, so each start begins a fresh log;
                    // any failure here is caught below and tracing simply does not start.
                    Stream logFileStream = File.Create(filePath);
                    fileTraceListener = new TextWriterTraceListener(logFileStream);
                    Trace.Listeners.Add(fileTraceListener);
                    // Also attaches to every cached Tracer, so TraceSource output lands in the
                    // same file; tracers created later by GetTracer are not attached.
                    TracerManager.AttachTraceListener(fileTraceListener);
                    DateTime startTime = SystemTime.Now;
                    // The start stamp goes through the global Trace, so it reaches this file only
                    // because the listener was added to Trace.Listeners just above.
                    Trace.WriteLine(startTime.ToLongDateString() + " " + startTime.ToLongTimeString(), category);
                }
            }
            catch (Exception e)
            {
                // Reported through Trace rather than rethrown, so a bad path never stops the
                // caller.
                Trace.WriteLine(string.Format("StartTrace failed: {0}", e.Message));
                Trace.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        ///     Ends the trace.
        /// </summary>
        public void EndTrace()
        {
            try
            {
                DateTime endTime = SystemTime.Now;
                // Written before detaching, so the end stamp still reaches the file.
                Trace.WriteLine("Ended at " + endTime.ToLongDateString() + " " + endTime.ToLongTimeString(), category);

                Trace.Flush();

                if (fileTraceListener != null)
                {
                    // Detach before Close so no Tracer keeps writing to a closed listener.
                    TracerManager.DetachTraceListener(fileTraceListener);
                    fileTraceListener.Flush();
                    // The listener stays in Trace.Listeners after Close.
                    fileTraceListener.Close();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("EndTrace error: {0}", e.Message));
                Trace.WriteLine(e.StackTrace);
            }
        }
    }
}
