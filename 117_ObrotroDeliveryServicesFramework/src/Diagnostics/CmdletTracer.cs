using System;
using System.IO;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using System.Linq;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.DeliveryServices.Framework.Diagnostics
{
    /// <summary>
    /// Encpsulates a FileTracer that can be established when cmdlets start and closed when they are completed
    /// </summary>
    public class CmdletTracer : IDisposable
    {
        /// <summary>
        /// Prefix without a target, e.g. "Get-Site".
        /// </summary>
        private const string TracePrefixFormatterNoTarget = "{0}-{1}";
        /// <summary>
        /// Prefix with a target, e.g. "Get-Site (server1)"; the parentheses and spaces stay in the
        /// file name unless ReplaceIllegalPathCharacters changes them.
        /// </summary>
        private const string TracePrefixFormatterTarget = "{0}-{1} ({2})";

        private FileTracer fileTracer;

        /// <summary>
        /// Establishes a new FileTracer in the specified folder
        /// </summary>
        /// <param name="logPath">The directory where the trace file is to be created</param>
        /// <param name="cmdlet">The cmdlet to get infomation from</param>
        public CmdletTracer(string logPath, Cmdlet cmdlet) : this(logPath, cmdlet, null)
        {
        }

        /// <summary>
        /// Establishes a new FileTracer in the specified folder
        /// </summary>
        /// <param name="logPath">The directory where the trace file is to be created</param>
        /// <param name="cmdlet">The cmdlet to get infomation from</param>
        /// <param name="target">The target (server) that the cmdlet connects to</param>
        public CmdletTracer(string logPath, Cmdlet cmdlet, string target)
        {
            if(logPath == null)
            {
                Trace.WriteLine("logPath was null");
                throw new ArgumentNullException("logPath");
            }
            Trace.WriteLine("logPath is " + logPath);
            if (cmdlet == null)
            {
                Trace.WriteLine("Cmdlet was null");
                throw new ArgumentNullException("cmdlet");
            }

            // The verb and noun in the log name come from the CmdletAttribute, so a cmdlet class
            // without it is rejected before any file is created.
            CmdletAttribute attrib = GetCmdletAttribute(cmdlet);
            if (attrib == null)
            {
                Trace.WriteLine("Failed to find cmdlet attribute on cmdlet class.");
                throw new ArgumentOutOfRangeException("cmdlet");
            }
            // Failure to create the trace file is logged and swallowed, so the cmdlet still runs,
            // only without its own trace; fileTracer then stays null.
            try
            {
                EnsureDirectoryExists(logPath);
                var tracePrefix = GetTracePrefix(attrib, target);
                var prefixedLogfilePath = Path.Combine(logPath, tracePrefix);
                // The "hh" pattern is a 12-hour clock with no AM/PM, so runs twelve hours apart in
                // the same day get the same name; e.g. "Get-Site_05-03-2024_02.15.07.log" for both
                // 02:15:07 and 14:15:07.
                var logfilePath = String.Format(CultureInfo.InvariantCulture, "{0}_{1:dd-MM-yyyy_hh.mm.ss}.log", prefixedLogfilePath, SystemTime.Now);
                this.fileTracer = new FileTracer(logfilePath, attrib.NounName);
                this.fileTracer.StartTrace();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Failed to create FileTracer tracer due to exception:" + ex);
            }
        }

        private static string GetTracePrefix(CmdletAttribute attrib, string target)
        {
            string prefix;
            if (target == null)
            {
                prefix = String.Format(TracePrefixFormatterNoTarget, attrib.VerbName, attrib.NounName);
            }
            else
            {
                prefix = String.Format(TracePrefixFormatterTarget, attrib.VerbName, attrib.NounName, target);
            }
            // The target is arbitrary text, so characters that are illegal in file names are
            // replaced before the prefix is used as a path.
            return prefix.ReplaceIllegalPathCharacters("_");
        }

        private static void EnsureDirectoryExists(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        private static CmdletAttribute GetCmdletAttribute(Cmdlet cmdlet)
        {
            Type cmdletType = cmdlet.GetType();
            object[] attribs = cmdletType.GetCustomAttributes(typeof(CmdletAttribute), false);

            // Only attributes declared directly on the cmdlet class are read, because inherit is
            // false; the first one wins.
            return attribs.FirstOrDefault() as CmdletAttribute;
        }

        #region IDisposable implementation
        /// <summary>
        /// Closes the currently associated FileTracer
        /// </summary>
        public void Dispose()
        {
            // fileTracer is null when the constructor's tracing setup failed, so Dispose must
            // tolerate that.
            if (this.fileTracer != null)
            {
                this.fileTracer.EndTrace();
            }
            // Clearing the field makes a second Dispose a no-op instead of ending the trace twice.
            this.fileTracer = null;
        }

        #endregion
    }
}
