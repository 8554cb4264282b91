using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    ///     A simple tracer class that adds standard trace methods allowing for a clean interface
    /// </summary>
    [Localizable(false)]
    public class Tracer : TraceSource
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Tracer" /> class.
        /// </summary>
        /// <param name="name">The tracer name.</param>
        public Tracer(string name)
            : base(name)
        {
        }

        /// <summary>
        ///     { get; } Returns true, if trace writing is enabled for this tracer
        /// </summary>
        public bool TraceError
        {
            // Switch comes from the configured source of the same name; for sources absent from
            // config the default switch level applies. Check this before building costly messages.
            get { return (Switch.ShouldTrace(TraceEventType.Error)); }
        }

        /// <summary>
        ///     { get; } Returns true, if trace writing is enabled for this tracer
        /// </summary>
        public bool TraceWarning
        {
            // True when the switch level is Warning or lower, e.g. Warning, Information, Verbose
            // or All.
            get { return (Switch.ShouldTrace(TraceEventType.Warning)); }
        }

        /// <summary>
        ///     { get; } Returns true, if trace writing is enabled for this tracer
        /// </summary>
        public bool TraceInfo
        {
            // True for Information, Verbose or All levels.
            get { return (Switch.ShouldTrace(TraceEventType.Information)); }
        }

        /// <summary>
        ///     { get; } Returns true, if trace writing is enabled for this tracer
        /// </summary>
        public bool TraceVerbose
        {
            // True only for Verbose or All levels.
            get { return (Switch.ShouldTrace(TraceEventType.Verbose)); }
        }

        /// <summary>
        ///     Writes an information trace line, using the default event Id (0)
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteInformation([Localizable(false)] string message, params object[] args)
        {
            // Delegates with id 0; args go to TraceEvent as format arguments, so literal braces in
            // message must be doubled when args are passed.
            WriteInformation(0, message, args);
        }

        /// <summary>
        ///     Writes an information trace line, with an event Id
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteInformation(int id, string message, params object[] args)
        {
            // TraceEvent applies the switch filter itself, so callers need not check TraceInfo
            // first.
            Write(TraceEventType.Information, id, message, args);
        }

        /// <summary>
        ///     Writes a warning trace line, using the default event Id (0)
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteWarning(string message, params object[] args)
        {
            WriteWarning(0, message, args);
        }

        /// <summary>
        ///     Writes a warning trace line, with an event Id
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteWarning(int id, string message, params object[] args)
        {
            // Same as WriteInformation but at Warning level.
            Write(TraceEventType.Warning, id, message, args);
        }

        /// <summary>
        ///     Writes an error trace line, using the default event Id (0)
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteError(string message, params object[] args)
        {
            WriteError(0, message, args);
        }

        /// <summary>
        ///     Writes an error trace line, with an event Id
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteError(int id, string message, params object[] args)
        {
            // Same path at Error level, which passes switches at Error and above.
            Write(TraceEventType.Error, id, message, args);
        }

        /// <summary>
        ///     Writes a verbose trace line, using the default event Id (0)
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteVerbose(string message, params object[] args)
        {
            WriteVerbose(0, message, args);
        }

        /// <summary>
        ///     Writes a verbose trace line, with an event Id
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="args">Id format arguments</param>
        public void WriteVerbose(int id, string message, params object[] args)
        {
            // Verbose events are dropped unless the switch is Verbose or All.
            Write(TraceEventType.Verbose, id, message, args);
        }

        /// <summary>
        ///     Writes a trace line; with no format arguments the message is written as it is, so
        ///     literal braces in it need no doubling.
        /// </summary>
        private void Write(TraceEventType eventType, int id, string message, object[] args)
        {
            if (args == null || args.Length == 0)
                TraceEvent(eventType, id, message);
            else
                TraceEvent(eventType, id, message, args);
        }
    }
}
