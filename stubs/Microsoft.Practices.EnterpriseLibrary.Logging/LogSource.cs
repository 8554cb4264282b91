// Stand-in for the Enterprise Library logging block: a named set of listeners with a severity level.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogSource : IDisposable
    {
        public LogSource(string name) : this(name, SourceLevels.All)
        {
        }

        public LogSource(string name, SourceLevels level)
        {
            Name = name;
            Level = level;
            Listeners = new List<TraceListener>();
        }

        public string Name { get; private set; }
        public SourceLevels Level { get; private set; }
        public List<TraceListener> Listeners { get; private set; }

        public void TraceData(TraceEventType eventType, int id, LogEntry logEntry)
        {
            // A severity passes when its bit lies inside the source level (Warning lets Warning,
            // Error and Critical through).
            if (((int)Level & (int)eventType) == 0)
            {
                return;
            }
            foreach (TraceListener listener in Listeners.ToArray())
            {
                listener.TraceData(null, Name, eventType, id, logEntry);
                listener.Flush();
            }
        }

        public void Dispose()
        {
            foreach (TraceListener listener in Listeners)
            {
                listener.Dispose();
            }
        }
    }
}
