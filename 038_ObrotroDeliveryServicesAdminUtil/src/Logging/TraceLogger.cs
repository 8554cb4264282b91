/*
 * Sends every logger call to System.Diagnostics.Trace and ignores event IDs. Errors and exceptions
 * go out at error level, warnings at warning level, and info messages as plain trace lines.
 */
using System;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    public class TraceLogger : ILogger
    {
        public void LogException(Exception ex, string message, int eventId)
        {
            // The message and exception text are joined with no separator, so end the message with
            // a space or punctuation.
            Trace.TraceError(message + ex);
        }

        public void Error(string message, int eventId)
        {
            Trace.TraceError(message);
        }

        public void Warning(string message, int eventId)
        {
            Trace.TraceWarning(message);
        }

        public void Info(string message, int eventId)
        {
            Trace.WriteLine(message);
        }

        public void TraceError(string message)
        {
            Trace.TraceError(message);
        }

        public void TraceInfo(string message)
        {
            Trace.WriteLine(message);
        }

        public void TraceException(Exception exception, string message)
        {
            Trace.TraceError(message + exception);
        }

        public void TraceWarning(string message)
        {
            Trace.TraceWarning(message);
        }
    }
}
