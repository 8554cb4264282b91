// Stand-in for the scripting library's IGPFAttribute interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFAttribute { string Name { get; } IGPFObjectType Type { get; } IGPFInputCollection Inputs { get; } }
}
