// Stand-in for the Enterprise Library logging block: writes each formatted entry to the event log
// of this machine (under Mono without an event log configured, the entry goes nowhere).
using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public class FormattedEventLogTraceListener : TraceListener
    {
        private readonly string source;
        private readonly TextFormatter formatter;

        public FormattedEventLogTraceListener(string source, TextFormatter formatter)
        {
            this.source = source;
            this.formatter = formatter;
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            LogEntry entry = data as LogEntry;
            string text = entry != null && formatter != null ? formatter.Format(entry) : data.ToString();
            EventLogEntryType type = eventType <= TraceEventType.Error ? EventLogEntryType.Error
                : eventType == TraceEventType.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information;
            try
            {
                EventLog.WriteEntry(this.source, text, type);
            }
            catch (Exception)
            {
                // No event log on this host: the entry is dropped.
            }
        }

        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }
    }
}
