// Stand-in for the scripting library's IGPFLogEntry interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFLogEntry
    {
        IGPFLogEntryCollection Children { get; }
        string Component { get; }
        IGPFLogEntryCollection Descendants { get; }
        string Description { get; }
        string Instance { get; }
        string Message { get; }
        int OperationCode { get; }
        GPFLogEntryType Type { get; }
    }
}
