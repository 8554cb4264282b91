// Stand-in for the scripting library's IGPFObjectType interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFObjectType
    {
        string Name { get; }
        string Namespace { get; }
        IGPFMetaDataCollection MetaData { get; }
        IEnumerable Inputs { get; }
    }
}
