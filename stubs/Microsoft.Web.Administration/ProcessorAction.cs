// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
namespace Microsoft.Web.Administration
{
    /// <summary>
    /// What IIS does when an application pool passes its processor limit.
    /// </summary>
    public enum ProcessorAction
    {
        NoAction,
        KillW3wp,
        Throttle,
        ThrottleUnderLoad
    }
}
