/*
 * Provides one shared Tracer for the command runner, built once in the static constructor from the
 * prefixed tracer name. When the app domain has no configuration file on disk, the switch is
 * forced to Verbose so tracing still produces output without any config.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers
{
    /// <summary>
    /// Used for logging tracing messages
    /// </summary>
    public static class CmdRunnerTraceHelper
    {
        /// <summary>
        /// Tracing switch name
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [Localizable(false)]
        public static readonly string TracerName;

        private static readonly Tracer LoggingTracer;

        /// <summary>
        /// Loads the dll config file automatically
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        static CmdRunnerTraceHelper()
        {
            TracerName = TracerManager.OBROTRO_PREFIX + "CommandRunner";
            LoggingTracer = TracerManager.GetTracer(TracerName);

            // GetData returns an object, so the as-cast gives null if it isn't a string, and
            // File.Exists(null) returns false, which also leads to the Verbose switch.
            if (!File.Exists(AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE") as string))
            {
                LoggingTracer.Switch = new SourceSwitch(TracerName, "Verbose");
            }
        }

        /// <summary>
        /// The tracer.
        /// </summary>
        public static Tracer Tracer
        {
            get { return LoggingTracer; }
        }
    }
}
