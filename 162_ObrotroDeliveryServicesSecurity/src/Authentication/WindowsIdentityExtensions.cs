/*
 * Turns an authenticated WindowsIdentity into a successful AuthenticationResult carrying the
 * account name, the group SIDs as strings and the user SID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Security.Authentication
{
    public static class WindowsIdentityExtensions
    {
        public static AuthenticationResult GetSuccessAuthenticationResult(this WindowsIdentity identity)
        {
            // An unauthenticated identity throws ArgumentOutOfRangeException instead of producing
            // a Failed result.
            if(!identity.IsAuthenticated)
                throw new ArgumentOutOfRangeException("identity");

            var result = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success };

            result.UserInfo = new UserInfo {UserIdentity = identity.Name, Groups = GetGroups(identity), UserSecurityIdentifier = GetUserSid(identity)};

            return result;
        }

        public static IList<string> GetGroups(WindowsIdentity identity)
        {
            // Returns null, not an empty list, when there is no identity or no group collection.
            if (identity == null || identity.Groups == null)
                return null;

            return identity.Groups.Select(group => group.Value).ToList();
        }

        public static string GetUserSid(WindowsIdentity identity)
        {
            if (identity == null || identity.User == null)
                return null;

            return identity.User.Value;
        }
    }
}
