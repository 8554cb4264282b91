// Stand-in for the scripting library's IGPFPropertyType interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFPropertyType { string Name { get; } GPFPropertyType PropertyType { get; } }
}
