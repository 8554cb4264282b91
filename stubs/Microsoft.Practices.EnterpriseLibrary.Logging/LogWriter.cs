// Stand-in for the Enterprise Library logging block: hands each entry to the sources of its categories.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogWriter : IDisposable
    {
        private readonly ICollection<ILogFilter> filters;
        private readonly IDictionary<string, LogSource> traceSources;
        private readonly LogSource allEventsTraceSource;
        private readonly LogSource notProcessedTraceSource;

        /// <summary>
        /// errorsTraceSource, defaultCategory, tracingEnabled and logWarningsWhenNoCategoriesMatch
        /// are ignored here. The library's writer uses them, for example to report failures and
        /// unmatched categories to the errors source.
        /// </summary>
        public LogWriter(ICollection<ILogFilter> filters, IDictionary<string, LogSource> traceSources,
            LogSource allEventsTraceSource, LogSource notProcessedTraceSource, LogSource errorsTraceSource,
            string defaultCategory, bool tracingEnabled, bool logWarningsWhenNoCategoriesMatch)
        {
            this.filters = filters;
            this.traceSources = traceSources;
            this.allEventsTraceSource = allEventsTraceSource;
            this.notProcessedTraceSource = notProcessedTraceSource;
        }

        public void Write(LogEntry log)
        {
            if (filters.Any(f => !f.Filter(log)))
            {
                return;
            }
            try
            {
                // Each source is written once, even when several categories name it.
                List<LogSource> matched = new List<LogSource>();
                foreach (string category in log.Categories)
                {
                    LogSource source;
                    if (traceSources.TryGetValue(category, out source) && !matched.Contains(source))
                    {
                        matched.Add(source);
                    }
                }
                if (matched.Count == 0)
                {
                    matched.Add(notProcessedTraceSource);
                }
                if (!matched.Contains(allEventsTraceSource))
                {
                    matched.Add(allEventsTraceSource);
                }
                foreach (LogSource source in matched)
                {
                    source.TraceData(log.Severity, 1, log);
                }
            }
            catch (Exception)
            {
                // A failing listener must not break the caller; the errors source gets no retry.
            }
        }

        /// <summary>
        /// Disposes nothing here, unlike the library's writer, which disposes its sources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
