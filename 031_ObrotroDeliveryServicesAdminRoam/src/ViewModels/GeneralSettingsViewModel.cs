/*
 * Validates the general settings that the wizard page edits directly on the wizard's gateway
 * object. UpdateIsValidFlags runs GetInvalidReason against the names already in use, sets the
 * validity from the result and sets how many pages the Next step moves. The two static helpers are
 * shared with ManageGeneralSettingsViewModel, so both places apply the same rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    /// <summary>
    /// The add-gateway wizard's first page: the gateway's display name, URL, version, deployment
    /// mode, logon types, internal IP address and callback URL, all kept on the wizard's gateway.
    /// Only a classic gateway deployed as an appliance goes on to the appliances and silent
    /// authentication pages; any other goes straight to the ticket authorities.
    /// </summary>
    public class GeneralSettingsViewModel : WizardPageViewModelBase, IGeneralSettingsViewModel
    {
        public GeneralSettingsViewModel(ExtendedGatewayDTO gatewayDTO)
        {
            if (gatewayDTO == null)
            {
                throw new ArgumentNullException("gatewayDTO");
            }
            GatewayDTO = gatewayDTO;
            // An empty list means no name can clash until the caller supplies the names in use.
            GatewayNamesInUse = new List<string>();
            CanChangeDeploymentMode = true;
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageGeneralSettings_DisplayName; }
        }

        public ExtendedGatewayDTO GatewayDTO { get; private set; }

        public List<string> GatewayNamesInUse { get; set; }

        public bool AGBasicPasswordRequired { get; set; }

        public bool CanChangeDeploymentMode { get; set; }

        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            string invalidReason = GetInvalidReason(GatewayDTO, GatewayNamesInUse);
            InvalidReason = invalidReason;
            IsValid = invalidReason == null;
            // A step of 1 goes to the next page, the appliances. A step of 3 skips the appliances
            // and silent authentication pages.
            WizardPageForwardStepSize = IsApplianceOfClassicGateway(GatewayDTO) ? 1 : 3;
        }

        internal static bool IsApplianceOfClassicGateway(GatewayDTO gateway)
        {
            // Both conditions are needed: a 5.x gateway in another deployment mode, or an
            // appliance of another version, gives false.
            return gateway.AccessGatewayVersion == AccessGatewayVersion.Version5x
                   && gateway.DeploymentType == DeploymentMode.Appliance;
        }

        /// <summary>
        /// Null when the gateway's general settings are valid; otherwise the first thing wrong.
        /// </summary>
        internal static string GetInvalidReason(GatewayDTO gateway, IEnumerable<string> gatewayNamesInUse)
        {
            // The name is trimmed only for checking, so " GW1 " is tested as "GW1" while
            // gateway.Name keeps its spaces.
            string name = gateway.Name == null ? null : gateway.Name.Trim();
            if (string.IsNullOrEmpty(name) || !PathUtilities.IsPathNameValid(name))
            {
                return Resources.Error_GeneralSettings_GatewayNameInvalid;
            }
            // The comparison ignores case, so "gw1" clashes with an existing "GW1". A null list
            // skips this check.
            if (gatewayNamesInUse != null && gatewayNamesInUse.Any(used => string.Equals(used, name, StringComparison.OrdinalIgnoreCase)))
            {
                return Resources.Error_GeneralSettings_GatewayNameInUse;
            }

            Uri address;
            // The address must be absolute and use http or https; a relative value or any other
            // scheme fails, and the message begins with the text as entered.
            if (!Uri.TryCreate(gateway.Address, UriKind.Absolute, out address)
                || (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps))
            {
                return string.Format("{0} {1}", gateway.Address, Resources.Error_GeneralSettings_GatewayUrl_Invalid_FillerText);
            }
            // A classic appliance is held to https; for any other gateway, http passes.
            if (IsApplianceOfClassicGateway(gateway) && address.Scheme != Uri.UriSchemeHttps)
            {
                return Resources.Error_GeneralSettings_URL_Scheme_Must_Be_Https;
            }

            // The IP address is optional. When it fails to parse, any text containing a colon gets
            // the IPv6 message and all other text gets the IPv4 message.
            if (!string.IsNullOrEmpty(gateway.IPAddress))
            {
                IPAddress ipAddress;
                if (!IPAddress.TryParse(gateway.IPAddress, out ipAddress))
                {
                    return gateway.IPAddress.Contains(":")
                        ? Resources.Error_GeneralSettings_SubnetIPAddress_InvalidIPv6Address
                        : Resources.Error_GeneralSettings_SubnetIPAddress_InvalidIPv4Address;
                }
            }

            Uri callback;
            // The callback URL is optional, and it only has to be absolute; any scheme is
            // accepted.
            if (!string.IsNullOrEmpty(gateway.CallbackURL) && !Uri.TryCreate(gateway.CallbackURL, UriKind.Absolute, out callback))
            {
                return string.Format("{0} {1}", gateway.CallbackURL, Resources.Error_GeneralSettings_CallbackUrl_Invalid_FillerText);
            }

            // The checks run in order and stop at the first failure, so only one reason is shown
            // even when several fields are wrong.
            return null;
        }
    }
}
