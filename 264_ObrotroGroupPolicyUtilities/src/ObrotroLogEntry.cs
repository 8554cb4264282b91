/*
 * Builds an in-memory tree of log entries that implements the scripting library's log interfaces.
 * AddEntry traces a formatted line, creates a child entry with the given severity, code, message
 * and description, appends it to this entry's children and returns it.
 */
using System;

// Change ScriptingLib from "Embed Interop Types" to "False" so we can use this interface!
using ScriptingLib;

namespace Obrotro.GroupPolicy.Utilities
{
    public class ObrotroLogEntry : IGPFLogEntry, IGPFLog
    {
        string _message;
        /// <summary>
        /// Created with the entry, so Children is never null; AddEntry is the only code here that
        /// adds to it, in call order.
        /// </summary>
        EntryCollection _children = new EntryCollection();

        /// <summary>
        /// The child entries in a list that is also the scripting library's entry collection, so
        /// Children can hand it out.
        /// </summary>
        class EntryCollection : System.Collections.Generic.List<IGPFLogEntry>, IGPFLogEntryCollection
        {
        }

        public ObrotroLogEntry()
        {
            // Only Description is set here; Message stays null, OperationCode 0 and Type its
            // default.
            Description = "base log entry";
        }
        public ObrotroLogEntry(
            GPFLogEntryType severity,
            int hrIssueCode,
            string message,
            string description)
        {
            this.Type = severity;
            this.OperationCode = hrIssueCode;
            this.Message = message;
            this.Description = description;
        }

        public IGPFLogEntry AddEntry(GPFLogEntryType severity, int hrIssueCode, string Message, string Description)
        {
            // The trace is written before the child exists; severity Warning, code 5, message "m"
            // and description "d" give "Warning, 5: m, d".
            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, {1}: {2}, {3}", severity, hrIssueCode, Message, Description));

            var r = new ObrotroLogEntry(
                severity,
                hrIssueCode,
                Message,
                Description);

            _children.Add(r);
            // The returned child is itself an ObrotroLogEntry with its own empty children list.
            return r;
        }

        public IGPFLogEntryCollection Children
        {
            // The cast always holds since EntryCollection implements the interface; callers get
            // the live list, so later AddEntry calls show up in it.
            get { return (IGPFLogEntryCollection)_children; }
        }

        public string Component
        {
            get { throw new InvalidOperationException(); }
        }

        public IGPFLogEntryCollection Descendants
        {
            get { throw new InvalidOperationException(); }
        }

        public string Description { get; private set; }

        public uint Flags
        {
            set { throw new InvalidOperationException(); }
        }

        public string Instance
        {
            get { throw new InvalidOperationException(); }
        }

        public string Message
        {
            get { return _message; }
            private set { _message = value; }
        }

        public int OperationCode { get; private set; }

        public void SetComplete()
        {
            throw new NotImplementedException();
        }

        public GPFLogEntryType Type
        {
            get; private set;
        }

        public void Write(ISequentialStream pStream)
        {
            throw new NotImplementedException();
        }
    }
}
