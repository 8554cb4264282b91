// Stand-in helper (ScriptingLib): what the collections look their items up by.
namespace ScriptingLib
{
    internal interface IGPFNamed
    {
        string Name { get; }
    }
}
