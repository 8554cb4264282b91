// Stand-in for the scripting library's IGPFSetting interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFSetting
    {
        string Name { get; set; }
        IGPFObjectType Type { get; }
        IGPFMetaDataCollection MetaData { get; }
        IGPFMetaDataString CreateMetaDataString(string name, string text);
        IGPFInputCollection Inputs { get; }
        void Delete();
    }
}
