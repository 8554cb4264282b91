// Stand-in for the scripting library's collection of log entries (ScriptingLib).
namespace ScriptingLib
{
    public class GPFLogEntryCollection : GPFCollection<GPFLogEntry>, IGPFLogEntryCollection
    {
    }
}
