// Stand-in for the scripting library's IGPFParameterCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFParameterCollection : IEnumerable { IGPFParameter this[object index] { get; } int Count { get; } }
}
