/*
 * Two commit options. Default is 1, and Force has no explicit value, so it becomes 2.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces

    using System.Security.Permissions;

    using Obrotro.DeliveryServices.Framework.Properties;

    using Trace = System.Diagnostics.Trace;
    #endregion

    public enum AssemblyCommitFlags
    {
        Default = 1,
        Force
    }
}
