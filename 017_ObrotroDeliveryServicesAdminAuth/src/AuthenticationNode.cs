/*
 * Scope node for the authentication service in the management console. Initialize registers the
 * business layer and the view model as container singletons, attaches the overview form view, and
 * subscribes to events. The service, certificate-created and certificate-changed events are always
 * subscribed. The protocol, extension, farmset and action-request events are subscribed only
 * outside first-use mode. Context holds the current site summary, which is replaced whenever
 * AuthenticationController publishes a service-changed notification. The certificate and farmset
 * handlers do nothing while it is null. The actions open the protocol management dialog or create
 * a new token certificate. Protocol and extension changes trigger a new controller refresh.
 */
#region Namespace imports

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Obrotro.DeliveryServices.Admin.Authentication.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Dialogs.UpdateProtocols;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Properties;
using Obrotro.DeliveryServices.Admin.Common.Dialogs;

using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Admin.Wing.PowerShell;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

using Microsoft.ManagementConsole;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;

#endregion

namespace Obrotro.DeliveryServices.Admin.Authentication
{
    /// <summary>
    /// Pluggable console node whose actions and handlers revolve around Context, the
    /// AuthenticationSiteSummary delivered by service-changed notifications.
    /// </summary>
    [PluggableScopeNode]
    public class AuthenticationNode : PluggableScopeNodeBase
    {

        #region Actions pane constants

        /// <summary>
        /// CreateAuthenticationService item id
        /// </summary>
        public const string CreateAuthenticationServiceId = "CreateAuthenticationService";    
    
        /// <summary>
        /// Action identifiers. ManageProtocolsId is also compared against incoming
        /// RequestActionEvent ids in OnRequestAction.
        /// </summary>
        public const string GenerateSecurityKeysId = "GenerateSecurityKeys";
        public const string ManageProtocolsId = "ManageAuthenticationProtocols";
        public const string AuthenticationNodeSeparatorId = "AuthenticationNodeSeparator";
        public const string TokenServicesSeparatorId = "TokenServicesSeparator";

        #endregion
        #region Properties

        private IAuthenticationBL AuthenticationBL { get; set; }
        /// <summary>
        /// The shared view model, resolved in Initialize. It receives every new site summary
        /// together with the node's authentication extensions.
        /// </summary>
        private AuthenticationViewModel AuthViewModel;

        #endregion

        #region Base overrides

        public override void Initialize()
        {
            // register types needed
            IoC.RegisterType<IAuthenticationBL, AuthenticationBL>(new ContainerControlledLifetimeManager());
            // Named registration, resolved under "Authentication" in
            // OnGenerateSecurityKeysClicked. It has no lifetime manager, so Unity's default
            // transient lifetime applies to this name, unlike the singleton registration above.
            IoC.RegisterType<ITokenCertificateBL, AuthenticationBL>("Authentication");
            // Resolved only after the singleton registration, so this node shares one instance
            // with later resolves such as those in the form view and the controller.
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
            IoC.RegisterType<AuthenticationViewModel>(new ContainerControlledLifetimeManager());
            AuthViewModel = IoC.Resolve<AuthenticationViewModel>();

            // register farms module
            IoC.RegisterType<IPowerShellModuleProvider, FarmsPowerShellModule>("FarmsModule");
            IoC.Resolve<IPowerShellModuleProvider>("FarmsModule");

            // Enables only the console's Refresh standard verb, which is handled by the Refresh
            // override below.
            this.EnabledStandardVerbs = Microsoft.ManagementConsole.StandardVerbs.Refresh;

            this.DisplayName = Resources.AuthenticationNode_DisplayName;
            this.PluginDescription = Resources.FullModeButton_DescriptionText;
            this.PluginIconSource = this.GetIconSource();

            // Pairs the overview control with AuthenticationFormView, which reads this node's
            // AuthenticationSiteSummary.
            this.AttachTypedFormViewDescription<MMCViewHost<AuthenticationOverviewControl>, AuthenticationFormView>(Resources.AuthenticationNode_AuthenticationNode_Authentication_Service_Node);

            // The filter lets through only notifications for the authentication service. The
            // handler runs on the publishing thread, and false means the aggregator does not keep
            // a strong reference to this subscriber.
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnAuthenticationSiteChanged, ThreadOption.PublisherThread, false, args => AdminConsoleServices.IsForAuthentication(args));
            EventAggregator.GetEvent<ServiceCertificateCreatedEvent>().Subscribe(OnCertificateCreated);
            EventAggregator.GetEvent<ServiceCertificateChangedEvent>().Subscribe(OnCertificateChanged);

