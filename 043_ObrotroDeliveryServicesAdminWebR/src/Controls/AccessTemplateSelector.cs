/*
 * Chooses between two configured templates for a web receiver item, showing the access template
 * when the site can be reached and the no-access template otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;

using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Controls
{
    public class AccessTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HasAccessDataTemplate { get; set; }

        public DataTemplate NoAccessDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            WebReceiverViewModel viewModel = item as WebReceiverViewModel;
            // Any item that is not a WebReceiverViewModel, null included, falls back to the
            // no-access template.
            if (viewModel == null)
            {
                return NoAccessDataTemplate;
            }

            // Any one condition is enough. For example, a site with internal and external access
            // both off still gets the access template if its logon method is ExplicitForms.
            if (viewModel.SiteSummary.LogonMethod == LogonMethod.ExplicitForms ||
                viewModel.SiteSummary.InternalAccess ||
                viewModel.SiteSummary.ExternalAccess)
            {
                return HasAccessDataTemplate;
            }

            return NoAccessDataTemplate;
        }
    }
}
