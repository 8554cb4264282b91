/*
 * Holds the cmdlet noun and fixed feature GUID used by the install cmdlet.
 */
using System;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Installer
{
    public static class Constants
    {
        public const string FeatureNoun = "DSPnaProtocolResources";
        public static readonly Guid FeatureClassId = new Guid("810A7F59-FA90-47e5-9A3F-4B5F7360DE09");
    }
}
