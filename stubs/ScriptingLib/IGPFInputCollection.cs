// Stand-in for the scripting library's IGPFInputCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFInputCollection : IEnumerable { IGPFInput this[object index] { get; } int Count { get; } }
}
