// Stand-in for the scripting library's IGPFDocumentInformation interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFDocumentInformation { string FilePath { get; } }
}
