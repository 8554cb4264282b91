// Stand-in for the scripting library's constants (ScriptingLib): document targets and formats and
// report types, as flags.
namespace ScriptingLib
{
    public class GPFConstants : IGPFConstants
    {
        public GPFDocumentTarget DocumentTargetComputer { get { return GPFDocumentTarget.gpfTargetIsComputer; } }

        public GPFDocumentTarget DocumentTargetUser { get { return GPFDocumentTarget.gpfTargetIsUser; } }

        public int DocumentFormatBinary { get { return (int)GPFDocumentOptions.gpfDocumentBinary; } }

        public int DocumentFormatXml { get { return (int)GPFDocumentOptions.gpfDocumentXml; } }

        public int ReportTypeHtml { get { return 1; } }

        public int ReportTypeGpmcXml { get { return 2; } }
    }
}
