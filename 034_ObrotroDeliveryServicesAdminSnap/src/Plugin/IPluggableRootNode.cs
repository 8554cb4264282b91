/*
 * Gives plug-ins access to the snap-in's root MMC scope node.
 */
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    public interface IPluggableRootNode
    {
        ScopeNode RootNode { get; }
    }
}
