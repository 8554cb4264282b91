/*
 * Independent bit values meant to be combined. Each member is a distinct bit, and ALL ORs the five
 * together into 0xA7.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces

    using System;
    using System.Security.Permissions;

    using Obrotro.DeliveryServices.Framework.Properties;

    using Trace = System.Diagnostics.Trace;
    #endregion

    [Flags]
    enum AssemblyNameDisplayFlags
    {
        VERSION = 0x01,
        CULTURE = 0x02,
        PUBLIC_KEY_TOKEN = 0x04,
        PROCESSORARCHITECTURE = 0x20,
        RETARGETABLE = 0x80,
        ALL = VERSION | CULTURE | PUBLIC_KEY_TOKEN | PROCESSORARCHITECTURE | RETARGETABLE
    }
}
