// Stand-in: the arguments of a Windows PowerShell pipeline's StateChanged event, which
// PowerShellStandard.Library does not declare.
namespace System.Management.Automation.Runspaces
{
    public sealed class PipelineStateEventArgs : EventArgs
    {
        public PipelineStateEventArgs(PipelineStateInfo pipelineStateInfo)
        {
            PipelineStateInfo = pipelineStateInfo;
        }

        public PipelineStateInfo PipelineStateInfo { get; private set; }
    }
}
