/*
 * Writes log entries to a dedicated Windows event log under a fixed source name, and sends
 * trace-level calls to System.Diagnostics.Trace. The constructor makes sure the log and source
 * exist before any entry is written. Each event-log write is wrapped in a try, so a failure only
 * produces a trace line and does not reach the caller. An exception entry combines the caller's
 * message, the PowerShell error record text when the inner exception is a RuntimeException, and
 * the full exception text.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    /// <summary>
    /// Logger for Obrotro.DeliveryServices.Admin.Utils
    /// Logs messages to the Obrotro Delivery Services Event Log
    /// </summary>
    public class EventLogLogger : ILogger
    {
        /// <summary>
        /// WriteEntry uses the source name to route entries into the log registered for it in
        /// EnsureEventLogAndSourceExist. OpenEventViewer repeats the log name as a literal, so
        /// change both together.
        /// </summary>
        public const string EventLogName = "Obrotro Delivery Services";
        public const string EventSourceName = "Obrotro Delivery Services Admin";

        public EventLogLogger()
        {
            // Runs on every construction. If creating the log or source fails, the failure is only
            // traced, and later writes may then fail and fall back to trace output.
            EnsureEventLogAndSourceExist();
        }

        /// <summary>
        /// Logs exceptions. Only use this to log exceptions you pass along since it will
        /// log exceptions when an inner exception is available, effictively logging the same
        /// exception twice.
        /// </summary>
        /// <remarks>
        /// See TraceException for what message format should be used when passing along
        /// exceptions.
        /// </remarks>
        public void LogException(Exception ex, string message, int eventId)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine(message);
                // Only the direct inner exception is checked. When it is a PowerShell
                // RuntimeException, the outer message and the error record's exception message are
                // added ahead of the full exception text.
                var rex = ex.InnerException as RuntimeException;
                if (rex != null)
                {
                    // Exception is a wrapper around a powerhsell RuntimeException
                    sb.AppendLine(ex.Message);
                    sb.AppendLine(rex.ErrorRecord.Exception.Message);
                }
                sb.AppendLine();
                sb.AppendLine(ex.ToString());
                EventLog.WriteEntry(EventSourceName, sb.ToString(), EventLogEntryType.Error, eventId);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        public void Error(string message, int eventId)
        {
            try
            {
                EventLog.WriteEntry(EventSourceName, message, EventLogEntryType.Error, eventId);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        public void Warning(string message, int eventId)
        {
            try
            {
                EventLog.WriteEntry(EventSourceName, message, EventLogEntryType.Warning, eventId);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        public void Info(string message, int eventId)
        {
            try
            {
                EventLog.WriteEntry(EventSourceName, message, EventLogEntryType.Information, eventId);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        private void EnsureEventLogAndSourceExist()
        {
            try
            {
                EventLog eventLog = null;
                if (!EventLog.Exists(EventLogName))
                {
                    // This object only marks that the log was missing. CreateEventSource below
                    // registers the source against the log name, and the overflow policy is set
                    // only after that.
                    eventLog = new EventLog(EventLogName, Environment.MachineName, EventSourceName);
                }
                if (!EventLog.SourceExists(EventSourceName))
                {
                    EventLog.CreateEventSource(new EventSourceCreationData(EventSourceName, EventLogName));
                }
                if (eventLog != null)
                {
                    // Applies only to a log created here: when it fills, entries older than 7 days
                    // can be overwritten.
                    eventLog.ModifyOverflowPolicy(OverflowAction.OverwriteOlder, 7);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to create event log and source. Error: " + e);
            }
        }

        /// <summary>
        /// Starts Event Viewer with the /c argument naming this log, whose text must match
        /// EventLogName.
        /// </summary>
        public static void OpenEventViewer()
        {
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\System32\eventvwr.exe"),
                Arguments = "/c:\"Obrotro Delivery Services\""
            };

            Process.Start(info);
        }

        public void TraceError(string message)
        {
            Trace.TraceError(message);
        }

        public void TraceInfo(string message)
        {
            Trace.TraceInformation(message);
        }

        /// <summary>
        /// Puts the exception's ToString on a new line after the message and sends it at error
        /// level.
        /// </summary>
        public void TraceException(Exception exception, string message)
        {
            string msg = message + Environment.NewLine + exception;
            TraceError(msg);
        }

        public void TraceWarning(string message)
        {
            Trace.TraceWarning(message);
        }
    }
}
