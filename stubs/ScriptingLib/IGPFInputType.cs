// Stand-in for the scripting library's IGPFInputType interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFInputType { string Name { get; } IEnumerable Parameters { get; } }
}
