// Stand-in for the Windows PowerShell hosting API: where a host shows what its commands report.
namespace System.Management.Automation.Host
{
    public abstract class PSHostUserInterface
    {
        public abstract void WriteProgress(long sourceId, ProgressRecord record);
    }
}
