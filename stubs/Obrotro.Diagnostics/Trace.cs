// Stand-in for the tracing library's Trace class (Obrotro.Diagnostics): a trace object for one
// tracing module that writes enabled lines to System.Diagnostics.Trace, prefixed with the
// module's name. The level that is on comes from the OBROTRO_TRACE_LEVEL environment variable
// (a Severity number; lines at or below it are written), else Significant.
using System;
using System.Globalization;
using System.Linq;

namespace Obrotro.Diagnostics
{
    public class Trace
    {
        public enum Category
        {
            Error,
            Warning,
            Information,
            Function
        }

        private readonly string _module;
        private readonly Severity _level;

        public Trace(Type traceModuleType)
        {
            var attribute = traceModuleType.GetCustomAttributes(typeof(TracingModuleAttribute), true)
                .Cast<TracingModuleAttribute>().FirstOrDefault();
            _module = attribute != null ? attribute.Name : traceModuleType.Name;
            _level = ReadLevel();
        }

        public string ModuleName
        {
            get { return _module; }
        }

        public bool IsEnabled(Category category, Severity severity)
        {
            return severity <= _level;
        }

        public void RecordTrace(Category category, Severity severity, string message)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0}] {1} {2}: {3}", _module, category, severity, message));
        }

        public void RecordTrace(Category category, Severity severity, string format, params object[] args)
        {
            RecordTrace(category, severity, args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args));
        }

        public void Assert(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                RecordTrace(Category.Error, Severity.Critical, "Assertion failed: " + format, args);
            }
        }

        private static Severity ReadLevel()
        {
            int level;
            if (int.TryParse(Environment.GetEnvironmentVariable("OBROTRO_TRACE_LEVEL"), NumberStyles.Integer, CultureInfo.InvariantCulture, out level))
            {
                return (Severity)level;
            }

            return Severity.Significant;
        }
    }
}
