using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication
{
    /// <summary>
    /// Used to exchanged information about a given user.  Any given server may need to implement these methods differently 
    /// depending on protocols and available infrastructure.
    /// </summary>
    public interface IUserInfo
    {
        String UserIdentity { get; set; }
        String Username { get; }
        String Domain { get; }
        String UpnSuffix { get; }
        String UserSecurityIdentifier { get; set; }
        /// <summary>
        /// List of groups
        /// </summary>
        IList<String> Groups { get; set; }
        String Password { get; set; }
        bool PasswordExpired { get; set; }
        bool IsUserPrincipalName { get; }
        bool IsDomainUserName { get; }
    }
}
