/*
 * Backs a wizard page that reports a failure. It starts with a generic title and description taken
 * from resources, lets the user only finish, and exposes a command that opens the event viewer
 * through the logging utility. Setting ErrorTitle or ErrorDescription always raises a change
 * notification, even when the new value equals the old one.
 */
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public class ErrorViewModel : WizardPageViewModelBase, IWizardViewModel
    {
        private string errorDescription;
        private string errorTitle;

        public ErrorViewModel()
        {
            // defaults
            CanCancel = false;
            // Finish is the only way out of this page; back, cancel and create are all disabled,
            // and the back button is hidden.
            CanFinish = true;
            CanGoBack = false;
            ShowBack = false;
            IsValid = false;
            HasAllData = true;
            CanCreate = false;

            ErrorTitle = Resources.WizardPageError_Unable_to_Create_Service;
            ErrorDescription = Resources.WizardPageError_An_error_occured;
        }

        /// <summary>
        /// Left empty so the base OnShow logic does not run when this page appears.
        /// </summary>
        public override void OnShow()
        {
            // do nothing here - we don't want to override the main model
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageError_DefaultDisplayName; }
        }

        public string ErrorTitle
        {
            get { return errorTitle; }
            set
            {
                errorTitle = value;
                OnPropertyChanged("ErrorTitle");
            }
        }

        public string ErrorDescription
        {
            get { return errorDescription; }
            set
            {
                errorDescription = value;
                OnPropertyChanged("ErrorDescription");
            }
        }

        public ICommand OpenEventViewer
        {
            get
            {
                // A new command is built on every get, and its parameter is ignored.
                return new DelegateCommand<object>(delegate(object _)
                {
                    EventLogLogger.OpenEventViewer();
                });
            }
        }
    }
}
