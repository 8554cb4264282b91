// Stand-in for the scripting library's IGPFFilter interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFFilter
    {
        string LogicalType { get; set; }
        string ReportingStartingValue { get; set; }
        IGPFFilterElement CreateElement(string expression);
        void Delete();
    }
}
