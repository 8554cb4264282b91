namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Installer
{
    using System;

    /// <summary>
    /// Defines some constants for this feature library
    /// </summary>
    public static class FormsProtocolConstants
    {
        /// <summary>
        /// The noun that is used for cmdlets in this assembly.
        /// For example, the cmdlets will have the form verb-DSFormsProtocol.
        /// </summary>
        public const string FormsProtocolNoun = "DSFormsProtocol";

        /// <summary>
        /// This guid is the "class ID" of this object when interacting with COM.
        /// </summary>
        public static readonly Guid FormsProtocolClassId = new Guid("4E24D3CD-DA5C-45b8-A0A8-2FA974535336");
    }
}
