// Stand-in for the scripting library's IGPFDocument interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFDocument
    {
        string Namespace { get; set; }
        IGPFGroupCollection Groups { get; }
        IGPFGroup CreateGroup(string name);
        IGPFMetaDataCollection MetaData { get; }
        IGPFMetaDataString CreateMetaDataString(string name, string text);
        IGPFAttributeCollection Attributes { get; }
        IGPFAttribute CreateAttribute(string name, IGPFObjectType type);
        IGPFLog Load(object location, string fileName, int flags);
        IGPFLog Save(object location, string fileName, int flags);
        IGPFLog Validate();
        IGPFDocumentInformation DocumentInformation { get; }
    }
}
