// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A worker process of an application pool. The stand-in runs none.
    /// </summary>
    public class WorkerProcess
    {
        public int ProcessId { get; internal set; }
    }
}
