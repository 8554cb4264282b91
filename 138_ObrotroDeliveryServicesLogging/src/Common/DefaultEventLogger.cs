/*
 * Writes log entries to the Windows event log under one fixed source that belongs to the
 * Application log. CreateEventSource registers that source only if it is absent, and the class
 * remarks say this needs admin rights. LogMessage maps the severity to an event entry type and
 * expands any exception chain into the entry text. It catches any failure and sends it to Trace
 * instead.
 */
using System;
using System.Diagnostics;
using System.Text;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Logging.Common
{
	/// <summary>
	/// in case you ask yourself why this class is there... 
	/// the default windows event log cannot identify the source of the message. 
	/// (it expects a resource file)
	/// As indeed we cannot write to the application event log with its default settings
	/// we want to create our own source at application startup, which has to be called with admin rights.
	/// http://stackoverflow.com/questions/174619/net-viewing-windows-xp-event-logs
	/// </summary>
    public class DefaultEventLogger : ILogger
    {
		private const string SourceName = "Obrotro Default Log";
        private const string DefaultLog = "Application";

		public static void CreateEventSource()
		{
            // Checking first makes the call repeatable, because only the first run creates the
            // source.
            if (!EventLog.SourceExists(SourceName))
			{
                EventLog.CreateEventSource(SourceName, DefaultLog);
                Trace.WriteLine("Default Windows Log, event source created");
			}
        }

		public void LogMessage(ushort eventId, ushort categoryId, MessageType severity, Exception ex, string localisedMessage)
        {
            try
            {
                // WriteEntry takes a short category, so the ushort is cast; in an unchecked
                // context 40000 becomes -25536.
                EventLog.WriteEntry(SourceName, CreateExceptionMessage(localisedMessage, ex), ConvertMessageType(severity), eventId, (short) categoryId);
            }
            catch (Exception e)
            {
                // Failures are traced and not rethrown, so a failed write does not propagate to
                // the caller.
                Trace.WriteLine(string.Format("[DefaultEventLogger] Failed to write to event log: {0}", e));
            }
        }

        /// <summary>
        /// Aliases such as Information share the values of the listed cases and map the same way;
        /// Critical and Debug have their own values and reach the Error fallback.
        /// </summary>
        private static EventLogEntryType ConvertMessageType(MessageType severity)
        {
            switch (severity)
            {
                case MessageType.SUCCESS:
                    return EventLogEntryType.SuccessAudit;
                case MessageType.INFORMATION:
                    return EventLogEntryType.Information;
                case MessageType.WARNING:
                    return EventLogEntryType.Warning;
                case MessageType.ERROR:
                    return EventLogEntryType.Error;
            }
            return EventLogEntryType.Error;
        }

        private static string CreateExceptionMessage(string message, Exception ex)
        {
            // With no exception the message is returned unchanged, even if it is null.
            if (ex == null)
            {
                return message;
            }

            // Text layout: the message, the exception's assembly-qualified type name, its message,
            // its non-null Data entries as "key: value" lines, its stack trace, then the inner
            // exceptions.
            var eventMessage = new StringBuilder();

            if (!string.IsNullOrEmpty(message))
            {
                eventMessage.Append(message);
            }

            eventMessage.Append(Environment.NewLine);
            eventMessage.Append(ex.GetType().AssemblyQualifiedName);
            eventMessage.Append(Environment.NewLine);
            eventMessage.Append(ex.Message);
            eventMessage.Append(Environment.NewLine);

            if (ex.Data.Keys.Count > 0)
            {
                foreach (var key in ex.Data.Keys)
                {
                    // Null keys are skipped, and entries with null values are skipped below.
                    if (key == null)
                    {
                        continue;
                    }

                    object value = ex.Data[key];
                    if (value != null)
                    {
                        eventMessage.Append(string.Format("{0}: {1}{2}", key, value, Environment.NewLine));
                    }
                }
            }
           
            eventMessage.Append(ex.StackTrace);
            eventMessage.Append(Environment.NewLine);
            if (ex.InnerException != null)
            {
                // The recursive call passes a null message, so each inner exception's block begins
                // with a new line, and the whole InnerException chain is written.
                eventMessage.Append(CreateExceptionMessage(null, ex.InnerException));
            }

            return eventMessage.ToString();
        }
    }
}
