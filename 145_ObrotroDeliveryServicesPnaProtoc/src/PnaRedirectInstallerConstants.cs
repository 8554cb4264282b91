namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer
{
    using System;

    /// <summary>
    /// Pna Redirect installer constants.
    /// </summary>
    public static class PnaRedirectInstallerConstants
    {
        /// <summary>
        /// Powershell PNA Redirect Noun.
        /// </summary>
        public const string PnaRedirectNoun = "DSPnaProtocolRedirect";

        /// <summary>
        /// The pna redirect class id.
        /// </summary>
        public static readonly Guid PnaRedirectClassId = new Guid("483C9336-09B4-4274-92A0-B7DAF22A5890");    
    }
}
