/*
 * Hosts the web receivers list in a management console form view. The constructor resolves the
 * list view model from the container and makes it the DataContext, and the console later hands
 * over its FormView through Initialize.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.ManagementConsole;

using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Controls
{
    public partial class ResultsPaneControl : UserControl, IFormViewControl
    {
        public ResultsPaneControl()
        {
            InitializeComponent();
            ViewModel = IoC.Resolve<IWebReceiversViewModel>();
            ViewModel.Dispatcher = this.Dispatcher;
        }

        /// <summary>
        /// Backed only by DataContext, so the getter yields null if DataContext holds anything
        /// other than an IWebReceiversViewModel.
        /// </summary>
        private IWebReceiversViewModel ViewModel
        {
            get
            {
                IWebReceiversViewModel viewModel = this.DataContext as IWebReceiversViewModel;
                return viewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #region IFormViewControl Members
        /// <summary>
        /// Relies on the constructor having set a WebReceiversViewModel as DataContext, since the
        /// view is passed on through a cast to that concrete type.
        /// </summary>
        public void Initialize(FormView view)
        {
            ((WebReceiversViewModel)this.DataContext).View = view;
        }
        #endregion
    }
}
