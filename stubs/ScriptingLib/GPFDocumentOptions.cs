// Stand-in for the scripting library's GPFDocumentOptions enumeration (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public enum GPFDocumentOptions { gpfDocumentBinary = 256, gpfDocumentXml = 512 }
}
