/*
 * Describes a site that hosts the token validation service. It exposes the merchandising servers
 * tied to the site and the protocols it offers. The service URL is built from the base Url.
 * Equality and hashing consider only the merchandising server list, not Protocols or the inherited
 * members.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Properties;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationSiteSummary : SiteSummaryBase
    {
        #region Fields

        /// <summary>
        /// Created once per instance and exposed directly, so callers fill it by adding to the
        /// returned list.
        /// </summary>
        private readonly List<string> servers = new List<string>();

        #endregion

        public List<string> MerchandisingServers { get { return servers; } }
        public override string ServiceUrlName { get { return Resources.AuthenticationSiteSummary_ServiceUrlName_Token_Validation_Service; } }
        public List<AuthenticationProtocol> Protocols {get; set;}

        [System.ComponentModel.Localizable(false)]
        public override string ServiceUrl 
        {
            get
            {
                // A null Url gives a null service URL instead of a partial path.
                if (Url != null)
                {
                    // A Url of "base" yields "base/auth/v1/token/validate".
                    return string.Format("{0}/auth/v1/token/validate", Url);
                }
                else
                {
                    return null;
                }
            }
        }

        public bool Equals(AuthenticationSiteSummary other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Compares only the server lists. For List<string> this means the same list instance,
            // since List does not override Equals.
            return Equals(other.MerchandisingServers, MerchandisingServers);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof (AuthenticationSiteSummary)) return false;
            return Equals((AuthenticationSiteSummary) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (MerchandisingServers != null ? MerchandisingServers.GetHashCode() : 0);
            }
        }
    }
}
