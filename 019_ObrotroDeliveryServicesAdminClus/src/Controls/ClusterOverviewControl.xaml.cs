/*
 * A WPF form view control that gets a ClusterViewModel from the IoC container and binds it as its
 * data context.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models;
using System.Windows.Threading;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for ClusterOverviewControl.xaml
    /// </summary>
    public partial class ClusterOverviewControl : UserControl, IFormViewControl
    {
        public ClusterOverviewControl()
        {
            InitializeComponent();
        }

        #region IFormViewControl Members

        /// <summary>
        /// Gives the model the console view and this control's dispatcher before binding, so the
        /// model has both from the moment bindings read it.
        /// </summary>
        public void Initialize(FormView view)
        {
            var model = IoC.Resolve<ClusterViewModel>();
            model.View = view;
            model.Dispatcher = this.Dispatcher;

            this.DataContext = model;
        }

        #endregion
    }
}
