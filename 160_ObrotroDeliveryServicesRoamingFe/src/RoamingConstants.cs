/*
 * Cmdlet noun and instance class GUID for the roaming feature, shared across the installer.
 */
using System;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{
    public static class RoamingConstants
    {
        internal const string RoamingNoun = "DSRoaming";

        internal static readonly Guid RoamingClassId = new Guid("0807e4e3-dbf1-448b-8ae8-70b12913f7db");
    }
 }
