/*
 * Code-behind for a WPF user control that exposes its DataContext as a typed view model.
 * Initialize logs a trace message and then assigns a new view model, which the XAML bindings read
 * from.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    /// <summary>
    /// Interaction logic for InitialConfigViewControl.xaml
    /// </summary>
    public partial class InitialConfigViewControl : UserControl
    {
        public InitialConfigViewControl()
        {
            this.InitializeComponent();
        }

        internal InitialConfigViewModel ViewModel
        {
            // A null DataContext yields null here, but a DataContext of any other type makes the
            // cast throw.
            get { return (InitialConfigViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        #region Internals

        /// <summary>
        /// Each call replaces the current view model with a new instance, so any state held by the
        /// previous one is dropped.
        /// </summary>
        internal void Initialize()
        {
            Logger.TraceInfo("Initializing Stores initial config view control");
            ViewModel = new InitialConfigViewModel();
        }

        #endregion
    }
}
