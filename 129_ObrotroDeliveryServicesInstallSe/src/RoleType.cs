/*
 * Names the kinds of role, edition and feature the setup code works with. No member has an
 * explicit value, so each takes its position counting from zero, and inserting or reordering
 * members changes the numbers of those after it.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public enum RoleType
    {
        ApplicationPerformanceMonitoring,
        XenAppController,
        Licensing,
        SingleSignOn,
        SmartAuditor,
        WebInterface,
        XenApp,
        Provisioning,
        WanScaler,
        AccessGateway,
        ProfileManagement
    }

    public enum EditionType
    {
        Advanced,
        Enterprise,
        Platinum
    }

    public enum FeatureType
    {
        AccessManagementConsole,
        AdvancedConfiguration,
        ApplicationStreaming,
        EdgeSightAgent,
        LicenseManagementConsole,
        LicenseServer,
        LoadManager,
        PassthroughClient,
        PluginForStreamedApps,
        WebInterface,
        WmiProvider
    }
}
