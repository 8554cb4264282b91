// Stand-in for the scripting library's log (ScriptingLib): the entries that loading, saving,
// validating and merging add, in order.
using System;

namespace ScriptingLib
{
    public class GPFLog : IGPFLog
    {
        private readonly GPFLogEntryCollection _entries = new GPFLogEntryCollection();

        public IGPFLogEntry AddEntry(GPFLogEntryType severity, int hrIssueCode, string Message, string Description)
        {
            var entry = new GPFLogEntry(severity, hrIssueCode, Message, Description);
            _entries.Add(entry);
            return entry;
        }

        public IGPFLogEntryCollection Descendants
        {
            get { return _entries; }
        }

        public uint Flags
        {
            set { }
        }

        public void SetComplete()
        {
        }

        public void Write(ISequentialStream pStream)
        {
            throw new NotSupportedException();
        }
    }
}
