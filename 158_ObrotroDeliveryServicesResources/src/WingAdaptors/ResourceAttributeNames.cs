namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Class to provide constant Strings used to access Farm/Resource base Attributes.
    /// </summary>
    public static class ResourceAttributeNames
    {
        /// <summary>
        /// Gets related to feature to launch apps in mobile native experience.
        /// </summary>
        public const string AccessClientExtended = "Obrotro.MPS.AccessClientExtended";

        /// <summary>
        /// The resource base attribute name that contains the icon data hash.
        /// </summary>
        public const string ImageThumbprint = "Obrotro.FullIconHash.Hmac";

        /// <summary>
        /// Update to farm and resource base attributes definition to store original description when overridden.
        /// </summary>
        public const string OriginalDescription = "Obrotro.OriginalDesc";

        /// <summary>
        /// Defines the keywords attribute.
        /// </summary>
        public const string Keywords = "Obrotro.Keywords";

        /// <summary>
        /// Attribute name for desktop hostname.
        /// </summary>
        public const string DesktopHostname = "Obrotro.MPS.DesktopHostName";

        /// <summary>
        /// Attribute name for the Desktop Assignment Type.
        /// </summary>
        public const string DesktopAssignmentType = "Obrotro.MPS.DesktopAssignmentType";
    }
}
