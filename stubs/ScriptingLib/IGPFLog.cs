// Stand-in for the scripting library's IGPFLog interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFLog
    {
        IGPFLogEntry AddEntry(GPFLogEntryType severity, int hrIssueCode, string Message, string Description);
        IGPFLogEntryCollection Descendants { get; }
        uint Flags { set; }
        void SetComplete();
        void Write(ISequentialStream pStream);
    }
}