            // In first-use mode these four events are never subscribed, so protocol, extension and
            // farmset changes and action requests are ignored for the node's lifetime.
            if (this.AdminConsoleMode != OperationMode.FirstUse)
            {
                EventAggregator.GetEvent<DeployedProtocolsChangedEvent>().Subscribe(OnDeployedProtocolsChanged);           
                EventAggregator.GetEvent<ExtensionChangedEvent>().Subscribe(OnExtensionChanged);
                EventAggregator.GetEvent<Wing.Model.FarmsetsChangedEvent>().Subscribe(OnFarmsetsChanged);

                EventAggregator.GetEvent<RequestActionEvent>().Subscribe(OnRequestAction, ThreadOption.PublisherThread, false, args => AdminConsoleServices.IsForAuthentication(args));
            }


            SetupIcon();

            Navigator.Register(this);
        }

        public override void InitializeData()
        {
           // Runs the refresh unconditionally, unlike Refresh, which skips it in first-use mode.
           AuthenticationController.RefreshAuthenticationSites();
        }

        public override void Refresh(AsyncStatus status)
        {
            if (this.AdminConsoleMode != OperationMode.FirstUse)
            {
                AuthenticationController.RefreshAuthenticationSites();
            }
        }

        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            // No actions are offered until a site summary has been loaded into Context.
            if (Context != null)
            {   
                return PopulateAuthenticationSiteActions();
            }

