/*
 * Shared constants for the Integrated Windows authentication installer cmdlets.
 */
namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Installer
{
    using System;
    using Obrotro.DeliveryServices.Authentication.IntegratedWindows.Installer.Properties;

    /// <summary>
    /// Constants used by the Integrated Windows Authentication 
    /// </summary>
    public static class IntegratedWindowsAuthenticationConstants
    {
        /// <summary>
        /// With the Add verb, this noun names the cmdlet Add-DSIntegratedWindowsAuthentication.
        /// </summary>
        public const string IntegratedWindowsNoun = "DSIntegratedWindowsAuthentication";

        /// <summary>
        /// The add cmdlet returns this as its ClassId to identify this protocol.
        /// </summary>
        public static readonly Guid IntegratedWindowsClassId = new Guid("79CB0B71-0F5F-4319-9A91-3EB60D5A1BF7");
    }
}
