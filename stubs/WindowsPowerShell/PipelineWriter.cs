// Stand-in: the input writer of a Windows PowerShell pipeline (Close), which
// PowerShellStandard.Library does not declare; the stand-in pipeline takes no input.
namespace System.Management.Automation.Runspaces
{
    public class PipelineWriter
    {
        public bool IsOpen { get; private set; } = true;

        public void Close()
        {
            IsOpen = false;
        }
    }
}
