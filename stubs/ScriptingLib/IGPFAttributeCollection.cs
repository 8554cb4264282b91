// Stand-in for the scripting library's IGPFAttributeCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFAttributeCollection : IEnumerable { IGPFAttribute this[object index] { get; } int Count { get; } }
}
