// Stand-in for the scripting library's IGPFReport interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFReport { string Report { get; } }
}
