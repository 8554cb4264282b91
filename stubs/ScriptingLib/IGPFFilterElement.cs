// Stand-in for the scripting library's IGPFFilterElement interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFFilterElement
    {
        string Description { get; set; }
        string Expression { get; set; }
        string ReportingDescriptionValue { get; set; }
        string ReportingTrueResultValue { get; set; }
        string ReportingFalseResultValue { get; set; }
        IGPFLog Validate();
    }
}
