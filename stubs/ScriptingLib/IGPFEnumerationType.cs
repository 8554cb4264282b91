// Stand-in for the scripting library's IGPFEnumerationType interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFEnumerationType : IGPFPropertyType { IGPFMetaDataCollection MetaData { get; } IEnumerable Members { get; } }
}
