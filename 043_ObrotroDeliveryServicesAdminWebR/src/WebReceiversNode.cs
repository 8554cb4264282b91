using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
using Obrotro.DeliveryServices.Admin.DesktopAppliance.PowerShell;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.Model.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model.Events;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode
{
    /// <summary>
    /// This is the WebReceiversNode.
    /// </summary>
    [PluggableScopeNode]
    public class WebReceiversNode : PluggableScopeNodeBase
    {
        #region Initialize Overides
        /// <summary>
        /// Method to register the WebReceiver-Sites node in to the snapin tree.
        /// </summary>
        public override void Initialize()
        {
            //Registering the Webreceiver site with IoC
            IoC.RegisterType<IWebReceiversBL, WebReceiversBL>(new ContainerControlledLifetimeManager());
            //needed to ensure Default Site directory is deployed before web receiver is accessed
            IWebReceiversBL webReceiversBL = IoC.Resolve<IWebReceiversBL>();

            //Registering the desktop appliance business layer with IoC
            IoC.RegisterType<IDesktopApplianceBL, DesktopApplianceBL>(new ContainerControlledLifetimeManager());
            // Resolving right after registration creates the single container-controlled instance
            // now, during node initialization, rather than on first use.
            IoC.Resolve<IDesktopApplianceBL>();

            //Registering the WebSiteViewModel with IoC
            IoC.RegisterType<IWebReceiversViewModel, WebReceiversViewModel>(new ContainerControlledLifetimeManager());
            // The view model singleton is created here so it exists before views or events ask for
            // it.
            IoC.Resolve<IWebReceiversViewModel>();

            //Registering the WebSiteController with Wizard Controller
            WizardController = IoC.Resolve<CreateSiteWizardController>();
            
            //Enable Standard View
            EnabledStandardVerbs = StandardVerbs.Refresh;
            
            //Set Display Name
            DisplayName = Properties.Resources.WebSitesNode_DisplayName;
            // Set the description text displayed in the details pane and in the overview view
            PluginDescription = Properties.Resources.FullModeBtn_Text;
            
            //Set Icon Source
            PluginIconSource = GetIconSource();

            //Register Results PanesView
            AttachTypedFormViewDescription<MMCViewHost<ResultsPaneControl>, WebReceiversFormView>(Properties.Resources.WebSitesNode_NodeName);

            //Handle the sites changed event raised from the ViewModel instance
            EventAggregator.GetEvent<SitesChangedEvent>().Subscribe(_ => { 
                //Context is used to set the action pane is updated.
                Context = true; 
            });

            // subscribe for the notification of the change of the store sites
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(
                OnStoresServiceChanged,
                ThreadOption.PublisherThread,
                false,
                args => AdminConsoleServices.IsForStores(args));

            // subscribe for the notification of the store sites being removed
            EventAggregator.GetEvent<StoreRemovedEvent>().Subscribe(OnStoreRemoved, ThreadOption.PublisherThread, false);

            // subscribe for the notification of the gateway sites being changed
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(
                OnGatewaysServiceChanged, 
                ThreadOption.PublisherThread, 
                false, 
                args => AdminConsoleServices.IsForGateways(args));

            //Handle the create site event.
            EventAggregator.GetEvent<ShowCreateSiteWizardEvent>().Subscribe(_ => OnShowCreateSiteEvent());

            //Handle the change in AuthenticationService cert.
            EventAggregator.GetEvent<ServiceCertificateChangedEvent>().Subscribe(OnAuthCertificateChanged, ThreadOption.PublisherThread, false, AdminConsoleServices.IsForAuthentication);
            //Handle the change in AuthenticationService protocols.
            EventAggregator.GetEvent<DeployedProtocolsChangedEvent>().Subscribe(OnDeployedProtocolsChanged, ThreadOption.PublisherThread, false);
            //Loads an image to be used as the icon

            SetupIcon();

            // The node starts in full mode whenever at least one site already exists; with zero
            // sites it keeps its current mode.
            if (Mode != OperationMode.Full 
                && IoC.Resolve<IWebReceiversBL>().GetSites().Count > 0)
            {
                //Switch the node modes to full mode.
                Mode = OperationMode.Full;
            }

            //Register the node to Navigator.
            Navigator.Register(this);
        }
        #endregion

        #region Public Overides Functions
        /// <summary>
        /// Gets the action pane items.
        /// </summary>
        /// <returns></returns>
        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            // Only the create action is offered at node level; per-site actions come from the
            // results-pane view.
            List<ActionsPaneItemWrapper> actions = new List<ActionsPaneItemWrapper>
            {
                ScopeNodeActionHelper.CreateAction(
                    @"CreateSite",
                    Properties.Resources.WebSitesNode_CreateWebSite,
                    Properties.Resources.WebSitesNode_Create_a_new_Web_Site,
                    this,
                    OnCreateNewSiteAction)
            };

            return actions;
        }
        #endregion

        
        /// <summary>
        /// Method to handle the refresh event published by MMC
        /// </summary>
        /// <param name="status">The status instance passed by MMC.</param>
        public override void Refresh(AsyncStatus status)
        {
            // A refresh requested by the console reloads the site list and does not use the status
            // object.
            WebReceiversController.RefreshSiteList();
        }

        #region Private Functions

        /// <summary>
        /// Method to create and setup Icon to node
        /// </summary>
        private void SetupIcon()
        {
            Bitmap iconBitmap = ImageUtils.GetBitmapFromPackUri(@"pack://application:,,,/Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode;Component/Images/000_Receiver_h32bit_16.png");
            // The same strip index is used for both normal and selected images, so the icon does
            // not change when the node is selected.
            int iconIndex = SnapIn.SmallImages.AddStrip(iconBitmap);

            this.ImageIndex = iconIndex;
            this.SelectedImageIndex = iconIndex;

            Bitmap iconBitmapLarge = ImageUtils.GetBitmapFromPackUri(@"pack://application:,,,/Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode;Component/Images/000_Receiver_h32bit_32.png");

            // The large image is added without storing its index.
            SnapIn.LargeImages.AddStrip(iconBitmapLarge);
        }

        /// <summary>
        /// Method to handle create a new webreceiver site action item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SyncActionEventArgs"/> instance containing the event data.</param>
        private void OnCreateNewSiteAction(object sender, SyncActionEventArgs e)
        {
            // The action path reuses whatever WizardController is current, unlike
            // OnShowCreateSiteEvent, which first resolves a new controller in full mode.
            ShowCreateSiteWizard();
        }

        /// <summary>
        /// Method to register the node with IoC and execute create wizard.
        /// </summary>
        private void OnShowCreateSiteEvent()
        {
            // A controller is resolved for each request and set to full mode before it is
            // assigned, so the wizard shown below uses it.
            CreateSiteWizardController wizardController = IoC.Resolve<CreateSiteWizardController>();
            wizardController.Mode = OperationMode.Full;
            WizardController = wizardController;

            // Full mode is entered only after a site is actually created; a cancelled wizard
            // leaves the mode unchanged.
            if (DialogResult.OK == ShowCreateSiteWizard())
            {
                //Switch the node modes to full mode.
                Mode = OperationMode.Full;
            }
        }

        /// <summary>
        /// Handle the web stores modified event
        /// </summary>
        /// <param name="eventArgs">The event args</param>
        private void OnStoresServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            // The payload is expected to be a list of store summaries; any other type yields null
            // and skips the mode switch.
            var stores = eventArgs.Payload as List<Stores.Model.StoreSiteSummary>;
            // An empty store list does not switch modes, but the site list is still refreshed.
            if (stores != null && stores.Count > 0)
            {
                Logger.TraceInfo("Receiver Node: Initial config completed. Switching the config mode to full");
                Mode = OperationMode.Full;
            }
            // Refresh runs for every store change, whatever the payload.
            WebReceiversController.RefreshSiteList();
        }

        /// <summary>
        /// Handle the gateway modified event
        /// </summary>
        /// <param name="eventArgs">The event args</param>
        private void OnGatewaysServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            // Sites depend on gateway settings, so any gateway change reloads the list.
            WebReceiversController.RefreshSiteList();
        }

        /// <summary>
        /// Method to handle the StoreRemoved event published by the webreceiver wizard view 
        /// and remove the associated web sites of the store if exists.
        /// </summary>
        /// <param name="removedStoreSummary">This argument contains the Storeinfo instance for the store
        ///  to be deleted.</param>
        private void OnStoreRemoved(Stores.Model.StoreSiteSummary removedStoreSummary)
        {
            try
            {
                IWebReceiversBL webReceiversBL = IoC.Resolve<IWebReceiversBL>();
                // A summary is built around the removed store's site details, because
                // RemoveAssociatedSites takes a SiteSummary.
                webReceiversBL.RemoveAssociatedSites(new SiteSummary { IISSiteDetails = removedStoreSummary.IISSiteDetails });
            }
            catch (Exception ex)
            {
                // The inner exception's message is logged when present, as it usually holds the
                // underlying cause; the exception is not rethrown, so the publisher is not
                // interrupted.
                Logger.TraceError("ReceiverForWeb-OnStoreRemoved, Exception: {0}", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
            finally
            {
                //refresh the action pane
                WebReceiversController.RefreshSiteList();
            }
        }

        /// <summary>
        /// Method to handle the AuthService cert changed event and update Receiver for web site to use 
        /// the new cert.
        /// </summary>
        /// <param name="eventArgs">The event args</param>
        private void OnAuthCertificateChanged(ServiceCertificateChangedEventArgs eventArgs)
        {
            // The certificate update goes to the desktop appliance layer.
            IDesktopApplianceBL desktopApplianceBL = IoC.Resolve<IDesktopApplianceBL>();
            desktopApplianceBL.UpdateAuthenticationCertificate(eventArgs.ServiceCertificateId, eventArgs.Certificate);
        }

        /// <summary>
        /// Method to handle the Deployed protocols changed event published by the PN view 
        /// and Cache it in the webreceiveradmin module.
        /// </summary>
        /// <param name="protocols"></param>
        private void OnDeployedProtocolsChanged(IList<AuthenticationProtocol> protocols)
        {
            //Refresh the list of web sites.
            WebReceiversController.RefreshSiteList();
        }

        /// <summary>
        /// Gets the icon source.
        /// </summary>
        /// <returns></returns>
        [System.ComponentModel.Localizable(false)]
        private string GetIconSource()
        {
            // Pack URI into this assembly's embedded Images folder, matching the 32-pixel icon
            // used in SetupIcon.
            string imagesPackUriPrefix = @"pack://application:,,,/Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode;Component/Images/";
            string source = imagesPackUriPrefix + "000_Receiver_h32bit_32.png";

            return source;
        }

        /// <summary>
        /// Shows the create site wizard.
        /// </summary>
        /// <returns></returns>
        private DialogResult ShowCreateSiteWizard()
        {
            //Title shown in the Wizard ProgressBar Info Section
            string title = Properties.Resources.CreateSiteWizardController_ShowWizard_FormCaption;
            // ShowWizard uses the current WizardController, so callers must set it beforehand.
            DialogResult dialogResult = ShowWizard(title);

            if (DialogResult.OK == dialogResult)
            {
                // Each link is checked because the wizard can return OK without a creating record;
                // in that case the name is simply not recorded.
                if( WizardController != null && WizardController.ViewModel != null && WizardController.ViewModel.Creating != null )
                {
                    Logger.TraceInfo("ShowCreateSiteWizard: CreatedSiteName {0}", WizardController.ViewModel.Creating.CreatedServiceName);
                    IWebReceiversViewModel viewModel = IoC.Resolve<IWebReceiversViewModel>();
                    // Storing the new site's name on the shared view model lets the refreshed list
                    // pick out the site just created.
                    viewModel.NewlyCreatedSiteName = WizardController.ViewModel.Creating.CreatedServiceName;
                }

                // The list is refreshed after OK whether or not the name was recorded.
                WebReceiversController.RefreshSiteList();
            }
            return dialogResult;
        }
        #endregion
    }
}
