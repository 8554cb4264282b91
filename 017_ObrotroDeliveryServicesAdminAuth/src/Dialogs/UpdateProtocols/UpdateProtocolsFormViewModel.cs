/*
 * Dialog view model for choosing which authentication packages a site has deployed.
 * SetAuthenticationService must run first: it stores the site and builds the inner methods view
 * model from that site's updated packages, which ViewModel, validation and saving all use. Each
 * method change is published as a cancellable property-changing event, and a cancel shows the
 * returned message. Saving updates the selections, then sends the packages on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obrotro.DeliveryServices.Admin.Authentication.Dialogs;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Dialogs.UpdateProtocols
{
    public class UpdateProtocolsFormViewModel : AuthenticationViewModelBase
    {
        /// <summary>
        /// Stays null until SetAuthenticationService runs; a second call replaces it with a new
        /// instance and subscribes to that one.
        /// </summary>
        private AuthenticationMethodsViewModel internalViewModel ;

        private bool messageVisible;
        public bool MessageVisible{
            get
            {
                return messageVisible;
            }
            set
            {
                // Both properties raise a change notification only when the value actually
                // differs.
                if(value != messageVisible)
                {
                    messageVisible = value;
                    this.InvokePropertyChanged("MessageVisible");
                }
            }
        }

        private string authMethodMessage;
        public string AuthenticationMethodMessage{
            get
            {
                return authMethodMessage;
            }
            set
            {
                if(value != authMethodMessage)
                {
                    authMethodMessage = value;
                    this.InvokePropertyChanged("AuthenticationMethodMessage");
                }
            }
        }

        public UpdateProtocolsFormViewModel(IAuthenticationBL authenticationBL, IMessageBoxProvider messageBoxProvider)
            : base(authenticationBL, messageBoxProvider)
        {
            this.Title = Resources.UpdateProtocolsForm_Title;
            this.Description = Resources.UpdateProtocolsForm_Description;
        }

        public AuthenticationMethodsViewModel ViewModel
        {
            get
            {
                return this.internalViewModel;
            }
        }

        public override void  SetAuthenticationService(AuthenticationSiteSummary service)
        {
            base.SetAuthenticationService(service);
            // Packages are read from the site stored by the base call just above, so these two
            // statements must stay in this order.
            this.internalViewModel = new AuthenticationMethodsViewModel()
                                         {
                                             Packages = this.AuthenticationBL.GetUpdatedPackages(this.SiteSummary.IISSiteDetails),
                                         };
            this.internalViewModel.AuthenticationMethodChanged += this.InternalViewModelOnAuthenticationMethodChanged;
        }

        private void InternalViewModelOnAuthenticationMethodChanged(object sender, AuthenticationMethodModifiedArgs args)
        {
            // A change without a package publishes nothing and leaves the message as it was.
            if (args.AuthenticationPackage != null)
            {
                // send attribute change event
                var dp = new KeyValuePair<string, bool>(args.AuthenticationPackage.FeatureClassId, args.Installed);
                // The payload pairs the package's FeatureClassId with its new installed state, for
                // example (its id, true) when a method is being installed. The event aggregator is
                // resolved on every change.
                var changingArgs = new PropertyChangingEventArgs("AuthenticationMethodChangingActionId", dp);
                var eventAggregator = IoC.Resolve<IEventAggregator>();
                // Cancel and CancelData are read right after Publish returns, so only subscribers
                // that run during Publish can affect them; if none cancels, MessageVisible becomes
                // false.
                eventAggregator.GetEvent<PropertyChangingEvent>().Publish(changingArgs);
                // The message shows when a subscriber cancelled; CancelData is expected as text
                // and becomes null if it is anything else.
                this.MessageVisible = changingArgs.Cancel;
                this.AuthenticationMethodMessage = changingArgs.CancelData as string;
            }
        }

        protected override void SaveChangesInternal()
        {
            // Selections are updated before the packages are passed on, so the deployment update
            // receives Packages as they stand after that step.
            this.ViewModel.UpdatePackageSelections();

            this.AuthenticationBL.UpdateDeployedProtocols(this.SiteSummary.IISSiteDetails, this.ViewModel.Packages);
        }

        protected override void ValidateInternal()
        {
            // Valid only when at least one item is both checked and visible: a checked but
            // Collapsed item does not count, and an empty list is invalid. For example, if the
            // only checked item is Collapsed, IsValid is false and InvalidReason is set. A valid
            // result leaves InvalidReason as it was.
            this.IsValid = this.ViewModel.AuthenticationMethodItems.Any(CheckedAndVisible);
            if (!this.IsValid)
            {
                this.InvalidReason = Resources.Authentication_AddRemoveMethods_choose_an_authentication_method;
            }
        }

        private static bool CheckedAndVisible(AuthenticationMethodItem authenticationMethod)
        {
            return authenticationMethod.IsChecked && (authenticationMethod.Visibility == Visibility.Visible);
        }
    }
}
