/*
 * Decides whether a caller's claim sets grant membership of a named role, and throws
 * SecurityException to deny. A role holds a Windows group SID and certificate thumbprints.
 * DemandRole finds the role by name ignoring case, then walks the claim sets, classes each one by
 * its identity claim as Windows (SID) or certificate (thumbprint), and returns on the first set
 * that matches the role. Each denial in DemandRole is traced as an error before the exception is
 * thrown, and claim sets of neither identity type are skipped.
 */
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.Linq;
using System.Security;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Security.Diagnostics;
using Obrotro.DeliveryServices.Security.Properties;
using Trace = Obrotro.DeliveryServices.Security.Diagnostics.Trace;

namespace Obrotro.DeliveryServices.Security.Authorization.Abstractions
{
    public class AuthorizationManagerBase : IAuthorizationManager
    {
        #region Constants

        /// <summary>
        /// Right URI that marks the claim naming who a set describes. The claim's type then tells a
        /// Windows identity from a certificate identity.
        /// </summary>
        private const string IdentityRight = "http://schemas.xmlsoap.org/ws/2005/05/identity/right/identity";

        /// <summary>
        /// Right URI carried by claims the holder possesses, such as group SIDs, and used to test
        /// Windows group membership.
        /// </summary>
        private const string PossessionRight = "http://schemas.xmlsoap.org/ws/2005/05/identity/right/possessproperty";

        private const string CertificateClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/thumbprint";

        private const string SidClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";

        #endregion

        public AuthorizationManagerBase(IList<IRoleDefinition> roles)
        {
            // A null role list becomes an empty one, which makes every later DemandRole call deny
            // access.
            if (roles == null)
            {
                roles = new List<IRoleDefinition>();
            }
            Roles = roles;
        }

        /// <summary>
        /// Returns silently for any non-null object. Null is traced and refused with the generic
        /// access-denied message.
        /// </summary>
        public static void DemandAuthorizationObject(object authorizationObject)
        {
            if (authorizationObject != null)
                return;

            Trace.Tracer.WriteError("Authorization object not present");

            throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
        }

        public IList<IRoleDefinition> Roles { get; protected set; }

        public virtual void DemandRole(string roleName, IEnumerable<ClaimSet> claimSets)
        {

            // The checks run in this order: no roles, blank role name, no claim sets, unknown
            // role. Each throws the same generic access-denied message, and only the trace says
            // which check failed.
            if (Roles.Count == 0)
            {
                Diagnostics.Trace.Tracer.WriteError("Authorization failed as no roles were defined");
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }

            if (string.IsNullOrEmpty(roleName))
            {
                Diagnostics.Trace.Tracer.WriteError("Authorization failed as no roles name was specified");
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }

            if (claimSets == null || claimSets.Count() == 0)
            {
                Diagnostics.Trace.Tracer.WriteError("Authorization failed as no claims were specified");
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }

            // Role names match ignoring case and the first match wins. With roles "Admin" and
            // "admin", only the one earlier in Roles is ever used.
            var requestedRole = Roles.FirstOrDefault(r => string.Compare(r.Name, roleName, true) == 0);
            if (requestedRole == null)
            {
                Diagnostics.Trace.Tracer.WriteError(string.Format("Role: {0} was not defined", roleName));
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }

            // Any one matching claim set grants access. A set whose identity claim is neither SID
            // nor thumbprint is passed over, not rejected.
            foreach (var claimSet in claimSets)
            {
                if (IsWindowsIdentity(claimSet))
                {
                    if (IsInWindowsRole(claimSet, requestedRole))
                        return;
                }
                else if (IsCertificateIdentity(claimSet))
                {
                    if (IsInCertificateRole(claimSet, requestedRole))
                        return;
                }
            }

            // Reached when no claim set matched. Unlike the earlier denials, the message names the
            // role.
            Diagnostics.Trace.Tracer.WriteError(string.Format("Access Denied, not a member of Role: {0}", roleName));

            // NOTE: Do not expose the role allowed too, in the lab for example, elevated non-privileged members can
            // find out the object properties.
            throw new SecurityException(string.Format(Resources.AuthorizationFailedForRoleFormat, roleName));
        }

        private static Claim FindIdentityClaim(ClaimSet claims)
        {
            // Takes the first claim with the identity right, comparing the right URI ordinally and
            // case-sensitively.
            return claims.FirstOrDefault(c => c.Right == IdentityRight);
        }

        private static bool IsCertificateIdentity(ClaimSet claims)
        {
            var identityClaim = FindIdentityClaim(claims);
            if (identityClaim == null) return false;

            return identityClaim.ClaimType == CertificateClaimType;
        }

        private static bool IsWindowsIdentity(ClaimSet claims)
        {
            var identityClaim = FindIdentityClaim(claims);
            if (identityClaim == null) return false;

            return identityClaim.ClaimType == SidClaimType;
        }

        private static bool IsInWindowsRole(ClaimSet claims, IRoleDefinition role)
        {
            // Claim details are written only when verbose tracing is on.
            if (Trace.Tracer.TraceVerbose)
            {
                Trace.Tracer.WriteVerbose("Do the following claims denote membership of: {0}", role.WindowsGroupSid);

                foreach (var claim in claims)
                {
                    Trace.Tracer.WriteVerbose(string.Format("\tClaim Type: {0}", claim.ClaimType));
                    Trace.Tracer.WriteVerbose(string.Format("\tClaim Resource: {0}", claim.Resource));
                    Trace.Tracer.WriteVerbose(string.Format("\tClaim Right: {0}", claim.Right));
                }
            }


            // Membership needs a possession claim whose resource, as a string, equals the role's
            // group SID ignoring case. The right URI is also compared ignoring case here, unlike
            // in FindIdentityClaim.
            var membershipClaim = claims
                .FirstOrDefault(c => string.Compare(c.Right, PossessionRight, true) == 0 && string.Compare(c.Resource.ToString(), role.WindowsGroupSid, true) == 0);

            return (membershipClaim != null);
        }

        private static bool IsInCertificateRole(ClaimSet claims, IRoleDefinition role)
        {
            // Finds the same identity claim that IsCertificateIdentity already matched for this
            // set. Its resource is read as raw bytes and compared with each of the role's
            // thumbprints through IsEqualTo.
            var claim = claims.FirstOrDefault(c => c.Right == IdentityRight);
            var thumbprint = claim.Resource as byte[];

            return role.CertificateThumbprints.Any(t => t.IsEqualTo(thumbprint));
        }
    }
}
