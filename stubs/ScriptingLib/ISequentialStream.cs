// Stand-in for the scripting library's ISequentialStream interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface ISequentialStream { }
}
