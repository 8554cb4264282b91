using System.Security.Principal;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    /// <summary>
    /// The built-in accounts that deployments grant rights to and run services as.
    /// </summary>
    public static class NTAccountExtensions
    {
        public static NTAccount LocalAdministratorsGroup
        {
            get { return new NTAccount("BUILTIN", "Administrators"); }
        }

        public static NTAccount NetworkService
        {
            get { return new NTAccount("NT AUTHORITY", "NETWORK SERVICE"); }
        }

        /// <summary>
        /// Throws IdentityNotMappedException when the account does not exist.
        /// </summary>
        public static void Verify(this NTAccount account)
        {
            account.Translate(typeof(SecurityIdentifier));
        }
    }
}
