/*
 * A bit-flag enum with one named value, GAC, which equals 2.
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
    enum AssemblyCacheFlags
    {
        GAC = 2
    }
}
