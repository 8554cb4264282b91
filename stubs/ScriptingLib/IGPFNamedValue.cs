// Stand-in for the scripting library's IGPFNamedValue interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFNamedValue { string Name { get; } object Value { get; } }
}
