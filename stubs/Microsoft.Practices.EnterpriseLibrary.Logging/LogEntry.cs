// Stand-in for the Enterprise Library logging block: one message with its categories and severity.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>
    /// Unlike the library's LogEntry, it has no title, event id or machine name.
    /// </summary>
    public class LogEntry
    {
        public LogEntry()
        {
            Categories = new List<string>();
            Severity = TraceEventType.Information;
            Priority = -1;
            TimeStamp = DateTime.UtcNow;
            ProcessId = Process.GetCurrentProcess().Id.ToString();
        }

        public ICollection<string> Categories { get; set; }
        public string Message { get; set; }
        public TraceEventType Severity { get; set; }
        public int Priority { get; set; }
        public DateTime TimeStamp { get; set; }
        public string ProcessId { get; set; }
    }
}
