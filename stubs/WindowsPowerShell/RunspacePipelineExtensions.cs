// Stand-in: Runspace.CreatePipeline of Windows PowerShell, which PowerShellStandard.Library does
// not declare; the pipeline runs through PowerShell Standard's own PowerShell class.
namespace System.Management.Automation.Runspaces
{
    public static class RunspacePipelineExtensions
    {
        public static Pipeline CreatePipeline(this Runspace runspace)
        {
            return new Pipeline(runspace);
        }

        public static Pipeline CreatePipeline(this Runspace runspace, string command)
        {
            var pipeline = new Pipeline(runspace);
            pipeline.Commands.AddScript(command);
            return pipeline;
        }
    }
}
