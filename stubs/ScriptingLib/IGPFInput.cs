// Stand-in for the scripting library's IGPFInput interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFInput
    {
        string Name { get; }
        IGPFParameterCollection Parameters { get; }
        IGPFParameter CreateParameter(string name);
    }
}
