// Stand-in for the scripting library's IGPFGroup interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFGroup
    {
        string Name { get; set; }
        string Description { get; set; }
        IGPFGroup Parent { get; }
        IGPFGroupCollection Groups { get; }
        IGPFGroup CreateGroup(string name);
        IGPFSettingCollection Settings { get; }
        IGPFSetting CreateSetting(string name, IGPFObjectType type);
        IGPFMetaDataCollection MetaData { get; }
        IGPFMetaDataString CreateMetaDataString(string name, string text);
        IGPFFilter Filter { get; }
        IGPFFilter CreateFilter();
        void Delete();
    }
}
