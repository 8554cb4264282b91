namespace Obrotro.DeliveryServices.ResourcesCommon.Installer
{
    using System;

    /// <summary>
    /// This is a constant class for adding common values across cmdlets
    /// </summary>
    public class ResourcesCoreConstants
    {
        /// <summary>
        /// Add DSResourcesCommon - noun
        /// </summary>
        public const string RESOURCES_COMMON_NOUN = "DSResourcesCommon";

        /// <summary>
        /// The base feature installer uses this fixed id to identify the feature, so changing it
        /// makes the feature a different one.
        /// </summary>
        public static readonly Guid RESOURCES_COMMON_CLASS_ID = Guid.Parse("879ab142-f796-4d9c-9523-a46848299025");
    }
}
