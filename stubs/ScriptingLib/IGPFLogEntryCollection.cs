// Stand-in for the scripting library's IGPFLogEntryCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFLogEntryCollection : IEnumerable { int Count { get; } }
}
