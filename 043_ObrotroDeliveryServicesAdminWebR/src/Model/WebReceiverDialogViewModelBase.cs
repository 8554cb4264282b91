/*
 * Base for dialog view models that act on a single web receiver site. SetWebReceiver stores the
 * site summary in a protected field that subclasses read.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model
{
    public abstract class WebReceiverDialogViewModelBase : DialogViewModelBase
    {
        protected SiteSummary receiverSiteSummary;

        public WebReceiverDialogViewModelBase(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
        }

        /// <summary>
        /// Virtual so a derived view model can load more site data; receiverSiteSummary stays null
        /// until this runs.
        /// </summary>
        public virtual void SetWebReceiver(SiteSummary receiver)
        {
            receiverSiteSummary = receiver;
        }
    }
}
