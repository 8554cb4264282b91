/*
 * Holds the cmdlet noun and fixed class id used by the AddDSWing cmdlet.
 */
using System;

namespace Obrotro.DeliveryServices.WING.Installer
{
    static class WingCoreCmdletConstants
    {
        public const String WING_CORE_NOUN = "DSWing";

        public static readonly Guid WING_CLASS_ID = new Guid("3D831010-9CD6-4353-B8A2-789AF29586C6");
    }
}
