using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Installer
{
    /// <summary>
    /// Provides the string constants.
    /// </summary>
    public static class GallaVikFeatureConstants
    {
        /// <summary>
        /// Provides the PowerShell Noun Part of the feature.
        /// </summary>
        public const string GallaVikFeatureNoun = "DSGallaVikAuthentication";

        /// <summary>
        /// Provides the class ID (GUID) of the feature.
        /// </summary>
        public static readonly Guid GallaVikFeatureClassId = new Guid("EB6311C8-3627-4df4-9B22-DF66EBBBB492");
    }
}
