// Stand-in for the scripting library's IGPF interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPF
    {
        string Company { get; set; }
        string Product { get; set; }
        string Namespace { get; set; }
        string GPClientExtensionId { get; set; }
        string GPEditExtensionId { get; set; }
        IGPFLog Log { get; }
        IGPFComponentFactory ComponentFactory { get; set; }
        IGPFConstants Constants { get; }
        IEnumerable LoadSchemas(System.Runtime.InteropServices.ComTypes.IStream[] schemaStreams);
        IGPFDocument CreateDocument(GPFDocumentTarget target);
        IGPFDocument CreateRsopDocument();
        IGPFPolicyEngine CreatePolicyEngine();
        IGPFReportingEngine CreateReportingEngine();
    }
}
