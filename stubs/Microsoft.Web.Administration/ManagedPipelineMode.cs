// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
namespace Microsoft.Web.Administration
{
    /// <summary>
    /// How an application pool hands requests to ASP.NET.
    /// </summary>
    public enum ManagedPipelineMode
    {
        Integrated,
        Classic
    }
}
