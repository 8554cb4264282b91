// Stand-in for the scripting library's IGPFComponentFactory interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFComponentFactory { }
}
