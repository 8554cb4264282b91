// Stand-in for an entry of the scripting library's log (ScriptingLib).
namespace ScriptingLib
{
    public class GPFLogEntry : IGPFLogEntry, IGPFNamed
    {
        private readonly GPFLogEntryCollection _children = new GPFLogEntryCollection();

        internal GPFLogEntry(GPFLogEntryType type, int operationCode, string message, string description)
        {
            Type = type;
            OperationCode = operationCode;
            Message = message;
            Description = description;
        }

        string IGPFNamed.Name
        {
            get { return Message; }
        }

        public IGPFLogEntryCollection Children
        {
            get { return _children; }
        }

        public string Component
        {
            get { return "ScriptingLib"; }
        }

        public IGPFLogEntryCollection Descendants
        {
            get { return _children; }
        }

        public string Description { get; private set; }

        public string Instance
        {
            get { return string.Empty; }
        }

        public string Message { get; private set; }

        public int OperationCode { get; private set; }

        public GPFLogEntryType Type { get; private set; }
    }
}
