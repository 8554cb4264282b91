// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The account kind that an application pool runs as.
    /// </summary>
    public enum ProcessModelIdentityType
    {
        LocalSystem,
        LocalService,
        NetworkService,
        SpecificUser,
        ApplicationPoolIdentity
    }
}
