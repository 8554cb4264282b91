// Stand-in for the scripting library's IGPFParameterType interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFParameterType { string Name { get; } IGPFPropertyType PropertyType { get; } }
}
