// Stand-in for the Windows PowerShell hosting API: the streams a PowerShell object's last run left
// behind besides its output.
namespace System.Management.Automation
{
    public sealed class PSDataStreams
    {
        internal PSDataStreams()
        {
            Error = new PSDataCollection<ErrorRecord>();
        }

        public PSDataCollection<ErrorRecord> Error { get; private set; }
    }
}
