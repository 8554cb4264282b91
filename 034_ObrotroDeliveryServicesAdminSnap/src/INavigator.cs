/*
 * Contract for moving between registered plug-in scope nodes by name or to the root, and for
 * tracking the selected view.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;

    public interface INavigator
    {
        IPluggableScopeNodeView SelectedView { get; set; }

        void Register(IPluggableScopeNode scopeNode);

        void Clear();

        void ShowNode(string pluginName);

        void ShowRootNode();
    }
}
