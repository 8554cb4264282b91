using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// Base ViewModel class for the creating page. This class has to be derived by the actual Wizards.
    /// </summary>
    public abstract class CreatingViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// If we do not have an empty progress text string, the progress text jumps in size when set again.
        /// This should be initialized by every derived class to a meaningful message. It defaults to "One moment please..."
        /// </summary>
        protected readonly String DefProgressText;
        private String progressText;

        /// <summary>
        /// Every navigation flag starts off, and the page is neither valid nor complete until these
        /// are set. CanCreate starts true.
        /// </summary>
        protected CreatingViewModel()
        {
            CanCancel = false;
            CanFinish = false;
            CanGoBack = false;
            ShowBack = true;
            HasAllData = false;
            IsValid = false;
            // DefProgressText is assigned in the base constructor, so it is already set when a
            // derived constructor body runs.
            DefProgressText = Resources.WizardPageCreating_One_moment_please;
            CanCreate = true;
        }

        /// <summary>
        /// DisplayName representation of the WizardPage.
        /// It should be overwritten by derived classes.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.WizardPageCreating_DefaultDisplayName; }
        }

        /// <summary>
        /// Display a progress text to the user.
        /// If used, the display page in the <see cref="WizardControl"/> gets refreshed by sending text change notifications. 
        /// </summary>
        public string ProgressText
        {
            get
            {
                // Every read is traced, including reads made by bindings.
                Logger.TraceInfo("Get Progress text: {0}", progressText);
                return progressText;
            }
            set
            {
                // Setting an equal value raises no notification and writes no trace.
                if (progressText != value)
                {
                    Logger.TraceInfo("Set Progress text: {0}", value);
                    progressText = value;
                    OnPropertyChanged("ProgressText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the service that was created as the result of this wizard.
        /// </summary>
        /// <value>The name of the created service.</value>
        public string CreatedServiceName
        {
            // This is a plain auto-property, so it raises no change notification.
            get;
            set;
        }

        /// <summary>
        /// Returns the IIS details.
        /// </summary>
        /// <param name="viewModel">ServiceLocationViewModel which describes the wizard selections.</param>
        /// <returns>Returns a collection of IIS details.</returns>
        protected virtual IISSiteDetails GetIISDetails(ServiceLocationViewModel viewModel)
        {
            // based on the initial definition that the virtual path is at url root
            return new IISSiteDetails
            {
                FriendlyName = viewModel.FriendlyName,
                Id = viewModel.SelectedIISSite.Id,
                VirtualPath = viewModel.VirtualFolder
            };
        }

        /// <summary>
        /// Does nothing unless overridden.
        /// </summary>
        public virtual void RollBack()
        {
        }
    }
}
