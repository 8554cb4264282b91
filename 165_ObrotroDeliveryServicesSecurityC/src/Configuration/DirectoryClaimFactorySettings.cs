using System.Collections.Generic;
using System.DirectoryServices;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    /// <summary>Class used to expose the DirectoryClaimFactory configuration</summary>
    public class DirectoryClaimFactorySettings
    {
        /// <summary>The name of the attribute to use to perform lookups on e.g. sAMAccountName</summary>
        public string UserAttributeName { get; set; }

        /// <summary>The name of the AD category to use e.g. person</summary>
        public string UserCategoryName { get; set; }

        /// <summary>The name of the AD class to use e.g. user</summary>
        public string UserClassName { get; set; }

        /// <summary>The root of the LDAP tree to query</summary>
        public string LdapRoot { get; set; }

        /// <summary>The strategy to use for LDAP referral chasing e.g. who to use a global catalog server</summary>
        public ReferralChasingOption ReferralChasing { get; set; }

        /// <summary>Query strategy to use whilst searching for matching directory objects</summary>
        public SearchScope SearchScope { get; set; }

        /// <summary>List of serializers to be used for directory attribute conversion.</summary>
        public IDictionary<string, ISerializer> Serializers { get; set; }
    }
}
