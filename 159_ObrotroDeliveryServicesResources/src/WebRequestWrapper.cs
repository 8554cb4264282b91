/*
 * Adapts a web request's claims principal into the wing request wrapper. Before the base
 * constructor runs, it builds a ServicesContextImpl from the principal and farms. The base
 * receives that context along with the same farms directly. After construction, the wrapper
 * records whether the principal counts as passthrough.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.wing;
using com.obrotro.wing.core;
using ISource = com.obrotro.wing.core.ISource;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class WebRequestWrapper : RequestWrapperBase
    {
        public WebRequestWrapper(WingAuthenticationConfiguration authConfig, IProvider engine,
                                 IClaimsPrincipal claimsPrincipal, IEnumerable<ISource> farms,
                                 List<EquivalentFarmSetElement> equivalentFarmSetElements, string radeSessionUrl)
            : base(authConfig, CreateContext(authConfig, claimsPrincipal, farms), engine, farms, equivalentFarmSetElements, radeSessionUrl)
        {
            // Assigned only after the base constructor has finished, so base construction cannot
            // observe this value.
            IsPassthrough = IsPassthroughPrincipal(claimsPrincipal);
        }

        private static ServicesContextImpl CreateContext(WingAuthenticationConfiguration authConfig,
                                                         IClaimsPrincipal claimsPrincipal,
                                                         IEnumerable<ISource> farms)
        {
            return new ServicesContextImpl(authConfig, farms, claimsPrincipal);
        }

        /// <summary>
        /// Passthrough means a security identifier claim is present and no has-password claim is.
        /// For example, a SID alone gives true, a SID with a has-password claim gives false, and no
        /// SID gives false.
        /// </summary>
        private static bool IsPassthroughPrincipal(IClaimsPrincipal claimsPrincipal)
        {
            // The claims sequence is enumerated up to twice, once per Any call.
            var claims = claimsPrincipal.Claims;
            return claims.Any(SecurityIdentifierClaim.IsSecurityIdentifierClaim)
                   && !claims.Any(HasPasswordClaim.IsHasPasswordClaim);
        }

    }
}
