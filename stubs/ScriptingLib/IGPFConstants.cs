// Stand-in for the scripting library's IGPFConstants interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFConstants
    {
        GPFDocumentTarget DocumentTargetComputer { get; }
        GPFDocumentTarget DocumentTargetUser { get; }
        int DocumentFormatBinary { get; }
        int DocumentFormatXml { get; }
        int ReportTypeHtml { get; }
        int ReportTypeGpmcXml { get; }
    }
}
