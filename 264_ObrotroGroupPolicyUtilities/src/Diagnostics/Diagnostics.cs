/*
 * Routes the library's tracing through an external trace framework, with one trace module for each
 * area of the library. Each area has an attribute-marked TraceModule subclass. CdfModules builds a
 * CdfTrace for a module type, and Tracer keeps one per area, created on first access. CdfTrace
 * implements ITrace by mapping errors, warnings and info onto categories and severities, and by
 * formatting method entry and exit lines that its nested helper indents per thread before
 * recording them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Obrotro.Diagnostics;
using System.Threading;

namespace Obrotro.GroupPolicy.Utilities.Diagnostics
{
    internal static class CdfModules
    {
        /// <summary>
        /// Every call builds a new CdfTrace; Tracer is what keeps a single instance per area.
        /// </summary>
        public static ITrace GuiTrace()
        {
            return new CdfTrace(typeof(GuiTraceModule));
        }

        public static ITrace DataModelTrace()
        {
            return new CdfTrace(typeof(DataModelTraceModule));
        }

        public static ITrace FiltersTrace()
        {
            return new CdfTrace(typeof(FiltersTraceModule));
        }

        public static ITrace ProviderTrace()
        {
            return new CdfTrace(typeof(ProviderTraceModule));
        }

        public static ITrace UtilitiesTrace()
        {
            return new CdfTrace(typeof(UtilitiesTraceModule));
        }

        public static ITrace AccessorsTrace()
        {
            return new CdfTrace(typeof(AccessorsTraceModule));
        }

    }

    /// <summary>
    /// The attribute gives the trace framework the module's name and identifier; RunInstaller(true)
    /// lets installer tools pick the class up when registering the module.
    /// </summary>
    [TracingModule("MX_GroupPolicy_Gui", "FF00C245-204D-495E-A040-B202281D64CC")]
    [RunInstaller(true)]
    public class GuiTraceModule : TraceModule { }

    [TracingModule("MX_GroupPolicy_DataModel", "641E9FBE-7AB9-43CA-9F4C-EB1816F6CD1B")]
    [RunInstaller(true)]
    public class DataModelTraceModule : TraceModule { }

    [TracingModule("MX_GroupPolicy_Filters", "74A04511-9858-4873-A7BA-AC95C2B624BD")]
    [RunInstaller(true)]
    public class FiltersTraceModule : TraceModule { }

    [TracingModule("MX_GroupPolicy_Provider", "B2E8E7E1-EA05-4FA5-910E-1533127E5949")]
    [RunInstaller(true)]
    public class ProviderTraceModule : TraceModule { }

    [TracingModule("MX_GroupPolicy_Utilities", "9FD65152-A65E-44D5-8082-8AC37D26D6C2")]
    [RunInstaller(true)]
    public class UtilitiesTraceModule : TraceModule { }

    [TracingModule("MX_GroupPolicy_Accessors", "11EC8668-9519-45B8-9EB4-DB5C2CD1596F")]
    [RunInstaller(true)]
    public class AccessorsTraceModule : TraceModule { }

    /// <summary>
    /// Inside this class the private Trace property hides System.Diagnostics.Trace, so every Trace
    /// call below goes to this instance's helper.
    /// </summary>
    internal sealed class CdfTrace : ITrace
    {
        private CdfTraceHelper m_trace;

        public CdfTrace(Type traceModuleType)
        {
            m_trace = new CdfTraceHelper(traceModuleType);
        }

        #region ITrace Members

        public void Assert(bool condition, string format, params object[] args)
        {
            // Resolves to the helper's inherited Assert, not the System.Diagnostics one, because
            // of the Trace property.
            Trace.Assert(condition, format, args);
        }

        public void Error(string format, params object[] args)
        {
            // Without an explicit severity, errors are recorded as Critical.
            Trace.Log(Obrotro.Diagnostics.Trace.Category.Error, Severity.Critical, format, args);
        }

        public void Error(Severity severity, string format, params object[] args)
        {
            Trace.Log(Obrotro.Diagnostics.Trace.Category.Error, severity, format, args);            
        }

        public void Warning(string format, params object[] args)
        {
            // Without an explicit severity, warnings are recorded as Significant.
            Trace.Log(Obrotro.Diagnostics.Trace.Category.Warning, Severity.Significant, format, args);
        }

        public void Warning(Severity severity, string format, params object[] args)
        {
            Trace.Log(Obrotro.Diagnostics.Trace.Category.Warning, severity, format, args);
        }

        public void Info(string format, params object[] args)
        {
            // Both Info overloads record under the Warning category; this one uses Critical
            // severity.
            Trace.Log(Obrotro.Diagnostics.Trace.Category.Warning, Severity.Critical, format, args);
        }

        public void Info(Severity severity, string format, params object[] args)
        {
            Trace.Log(Obrotro.Diagnostics.Trace.Category.Warning, severity, format, args);
        }

        public void Entry(Accessibility type, string className, string methodName)
        {
            // The Accessibility value is cast numerically to Severity, so its underlying number
            // decides the severity checked against IsEnabled.
            Trace.LogEntryExit(true, (Obrotro.Diagnostics.Severity)type, className, methodName);
        }

        public void Entry(Accessibility type, string className, string methodName, string format, params object[] args)
        {
            Trace.LogEntryExit(true, (Obrotro.Diagnostics.Severity)type, className, methodName, format, args);
        }

        public void Exit(Accessibility type, string className, string methodName)
        {
            Trace.LogEntryExit(false, (Obrotro.Diagnostics.Severity)type, className, methodName);
        }

        public void Exit(Accessibility type, string className, string methodName, string format, params object[] args)
        {
            Trace.LogEntryExit(false, (Obrotro.Diagnostics.Severity)type, className, methodName, format, args);
        }

        #endregion

        private CdfTraceHelper Trace
        {
            get
            {
                return m_trace;
            }
        }

        private class CdfTraceHelper : Obrotro.Diagnostics.Trace
        {
            /// <summary>
            /// Reused by every LogEntryExit call on this helper and cleared at the start of each
            /// call, so lines are built without a new builder each time.
            /// </summary>
            private StringBuilder m_sb = new StringBuilder(128);
            private const int INDENT_SIZE = 2;
            /// <summary>
            /// Each thread keeps its own depth, so nested calls on one thread do not shift the
            /// indentation of another; every thread starts at 0.
            /// </summary>
            [ThreadStatic]
            private static int s_indentLevel = 0;

            public CdfTraceHelper(Type traceModuleType)
                : base(traceModuleType)
            {
            }

            public void Log(Obrotro.Diagnostics.Trace.Category category, Severity severity, string format, params object[] args)
            {
                // RecordTrace is skipped entirely when this category and severity are disabled.
                if (!IsEnabled(category, (Obrotro.Diagnostics.Severity)severity))
                {
                    return;
                }

                RecordTrace(category, (Obrotro.Diagnostics.Severity)severity, format, args);
            }

            public void LogEntryExit(bool entry, Obrotro.Diagnostics.Severity severity, string className, string methodName)
            {
                // An empty format leaves the argument list as "()".
                LogEntryExit(entry, severity, className, methodName, string.Empty, new object[] { });
            }

            public void LogEntryExit(bool entry, Obrotro.Diagnostics.Severity severity, string className, string methodName, string format, params object[] args)
            {
                // When function tracing is disabled, Indent is not called either, so the depth
                // does not change for skipped calls.
                if (!IsEnabled(Obrotro.Diagnostics.Trace.Category.Function, severity))
                {
                    return;
                }

                m_sb.Length = 0;
                // Indent must run exactly once per line, because it also moves the depth up on
                // entry and down on exit.
                m_sb.Append(Indent(entry));
                // use the thread name when it is set, otherwise the managed thread id
                m_sb.Append("(");
                if (!string.IsNullOrEmpty(Thread.CurrentThread.Name)) {
                    m_sb.Append(Thread.CurrentThread.Name);
                }
                else{
                    // An unnamed thread with managed id 7 produces "(7) ".
                    m_sb.Append(Thread.CurrentThread.ManagedThreadId);
                }
                m_sb.Append(") ");
                m_sb.Append(className);
                m_sb.Append(".");
                m_sb.Append(methodName);
                m_sb.Append("(");
                if (!string.IsNullOrEmpty(format))
                {
                    m_sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, format, args);
                }

                m_sb.Append(")");
                // For example, entering Foo.Bar at depth 0 with no format records "(7) Foo.Bar()"
                // with no leading spaces.
                RecordTrace(Category.Function, severity, m_sb.ToString());
            }

            /// <summary>
            /// Returns the spaces for the current depth, then moves the depth. Starting at 0, an
            /// entry returns "" and sets the depth to 1; the matching exit returns two spaces and
            /// sets it back to 0.
            /// </summary>
            private static string Indent(bool indent)
            {
                StringBuilder b = new StringBuilder(s_indentLevel * INDENT_SIZE);
                b.Append(' ', (s_indentLevel * INDENT_SIZE));
                s_indentLevel += indent ? 1 : -1;
                // Extra exits are clamped here so the depth never goes below zero.
                if (s_indentLevel < 0)
                {
                    s_indentLevel = 0;
                }

                return b.ToString();
            }
        }
    }

    /// <summary>
    /// Each property creates its area's trace on first read and returns that same instance
    /// afterwards.
    /// </summary>
    public static class Tracer
    {
        private static ITrace _gui;
        private static ITrace _dataModel;
        private static ITrace _filters;
        private static ITrace _provider;
        private static ITrace _utilities;
        private static ITrace _accessors;

        public static ITrace Gui
        {
            get
            {
                if (_gui == null)
                {
                    _gui = CdfModules.GuiTrace();
                }

                return _gui;
            }
        }

        public static ITrace DataModel
        {
            get
            {
                if (_dataModel == null)
                {
                    _dataModel = CdfModules.DataModelTrace();
                }

                return _dataModel;
            }
        }

        public static ITrace Filters
        {
            get
            {
                if (_filters == null)
                {
                    _filters = CdfModules.FiltersTrace();
                }

                return _filters;
            }
        }        

        public static ITrace Provider
        {
            get
            {
                if (_provider == null)
                {
                    _provider = CdfModules.ProviderTrace();
                }

                return _provider;
            }
        }

        public static ITrace Utilities
        {
            get
            {
                if (_utilities == null)
                {
                    _utilities = CdfModules.UtilitiesTrace();
                }

                return _utilities;
            }
        }

        public static ITrace Accessors
        {
            get
            {
                if (_accessors == null)
                {
                    _accessors = CdfModules.AccessorsTrace();
                }

                return _accessors;
            }
        }
    }
}
