using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    internal partial class DeliveryServicesFormView : FormView, IPluggableScopeNodeView, IScopeNodeView
    {
        protected override void OnShow()
        {
            // Each time MMC shows this view, it becomes the navigator's selected view for later
            // navigation.
            IoC.Resolve<INavigator>().SelectedView = this;
        }

        public FormView View
        {
            get { return this; }
        }

        /// <summary>
        /// The root view shows no object of its own.
        /// </summary>
        public object Context
        {
            get { return null; }
        }

        /// <summary>
        /// Null: the root node is not a plug-in's node.
        /// </summary>
        public IPluggableScopeNode PluggableScopeNode
        {
            get { return ScopeNode as IPluggableScopeNode; }
        }
    }
}
