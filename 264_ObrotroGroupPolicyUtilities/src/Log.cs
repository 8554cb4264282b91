using System;
using System.Linq;
using Obrotro.GroupPolicy.Utilities.Diagnostics;
using ScriptingLib;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// Writes the logs of the group policy framework, and exceptions, to the trace.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Traces every entry of the log under the given context and tells whether the log is free
        /// of errors. A null log has nothing to report and counts as free of errors.
        /// </summary>
        public static bool Dump(this IGPFLog log, string context)
        {
            if (log == null)
            {
                return true;
            }

            var entries = log.Descendants.Cast<IGPFLogEntry>().ToArray();
            foreach (var entry in entries)
            {
                var trace = entry.Type == GPFLogEntryType.gpfLogError ? (Action<string, object[]>)Tracer.Utilities.Error : Tracer.Utilities.Info;
                trace("{0}: {1} 0x{2:X8} {3} {4}", new object[] { context, entry.Type, entry.OperationCode, entry.Message, entry.Description });
            }

            return !entries.Any(e => e.Type == GPFLogEntryType.gpfLogError);
        }

        /// <summary>
        /// Traces an exception with its inner exceptions and stack.
        /// </summary>
        public static void Dump(Exception exception)
        {
            Tracer.Utilities.Error("{0}", exception);
        }
    }
}
