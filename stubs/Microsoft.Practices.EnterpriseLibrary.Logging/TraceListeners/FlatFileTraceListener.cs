// Stand-in for the Enterprise Library logging block: appends each formatted entry to a text file.
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public class FlatFileTraceListener : TraceListener
    {
        private readonly string fileName;
        private readonly TextFormatter formatter;

        public FlatFileTraceListener(string fileName, TextFormatter formatter)
        {
            this.fileName = fileName;
            this.formatter = formatter;
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            LogEntry entry = data as LogEntry;
            // Writes no header or footer lines around the entry, unlike the library's listener,
            // which frames each entry with them.
            WriteLine(entry != null && formatter != null ? formatter.Format(entry) : data.ToString());
        }

        public override void Write(string message)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(folder);
            File.AppendAllText(fileName, message);
        }

        public override void WriteLine(string message)
        {
            Write(message + System.Environment.NewLine);
        }
    }
}
