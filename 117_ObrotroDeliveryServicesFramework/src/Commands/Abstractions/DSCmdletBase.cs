using System.Diagnostics;
using System.Globalization;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Commands.Abstractions
{
    /// <summary>
    /// Base of the delivery services cmdlets: each run can trace to its own file in the
    /// installation's log folder.
    /// </summary>
    public abstract class DSCmdletBase : PSCmdlet
    {
        /// <summary>
        /// Starts a trace file for this run of the cmdlet; dispose it when the run ends.
        /// </summary>
        protected CmdletTracer CreateCmdletTracer()
        {
            return CreateCmdletTracer(null);
        }

        /// <summary>
        /// Starts a trace file for this run of the cmdlet against the target (null for none).
        /// </summary>
        protected CmdletTracer CreateCmdletTracer(string target)
        {
            return new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this, target);
        }

        /// <summary>
        /// Writes a formatted line to the trace.
        /// </summary>
        public static void TraceLine(string format, params object[] args)
        {
            Trace.WriteLine(args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
