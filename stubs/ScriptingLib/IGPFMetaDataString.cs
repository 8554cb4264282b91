// Stand-in for the scripting library's IGPFMetaDataString interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFMetaDataString { string Name { get; } string Text { get; set; } void Delete(); }
}
