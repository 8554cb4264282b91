/*
 * A log consumer that writes events to the Windows event log under an existing event source. The
 * constructor refuses a source that is not registered, reporting this through the default logger
 * and throwing. Otherwise it resolves the source's log on the local machine and opens it. After
 * Dispose, received events are ignored.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Logging
{
    public class WindowsEventLogger : ILogConsumer, IDisposable
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private EventLog log;

        public WindowsEventLogger(string sourceName)
        {
            if (string.IsNullOrEmpty(sourceName))
            {
                throw new ArgumentOutOfRangeException("sourceName");
            }

            this.SourceName = sourceName;

            // we cannot create the source since we do not know its correct associated log name without parsing the Machines Sources
            // and we don't have the permissions to parse it either.
            if (!EventLog.SourceExists(this.SourceName))
            {
                Tracer.WriteInformation("The Windows Event Logger cannot write to the non-existent source: '{0}'", this.SourceName);

                var message = String.Format(Properties.Resources.NonExistentSourceFormat, this.SourceName);

                // Try to log to the default log instance.
                Logger.DefaultLogMessage(message, MessageType.Error);

                // and also throw the message as an exception.
                throw new ConfigurationErrorsException(message);
            }

            // Looks up which log the source is registered in on this machine, so entries go to
            // that log.
            this.LogName = EventLog.LogNameFromSourceName(this.SourceName, Environment.MachineName);

            log = new EventLog(this.LogName, Environment.MachineName, sourceName);
        }

        public String SourceName { get; private set; }

        public string LogName { get; private set; }

        public void LogMessageReceived(object sender, LogEvent ev)
        {
            // The log is null only after Dispose. Events then return here without error, and
            // LoggerImpl counts that as a successful delivery.
            if (log == null)
            {
                return;
            }

            log.WriteEntry(ev.Message, ConvertMessageType(ev.Type), ev.Id, (short)ev.Category);
        }

        /// <summary>
        /// Audit maps to SuccessAudit, Information and Warning map to their own types, and every
        /// other value, including Error, becomes Error.
        /// </summary>
        private static EventLogEntryType ConvertMessageType(MessageType severity)
        {
            switch (severity)
            {
                case MessageType.Audit:
                    return EventLogEntryType.SuccessAudit;
                case MessageType.Information:
                    return EventLogEntryType.Information;
                case MessageType.Warning:
                    return EventLogEntryType.Warning;
                default:
                    return EventLogEntryType.Error;
            }
        }

        public void Dispose()
        {
            if (log != null)
            {
                log.Dispose();
                // Cleared so that a second Dispose does nothing and later events are skipped.
                log = null;
            }
        }
    }
}
