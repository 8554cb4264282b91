/*
 * Adds certificate authentication to an authentication scope node and to its form view. The
 * scope-node extension gets its business-logic and event services from the IoC container in
 * InitializeExtension. It then reads the node's Context as an AuthenticationSiteSummary and
 * reports an error status when the certificate protocol is deployed and enabled but the token
 * issuer URL is not HTTPS. CertificateAuthenticationFeature holds the shared test that recognises
 * the certificate protocol by its feature class id. The view extension offers actions only while
 * that protocol is the selected, enabled one in the view model, and a localizer serves strings
 * from this assembly's resources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Certificate;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using System.Text;
using Microsoft.Practices.Composite.Events;

#region Certificate Authentication Extensions Implementation

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.Certificate
{
    /// <summary>
    /// InitializeExtension must run before GetStatusMessages, because it sets authScopeNode and
    /// AuthenticationBL, which are null until then.
    /// </summary>
    [PluggableScopeNodeExtension]
    public class CertificateAuthenticationExtension : IPluggableScopeNodeExtension, IAuthenticationExtension
    {
        public IEventAggregator EventAggregator { get; private set; }

        IAuthenticationBL AuthenticationBL;
        PluggableScopeNodeBase authScopeNode;

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            // Throws InvalidCastException if the node's ScopeNode is not a PluggableScopeNodeBase.
            this.authScopeNode = (PluggableScopeNodeBase)scopeNode.ScopeNode;
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
            EventAggregator = IoC.Resolve<IEventAggregator>();
        }

        public IList<ActionsPaneItemWrapper> GetExtensionActions()
        {
            return new List<ActionsPaneItemWrapper>();
        }
    
        public void InitializeExtensionData()
        {

        }

        public List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel)
        {
            return null;
        }

        public void RefreshExtension(Microsoft.ManagementConsole.AsyncStatus status)
        {
        }

        /// <summary>
        /// Casts the node's Context on every read, so it always reflects the current context; a
        /// Context of another type throws InvalidCastException.
        /// </summary>
        AuthenticationSiteSummary AuthSummary
        {
            get
            {
                return (AuthenticationSiteSummary)this.authScopeNode.Context;
            }
        }

        public IList<StatusMessage> GetStatusMessages()
        {
            List<StatusMessage> statusMessages = new List<StatusMessage>();
            
            // Check we are HTTPS if certificate support is turned on.
            var allProtocols = AuthSummary.Protocols;
            if (CertificateAuthenticationFeature.IsDeployedAndEnabled(allProtocols))
            {
                // The Uri constructor throws on a null, relative or malformed issuer URL, and
                // nothing here catches that.
                var uri = new Uri(AuthenticationBL.GetTokenIssuerUrl(AuthSummary.IISSiteDetails));
                if (uri.Scheme != Uri.UriSchemeHttps)
                {
                    statusMessages.Add(new StatusMessage
                    {
                        StatusType = StatusType.Error,
                        Text = 
                            Properties.Resources.HttpsIsRequiredForCertificateAuthentication
                    });
                }
            }

            return statusMessages;
        }
    }

    public static class CertificateAuthenticationFeature
    {
        public const string FeatureId = @"9A837C79-DDE5-4288-BDD1-BAE951A06498";


        /// <summary>
        /// Returns false for a null or empty sequence and true as soon as any element matches.
        /// </summary>
        public static bool IsDeployed(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            return deployedProtocols != null && deployedProtocols.Any(IsCertificateProtocol);
        }

        public static bool IsDeployedAndEnabled(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            if(deployedProtocols == null)
            {
                return false;
            }
            // Only the first matching protocol is checked, so if a later duplicate is enabled
            // while this one is disabled, the result is false.
            AuthenticationProtocol fedProtocol = deployedProtocols.FirstOrDefault(IsCertificateProtocol);

            return (fedProtocol != null) && fedProtocol.Enabled;
        }

        public static bool IsCertificateProtocol(AuthenticationProtocol protocol)
        {
            // Compares ordinally and ignores case, so a lowercase id also matches; a null protocol
            // gives false, and so does a null FeatureClassId, because it never compares equal.
            return protocol != null && String.Compare(CertificateAuthenticationFeature.FeatureId, protocol.FeatureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }

    public class CertificateAuthenticationLocalizer : IAuthenticationLocalizer
    {
        public string GetResource(string key, System.Globalization.CultureInfo cultureInfo)
        {
            // ResourceManager returns null for a missing key, and a null culture means the current
            // UI culture.
            return Properties.Resources.ResourceManager.GetString(key, cultureInfo);
        }
    }

    #region Plugin view extension
    [PluggableScopeNodeViewExtension]
    public class CertificateAuthenticationViewExtension : IPluggableScopeNodeViewExtension
    {
        const string ActionId = "EnableWindowsServerRole";
        AuthenticationNode AuthenticationScopeNode;
        IAuthenticationBL AuthenticationBL;
        AuthenticationViewModel AuthViewModel;

        #region Plugin view interface methods implementation
        public void InitializeViewExtension(IPluggableScopeNodeView scopeNodeView)
        {
            Logger.TraceInfo("Called CertificateAuthenticationViewExtension InitializeViewExtension");
            AuthenticationFormView view = scopeNodeView as AuthenticationFormView;
            // When the view is not an AuthenticationFormView, the node stays null; a
            // PluggableScopeNode of another type throws InvalidCastException.
            AuthenticationScopeNode = (view == null) ? null : (AuthenticationNode)view.PluggableScopeNode;
            AuthViewModel = IoC.Resolve<AuthenticationViewModel>();
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
        }
      
        public IList<ActionsPaneItemWrapper> GetViewExtensionActions()
        {
            // Returns null, not an empty list, when certificate authentication is not selected and
            // enabled; otherwise it returns an empty list.
            if (!IsCertificateAuthenticationSelectedAndEnabled())
                return null;

            List<ActionsPaneItemWrapper> actionsPaneItems = new List<ActionsPaneItemWrapper>();
          
            return actionsPaneItems;
        }

        public IList<Obrotro.DeliveryServices.Admin.Presentation.Controls.KeyValueListItem> GetExtensionOverviewItems()
        {
            return null;
        }
        #endregion

        private bool IsCertificateAuthenticationSelectedAndEnabled()
        {
            // The trace is written only when a protocol is selected; the return below repeats the
            // same null checks, so a missing view model or selection yields false.
            if (AuthViewModel != null
                && AuthViewModel.SelectedProtocol != null)
            {
                Trace.WriteLine(String.Format(
                    "IsCertificateAuthenticationSelectedAndEnabled: Selected {0} " +
                    "Enabled {1}",
                    CertificateAuthenticationFeature.IsCertificateProtocol(AuthViewModel.SelectedProtocol.Protocol),
                    AuthViewModel.SelectedProtocol.IsEnabled));
            }

            return AuthViewModel != null
                && AuthViewModel.SelectedProtocol != null
                && CertificateAuthenticationFeature.IsCertificateProtocol(AuthViewModel.SelectedProtocol.Protocol)
                && AuthViewModel.SelectedProtocol.IsEnabled;
        }

        /// <summary>
        /// Failures while resolving the aggregator or publishing are caught and logged with a
        /// localized format string, so they never reach the caller.
        /// </summary>
        static void Refresh()
        {
            try
            {
                IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Events.ExtensionChangedEvent>().Publish(new System.EventArgs());
            }
            catch (Exception ex)
            {
                Logger.TraceError(string.Format(Properties.Resources.Failed_to_publish_ExtensionChangedEvent, ex));
            }
        }
    }
    #endregion
}

#endregion
