// Stand-in: the state of a Windows PowerShell pipeline and the exception that failed it, which
// PowerShellStandard.Library does not declare.
namespace System.Management.Automation.Runspaces
{
    public sealed class PipelineStateInfo
    {
        public PipelineStateInfo(PipelineState state, Exception reason)
        {
            State = state;
            Reason = reason;
        }

        public PipelineState State { get; private set; }

        public Exception Reason { get; private set; }
    }
}
