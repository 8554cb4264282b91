// Stand-in for the scripting library's IGPFMetaDataCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFMetaDataCollection : IEnumerable { IGPFMetaDataString this[object index] { get; } int Count { get; } }
}
