/*
 * Two option values: 0 is the default and 1 parses a display name. The enum has no Flags
 * attribute, so the two are alternatives rather than bits.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces

    using System.Security.Permissions;

    using Obrotro.DeliveryServices.Framework.Properties;

    using Trace = System.Diagnostics.Trace;
    #endregion

    enum CreateAssemblyNameObjectFlags
    {
        CANOF_DEFAULT = 0,
        CANOF_PARSE_DISPLAY_NAME = 1
    }
}
