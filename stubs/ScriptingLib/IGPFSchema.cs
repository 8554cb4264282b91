// Stand-in for the scripting library's IGPFSchema interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFSchema
    {
        string Namespace { get; }
        IEnumerable PropertyTypes { get; }
        IEnumerable AttributeTypes { get; }
        IEnumerable AdministratorSettingTypes { get; }
    }
}
