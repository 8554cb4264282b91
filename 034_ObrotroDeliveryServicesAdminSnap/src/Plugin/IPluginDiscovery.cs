/*
 * Declares how the admin console finds plugins: scope-node frameworks chosen by console mode and
 * parent name, plus extensions, view extensions and wizard extensions for a given plugin or view.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    public interface IPluginDiscovery
    {
        IList<IPluggableScopeNodeFramework> DiscoverPlugins(OperationMode adminConsoleMode, string parentName);
        IList<IPluggableScopeNodeExtension> DiscoverPluginExtensions(IPluggableScopeNode plugin);
        IList<IPluggableScopeNodeViewExtension> DiscoverViewExtensions(IPluggableScopeNodeView pluginView);
        IList<IPluggableWizardExtension> DiscoverWizardExtensions(IPluggableScopeNode plugin);
    }
}