            return null;
        }

        #endregion

        #region Authentication properties

        /// <summary>
        /// Returns the currently selected <see cref="AuthenticationSiteSummary"/>.  This is the downcast version of the context property.
        /// </summary>
        public AuthenticationSiteSummary AuthenticationSiteSummary
        {
            get
            {
                return Context as AuthenticationSiteSummary;
            }          
        }  


        #endregion

        #region Actions pane populator

        private IList<ActionsPaneItemWrapper> PopulateAuthenticationSiteActions()
        {
            // Manage protocols, then a separator, then generate security keys, in that order.
            var actions = new List<ActionsPaneItemWrapper>
                {
                    ScopeNodeActionHelper.CreateAction(ManageProtocolsId, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Manage_Authentication_Protocols, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Manage_Authentication_Protocols_Tooltip, this, OnManageProtocols),
                    ScopeNodeActionHelper.CreateActionSeparator(AuthenticationNodeSeparatorId),
                    ScopeNodeActionHelper.CreateAction(GenerateSecurityKeysId, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Generate_Security_Keys, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Generate_Security_Keys_Description, this, OnGenerateSecurityKeysClicked)
                };
            return actions;
        }

        #endregion  
  
        #region Event handling

        private void OnCertificateCreated(ServiceCertificateCreatedEventArgs eventArgs)
        {
            Logger.TraceInfo("Authentication: certificate created with usage: {0}", eventArgs.CertificateUsage);
            // Only relying-party service certificates are recorded on the site; every other usage
            // is only traced.
            if (eventArgs.CertificateUsage == CertificateUsage.RelyingPartyServiceCertificate)
            {
                Logger.TraceInfo("Authentication: Relying party certificate created");
                // Adds the new relying-party certificate to the current site. Skipped if no site
                // has been loaded yet.
                if (AuthenticationSiteSummary == null)
                {
                    Logger.TraceInfo(" no auth site loaded");
                    return;
                }
                var iisSiteDetails = AuthenticationSiteSummary.IISSiteDetails;
                Logger.TraceInfo(" auth site:{0}", iisSiteDetails);
                Logger.TraceInfo(" relying-party cert: serviceId:'{0}' certId:'{1}' cert:{2}", eventArgs.ServiceId, eventArgs.ServiceCertificateId, eventArgs.Certificate);
                // Adds the certificate under the service id and certificate id carried by the
                // event.
                AuthenticationBL.AddRelyingPartyCertificate(iisSiteDetails, eventArgs.ServiceId, eventArgs.ServiceCertificateId, eventArgs.Certificate);
            }
        }

        private void OnCertificateChanged(ServiceCertificateChangedEventArgs eventArgs)
        {
            Logger.TraceInfo("Authentication: certificate changed with usage: {0}", eventArgs.CertificateUsage);
            if (eventArgs.CertificateUsage == CertificateUsage.RelyingPartyServiceCertificate)
            {
                Logger.TraceInfo("Authentication: Relying party certificate changed service cert id: {0}", eventArgs.ServiceCertificateId);
                // Without a loaded site there is nothing to update, so the change is dropped.
                if (AuthenticationSiteSummary == null)
                {
                    Logger.TraceInfo(" no auth site loaded");
                    return;
                }
                AuthenticationBL.UpdateRelyingPartyCertificate(AuthenticationSiteSummary.IISSiteDetails, eventArgs.ServiceCertificateId, eventArgs.Certificate);
            }
        }

        #endregion

        #region Action handling

        /// <summary>
        /// Launches the GenerateSecurityKeysForm
        /// </summary>
        private void OnGenerateSecurityKeysClicked(object sender, SyncActionEventArgs e)
        {
            var certBL = IoC.Resolve<ICertificateBL>();
            var tokenCertificateBL = IoC.Resolve<ITokenCertificateBL>("Authentication");
            // The using block disposes the dialog host after both the cancel path and the success
            // path.
            using (var generateSecurityKeysForm = new MMCDialogHost<GenerateSecurityKeysControl, GenerateSecurityKeysViewModel>())
            {
                generateSecurityKeysForm.ViewModel.SetSummary(AuthenticationSiteSummary);

                // Any result other than OK returns before a certificate is created.
                if (SnapIn.Console.ShowDialog(generateSecurityKeysForm) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // create a token certificate and set it on the site
                var certificate = certBL.CreateCertificate(string.Format("Authentication Service [{0}]", System.DateTime.UtcNow.ToShortDateString()));
                // The new certificate, named with the current UTC short date, becomes the site's
                // service token certificate.
                tokenCertificateBL.UpdateServiceTokenCertificate(AuthenticationSiteSummary.IISSiteDetails, certificate);

                // Published with the trusted-issuer usage, so this node's own OnCertificateChanged
                // ignores it. The id is read from the summary before the refresh below.
                EventAggregator.GetEvent<ServiceCertificateChangedEvent>().Publish(new ServiceCertificateChangedEventArgs("Authentication", CertificateUsage.TrustedIssuerServiceCertificate, AuthenticationSiteSummary.ServiceTokenCertificateId, certificate));
                // Reloads the summaries so that Context and the view model reflect the new
                // certificate.
                AuthenticationController.RefreshAuthenticationSites();
            }
        }

        private void OnManageProtocols(object sender, SyncActionEventArgs e)
        {
            using (var updateProtocolsControl = new MMCDialogHost<UpdateProtocolsFormControl, UpdateProtocolsFormViewModel>())
            {
                // Hands the current site to the dialog. A null Context casts to null and is passed
                // through.
                updateProtocolsControl.ViewModel.SetAuthenticationService((AuthenticationSiteSummary)Context);
                updateProtocolsControl.ViewModel.WindowTitle = Resources.UpdateProtocolsForm_Text;

                SnapIn.Console.ShowDialog(updateProtocolsControl);
            }
        }

        private void OnAuthenticationSiteChanged(ServiceChangedEventArgs eventArgs)
        {
            // Anytime there is an Authentication switch the context
            Context = eventArgs.Payload;

            if (AuthViewModel != null)
            {
                // Passes the new summary, or null, together with the node's extensions of type
                // IAuthenticationExtension.
                AuthViewModel.SetAuthenticationSummary(Context as AuthenticationSiteSummary, NodeExtensions.OfType<IAuthenticationExtension>());
            }

            // A first-use mode is never changed here. Otherwise a null payload selects
            // InitialConfiguration and any summary selects Full.
            if (this.Mode != OperationMode.FirstUse)
            {
                this.Mode = this.Context == null ? OperationMode.InitialConfiguration : OperationMode.Full;
            }
        }

        private static void OnDeployedProtocolsChanged(IList<AuthenticationProtocol> deployedProtocols)
        {
            // The protocol list itself is not used; the controller reloads the full summary.
            AuthenticationController.RefreshAuthenticationSites();
        }

        private void OnFarmsetsChanged(IList<Farmset> farmsets)
        {
            if (AuthenticationSiteSummary == null)
            {
                return;
            }
            // Pushes the new farmsets into the site's token validation settings.
            AuthenticationBL.UpdateTokenValidationServicesForAppController(AuthenticationSiteSummary.IISSiteDetails, farmsets);
        }

        private void OnRequestAction(RequestActionEventArgs args)
        {
            if (args.ActionId == ManageProtocolsId)
            {
                // Reuses the action handler directly; null event args are acceptable because the
                // handler never reads them.
                OnManageProtocols(this, null);
            }
        }

        private static void OnExtensionChanged(System.EventArgs notUsed)
        {
            AuthenticationController.RefreshAuthenticationSites();
        }

        #endregion

        #region SnapIn/Console

        /// <summary>
        /// Sets up both the selected and unselected image for the node. Makes calls to private methods defined for this purpose.
        /// </summary>
        private void SetupIcon()
        {
            // Create a Node resource image for the node.
            var iconSource = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Login_h32bit_16.png");
            // One strip index serves both the normal and the selected state, so the icon does not
            // change on selection.
            var imageIndex = this.SnapIn.SmallImages.AddStrip(iconSource);
            this.ImageIndex = imageIndex;
            this.SelectedImageIndex = imageIndex;

            // Create a Node resource image for the node when maximized.
            var largeIconSource = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Login_h32bit_32.png");

            // Adds the 32-pixel variant to the large image list; its returned index is not stored.
            this.SnapIn.LargeImages.AddStrip(largeIconSource);
        }

        [Localizable(false)]
        private string GetIconSource()
        {
            // Same 32-pixel resource as the large icon loaded in SetupIcon.
            return "pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Login_h32bit_32.png";
        }
        #endregion
    }
}
