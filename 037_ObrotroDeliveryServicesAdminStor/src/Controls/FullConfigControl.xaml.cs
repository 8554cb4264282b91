/*
 * Code-behind for a control whose data context is a FullConfigViewModel. Initialize builds that
 * view model from the given scope node and replaces any earlier one; the FormView argument is not
 * used.
 */
using System.Windows.Controls;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    /// <summary>
    /// Interaction logic for FullConfigControl.xaml
    /// </summary>
    public partial class FullConfigControl : UserControl
    {
        public FullConfigControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads and writes DataContext directly; the getter casts, so it throws if another type
        /// was set, and it returns null before Initialize.
        /// </summary>
        internal FullConfigViewModel ViewModel
        {
            get
            {
                return (FullConfigViewModel)DataContext;
            }

            set
            {
                DataContext = value;
            }
        }

        internal void Initialize(PluggableScopeNodeBase scopeNode, FormView view)
        {
            Logger.TraceInfo("Initializing Stores full config control");
            ViewModel = new FullConfigViewModel(scopeNode);
        }
    }
}
