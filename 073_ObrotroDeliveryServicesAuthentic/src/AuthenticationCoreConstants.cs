using System;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Authentication.Services.Installer
{
    /// <summary>
    /// class to hold all the Constants used by the authentication cmdlets
    /// </summary>
    public static class AuthenticationCoreConstants
    {
        /// <summary>
        /// Cmdlet nouns are built from this prefix, so renaming it changes every command name.
        /// </summary>
        public const string AuthenticationServiceNoun = "DSAuthentication";
        /// <summary>
        /// Fixed class id of the authentication service; changing it breaks registrations made with
        /// the old value.
        /// </summary>
        public static readonly Guid AuthenticationServiceClassId = new Guid("f6187c57-9ed1-4169-9c81-bfd94c9b1123");
    }
}
