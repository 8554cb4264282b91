using System;

namespace Obrotro.DeliveryServices.AGDiscover.Installer
{
    /// <summary>
    ///     Static class for all constants in the AG Discover Service
    /// </summary>
    public static class AGDiscoverConstants
    {
        /// <summary>
        ///     The DS AG discover feature class id
        /// </summary>
        internal static readonly Guid AGDiscoverClassId = new Guid("F604ACD2-DBA2-4EA9-9F30-B12A5FDFAD32");

        /// <summary>
        ///     The DS AG discover noun
        /// </summary>
        internal const string AGDiscoverNoun = "DSAGDiscover";
    }
}
