// Stand-in for the scripting library's IGPFReportingEngine interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFReportingEngine
    {
        IGPFReport GenerateRsopReport(uint reportType, IGPFDocument document);
    }
}
