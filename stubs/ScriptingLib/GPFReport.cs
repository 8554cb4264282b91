// Stand-in for a report of the reporting engine (ScriptingLib).
namespace ScriptingLib
{
    public class GPFReport : IGPFReport
    {
        internal GPFReport(string report)
        {
            Report = report;
        }

        public string Report { get; private set; }
    }
}
