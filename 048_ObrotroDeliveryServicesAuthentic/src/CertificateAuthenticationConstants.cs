namespace Obrotro.DeliveryServices.Authentication.Certificate.Installer
{
    using System;


    /// <summary>
    /// Holds the values shared by the snap-in's cmdlets, so the cmdlet noun and protocol class ID
    /// are defined in one place.
    /// </summary>
    public static class CertificateAuthenticationConstants
    {
        /// <summary>
        /// Noun for this protocol (used for the Add command)
        /// </summary>
        public const string CertificateAuthenticationNoun = "DSCertificateAuthentication";

        /// <summary>
        /// Class ID of this protocol
        /// </summary>
        public static readonly Guid CertificateClassId = new Guid("9A837C79-DDE5-4288-BDD1-BAE951A06498");
    }
}
